/*
 * Evaluates one comparison rule of a path filter against a schema tree. Each operand is either a
 * literal SchemaValue or a list of ParentNavigator path steps, which PathFilterEvaluator resolves
 * against the root and current nodes. The rule matches when any left result paired with any right
 * result satisfies the operator chosen by the scope. The Exists scope only asks whether the left
 * operand yields anything. Comparisons act on PrimitiveValue pairs. String equality also accepts
 * dates, bytes, GUIDs, time spans and URIs once they are rendered to text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
namespace ExBrowser
{
    internal sealed class ConditionMatcher : FilterRule
    {
        /// <summary>
        /// Left operand. It is a SchemaValue or a List&lt;ParentNavigator&gt;; a value of any other
        /// type yields no values.
        /// </summary>
        private object firstValue;
        /// <summary>
        /// Right operand, with the same two forms. It is never read when the scope is Exists.
        /// </summary>
        private object secondValue;
        public ConditionMatcher()
        {
        }
        public object GetFirstValue()
        {
            return this.firstValue;
        }
        public void SetFirstValue(object value)
        {
            this.firstValue = value;
        }
        public object GetSecondValue()
        {
            return this.secondValue;
        }
        public void SetSecondValue(object value)
        {
            this.secondValue = value;
        }
        /// <summary>
        /// Turns an operand into a sequence. A literal becomes a one-element array, and a path is
        /// handed to PathFilterEvaluator. Anything else, including null, gives an empty sequence.
        /// </summary>
        private IEnumerable<SchemaValue> GetValues(SchemaValue root, SchemaValue current, object operand)
        {
            SchemaValue a;
            if ((a = operand as SchemaValue) != null)
            {
                return new SchemaValue[1] { a };
            }
            List<ParentNavigator> list;
            if ((list = operand as List<ParentNavigator>) != null)
            {
                return PathFilterEvaluator.Evaluate(list, root, current, false);
            }
            return ListHelper.EmptyArray<SchemaValue>();
        }
        public override bool Matches(SchemaValue root, SchemaValue current)
        {
            // Exists returns true as soon as the left operand produces one value, and the right
            // operand is never evaluated.
            if (this.GetScope() == ExecutionScope.Exists)
            {
                return Enumerable.Any<SchemaValue>(this.GetValues(root, current, this.GetFirstValue()));
            }
            using (IEnumerator<SchemaValue> enumerator = this.GetValues(root, current, this.GetFirstValue()).GetEnumerator())
            {
                // An empty left side means no pair can match, so the right operand is skipped and
                // the result is false.
                if (enumerator.MoveNext())
                {
                    IEnumerable<SchemaValue> enumerable = this.GetValues(root, current, this.GetSecondValue());
                    // The right values are materialized once because the inner loop scans them
                    // again for every left value.
                    ICollection<SchemaValue> collection = enumerable as ICollection<SchemaValue> ?? Enumerable.ToList<SchemaValue>(enumerable);
                    // The first pair that satisfies the operator returns true. With 2 left values
                    // and 3 right values, at most 6 comparisons run.
                    do
                    {
                        SchemaValue left = enumerator.Current;
                        foreach (SchemaValue right in collection)
                        {
                            if (this.MatchesValue(left, right))
                            {
                                return true;
                            }
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }
            return false;
        }
        /// <summary>
        /// Compares one pair. When both sides are PrimitiveValue, the scope picks the operator.
        /// Otherwise the pair counts only for NotEquals and Exists, so a non-primitive node is
        /// treated as different from everything.
        /// </summary>
        private bool MatchesValue(SchemaValue left, SchemaValue right)
        {
            PrimitiveValue leftValue;
            PrimitiveValue rightValue;
            if ((leftValue = left as PrimitiveValue) != null)
            {
                if ((rightValue = right as PrimitiveValue) != null)
                {
                    switch (this.GetScope())
                    {
                        case ExecutionScope.Matches:
                            return ConditionMatcher.RegexMatches(leftValue, rightValue);
                        case ExecutionScope.Equals:
                            return this.EqualsAsString(leftValue, rightValue);
                        case ExecutionScope.NotEquals:
                            return !this.EqualsAsString(leftValue, rightValue);
                        case ExecutionScope.GreaterThan:
                            return leftValue.CompareTo(rightValue) > 0;
                        case ExecutionScope.GreaterThanOrEqualTo:
                            return leftValue.CompareTo(rightValue) >= 0;
                        case ExecutionScope.LessThan:
                            return leftValue.CompareTo(rightValue) < 0;
                        case ExecutionScope.LessThanOrEqualTo:
                            return leftValue.CompareTo(rightValue) <= 0;
                        case ExecutionScope.Exists:
                            return true;
                        default:
                            return false;
                    }
                }
            }
            ExecutionScope scope = this.GetScope();
            return scope == ExecutionScope.NotEquals || scope == ExecutionScope.Exists;
        }
        /// <summary>
        /// Reads the right string as a regex literal. The text between the first character and the
        /// last '/' is the pattern, and anything after that '/' is the options. For "/ab+c/i", the
        /// last '/' is at index 5, which gives the pattern "ab+c" and the options "i". Non-string
        /// operands never match.
        /// </summary>
        private static bool RegexMatches(PrimitiveValue a, PrimitiveValue e)
        {
            if (a.Type != ValueKind.String || e.Type != ValueKind.String)
            {
                return false;
            }
            string Value = (string)e.Value;
            int num = Value.LastIndexOf('/');
            string pattern = Value.Substring(1, num - 1);
            string options = Value.Substring(num + 1);
            return Regex.IsMatch((string)a.Value, pattern, ArgumentHelper.GetRegexOptions(options));
        }
        /// <summary>
        /// Used by Equals and NotEquals. It returns true when the two PrimitiveValues are equal.
        /// Otherwise, when the right side is a string, it renders the left value to text and
        /// compares the two ordinally and case-sensitively.
        /// </summary>
        private bool EqualsAsString(PrimitiveValue a, PrimitiveValue e)
        {
            if (a.Equals(e))
            {
                return true;
            }
            if (e.Type != ValueKind.String)
            {
                return false;
            }
            string Value = (string)e.Value;
            string text;
            object value;
            switch (a.Type)
            {
                // Dates are written in ISO form with the invariant culture, using the
                // DateTimeOffset or DateTime path to match the boxed value.
                case ValueKind.Date:
                    using (StringWriter stringWriter = TextHelpers.CreateStringWriter(64))
                    {
                        if ((value = a.Value) is DateTimeOffset)
                        {
                            DateTimeOffset dateTimeOffset = (DateTimeOffset)value;
                            DateTimeConversion.WriteDateTimeOffset(stringWriter, dateTimeOffset, DateFormatMode.Iso, null, CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            DateTimeConversion.WriteDateTime(stringWriter, (DateTime)a.Value, DateFormatMode.Iso, null, CultureInfo.InvariantCulture);
                        }
                        text = stringWriter.ToString();
                    }
                    break;
                case ValueKind.Bytes:
                    // Byte arrays compare against their Base64 text, so the bytes {1, 2, 3} match
                    // "AQID".
                    text = Convert.ToBase64String((byte[])a.Value);
                    break;
                case ValueKind.Guid:
                case ValueKind.TimeSpan:
                    text = a.Value.ToString();
                    break;
                case ValueKind.Uri:
                    // A URI compares by the exact text it was created from.
                    text = ((Uri)a.Value).OriginalString;
                    break;
                // Any other value kind has no text conversion, so it can only match through the
                // Equals check above.
                default:
                    return false;
            }
            return string.Equals(text, Value, StringComparison.Ordinal);
        }
    }
}
