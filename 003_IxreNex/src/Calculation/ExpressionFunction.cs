/*
 * Evaluates a math expression given as text and keeps the result as a string for UBot to read
 * through ReturnValue. Execute first checks activation, then rewrites the text, hands it to the
 * mXparser Expression class and stores the calculated number; any exception clears the result and
 * reports the error. Execute overwrites the lresult state on each call that passes the activation
 * check, and ReturnValue and ReturnValueType read it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UBotPlugin;

namespace Calculation
{
    class ExpressionFunction : IUBotFunction
    {

        /// <summary>
        /// Holds the last result between Execute and the ReturnValue read. It is only ever assigned
        /// strings, so ReturnValueType resolves to String.
        /// </summary>
        private object lresult;
        private readonly List<UBotParameterDefinition> _parameters;

        public ExpressionFunction()
        {
            _parameters = new List<UBotParameterDefinition>();

            lresult = "";

        // The single input is the expression text; the Options list offers sample expressions,
        // with an empty first entry.
        _parameters.Add(new UBotParameterDefinition("Expression", UBotType.String){Options=new List<string>{"", "7+6", "3*6", "2+9", "0x094837", "MMMCMXCIX", "1+1; 2*2", "0.046856489 rounded to 5 decimals --> round((0.046856489),5)", "2+3+5 as a binary number --> dec2bin(2+3+5)", "36032+8*234*54/123 rounded to 9 decimals--> round(36032+8*234*54/123,9)", "3*4^(4/2.345), rounded to 3 decimals: round(3*4^(4/2.345),3)", "45 degrees in radians: rad(45)", "5+2 in degrees: deg(5+2)", "300_665.50546 round up: ceil(300_665.50546)", "-13.7 integer floor: floor(-13.7)", "finds the greatest common divisor of 492836 ,8375604: gcd(492836,8375604)", "finds the lowest common multiple of 19248,2349: lcm(19248,2349)", "10 Prime numbers: (primes(10))", "UniCharCode('u 12 BF')", "degree('56d 30m 45s')", "1+1234.5678", "Next prime number after 10234: nextPrime(10234)", "123.55 round: round(123.55)", "MaxPossibleValue(123,451,142,123,-4.324)", "MaxPossibleValue(4^10+75.613634)", "MinPossibleValue(8^1.893)", "RecurringDigitGet(1.3245)", "sin(0.5245)", "sum(i,0,10,i^2)", "3/4 (as floating point number)", "3/4 (as fraction) --> frac(3/4) or 3 / 4", "3/4 --> cfSimplify(3/4, 0.00001) or 3 / 4", "(1/3+1/3+1/3) --> (1/3+1/3+1/3) or 1/3+1/3+1/3", "(1/3+1/3+1/3) --> cfSimplify(1/3+1/3+1/3)", "0.85 --> cfSimplify(0.85)"} });
            _parameters[0].DefaultValue = "";
        }
        public void Execute(IUBotStudio uBotStudio, Dictionary<string, string> parameters)
        {
            // When not activated, the call returns early and lresult keeps the value from the
            // previous run.
            if (Guards.UpdateManager.WarnIfNotActivated())
            {
                return;
            }
            try
            {
                var expression = parameters["Expression"];
                // Each caret becomes a double asterisk before parsing, e.g. "3*4^2" is passed on
                // as "3*4**2".
                expression = expression.Replace("^","**");
                var e = new org.mariuszgromada.math.mxparser.Expression(expression);
                // calculate() returns a double, and string.Concat turns it into its string form.
                lresult = string.Concat(e.calculate());
            }
            catch (Exception ex)
            {
                // Clears the result so a failed call does not leave the previous value to be
                // returned.
                lresult = "";
                 ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        /// <summary>
        /// The " [Functions]" suffix is appended only when the type does not expose an interface
        /// named IUBotCommand.
        /// </summary>
        public string Category => "Operators" + (this.GetType().GetInterface("IUBotCommand") == null ? " [Functions]" : "");

        public string CommandName => "soperator_mathexpression";

        public string FunctionName => "Soperator_MathExpression";

        public object ReturnValue => lresult;     
     
        public bool IsContainer => false;

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions => _parameters;
        
        public UBotVersion UBotVersion => UBotVersion.x86;

        public UBotType ReturnValueType
        {
            get
            {
                string typeName = lresult.GetType().Name;
                if (typeName.Contains(typeof(int).Name)) return UBotType.Numeric;
                if (typeName.Contains(typeof(bool).Name)) return UBotType.Boolean;
                return UBotType.String;
            }
        }
    }
}
