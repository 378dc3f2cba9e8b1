// Stand-in for Json.NET's internal utility classes (reflection, number, string, message and schema
// helpers) that 001_ExBrowser's files call under other names; NuGet's Newtonsoft.Json keeps them
// internal. Only the members those files use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Schema;

internal static class TypeHelper
{
    public static bool IsNullableType(Type type)
    {
        return Nullable.GetUnderlyingType(type) != null;
    }

    public static bool AllowsNull(Type type)
    {
        return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
    }

    public static bool IsGenericDefinition(Type type, Type genericInterfaceDefinition)
    {
        return type.IsGenericType && type.GetGenericTypeDefinition() == genericInterfaceDefinition;
    }

    public static bool ImplementsGenericDefinition(Type type, Type genericInterfaceDefinition)
    {
        return ImplementsGenericDefinition(type, genericInterfaceDefinition, out _);
    }

    public static bool ImplementsGenericDefinition(Type type, Type genericInterfaceDefinition, out Type implementingType)
    {
        foreach (Type candidate in new[] { type }.Concat(type.GetInterfaces()))
        {
            if (candidate.IsInterface && IsGenericDefinition(candidate, genericInterfaceDefinition))
            {
                implementingType = candidate;
                return true;
            }
        }
        implementingType = null;
        return false;
    }

    public static bool InheritsGenericDefinition(Type type, Type genericClassDefinition)
    {
        for (Type current = type; current != null; current = current.BaseType)
        {
            if (IsGenericDefinition(current, genericClassDefinition))
            {
                return true;
            }
        }
        return false;
    }

    public static void GetDictionaryKeyValueTypes(Type dictionaryType, out Type keyType, out Type valueType)
    {
        if (ImplementsGenericDefinition(dictionaryType, typeof(IDictionary<,>), out Type dictionary)
            || ImplementsGenericDefinition(dictionaryType, typeof(IReadOnlyDictionary<,>), out dictionary))
        {
            Type[] arguments = dictionary.GetGenericArguments();
            keyType = arguments[0];
            valueType = arguments[1];
            return;
        }
        keyType = null;
        valueType = null;
    }
}

internal static class ReflectionHelpers
{
    public static bool IsSealedType(Type type)
    {
        return type.IsSealed;
    }
}

internal static class NullableHelper
{
    public static int? Min(int? a, int? b)
    {
        return a == null ? b : b == null ? a : Math.Min(a.Value, b.Value);
    }

    public static int? Max(int? a, int? b)
    {
        return a == null ? b : b == null ? a : Math.Max(a.Value, b.Value);
    }

    public static double? Min(double? a, double? b)
    {
        return a == null ? b : b == null ? a : Math.Min(a.Value, b.Value);
    }

    public static double? Max(double? a, double? b)
    {
        return a == null ? b : b == null ? a : Math.Max(a.Value, b.Value);
    }

    /// <summary>The hexadecimal digit, lower case, of a value from 0 to 15.</summary>
    public static char IntToHex(int value)
    {
        return (char)(value <= 9 ? value + '0' : value - 10 + 'a');
    }
}

internal static class StringMatcher
{
    public static int IndexOf(CharSegment text, char value, int startIndex, int length)
    {
        return Array.IndexOf(text.GetBuffer(), value, text.GetOffset() + startIndex, length) is int i && i >= 0 ? i - text.GetOffset() : -1;
    }

    public static bool StartsWith(CharSegment text, string prefix)
    {
        return prefix.Length <= text.GetLength() && new string(text.GetBuffer(), text.GetOffset(), prefix.Length) == prefix;
    }

    public static bool EndsWith(CharSegment text, string suffix)
    {
        return suffix.Length <= text.GetLength() && new string(text.GetBuffer(), text.GetOffset() + text.GetLength() - suffix.Length, suffix.Length) == suffix;
    }
}

internal enum ParseResult { None, Success, Overflow, Invalid }

internal static class NumberParser
{
    public static ParseResult Int32TryParse(char[] chars, int start, int length, out int value)
    {
        ParseResult result = Int64TryParse(chars, start, length, out long number);
        value = result == ParseResult.Success && number >= int.MinValue && number <= int.MaxValue ? (int)number : 0;
        return result == ParseResult.Success && value != number ? ParseResult.Overflow : result;
    }

    public static ParseResult Int64TryParse(char[] chars, int start, int length, out long value)
    {
        // Digits beyond the range of a long give Invalid here, where Json.NET's parser reports
        // Overflow; a leading plus sign is accepted as well.
        return long.TryParse(new string(chars, start, length), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value)
            ? ParseResult.Success : ParseResult.Invalid;
    }
}

internal static class MessageFormatter
{
    /// <summary>The message, ending in a full stop, then the path and the line position where known.</summary>
    public static string FormatMessage(SourceContext lineInfo, string path, string message)
    {
        if (!message.EndsWith(".", StringComparison.Ordinal))
        {
            message += ".";
        }
        message += " Path '" + path + "'";
        if (lineInfo != null && lineInfo.HasLineInfo())
        {
            message += string.Format(CultureInfo.InvariantCulture, ", line {0}, position {1}", lineInfo.GetLineNumber(), lineInfo.GetLinePosition());
        }
        return message + ".";
    }
}

internal static class ValueFormatter
{
    public static string FormatValue(object value)
    {
        return value == null ? "{null}" : value is string text ? "\"" + text + "\"" : Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}

internal static class JsonSchemaTypeNames
{
    public static string ToName(JsonSchemaType type)
    {
        return type.ToString().ToLowerInvariant();
    }
}

internal static class EnumFlags
{
    /// <summary>Each single flag set in the value.</summary>
    public static IList<T> GetFlagValues<T>(T value) where T : struct
    {
        ulong bits = Convert.ToUInt64(value, CultureInfo.InvariantCulture);
        List<T> flags = new List<T>();
        foreach (T flag in Enum.GetValues(typeof(T)))
        {
            ulong flagBits = Convert.ToUInt64(flag, CultureInfo.InvariantCulture);
            if (flagBits != 0 && (bits & flagBits) == flagBits)
            {
                flags.Add(flag);
            }
        }
        return flags;
    }
}

internal static class SequenceUtils
{
    /// <summary>The child of each source value under the key, as U.</summary>
    public static IEnumerable<U> Values<T, U>(IEnumerable<T> source, object key) where T : SchemaValue where U : SchemaValue
    {
        foreach (T token in source)
        {
            if (token[key] is U value)
            {
                yield return value;
            }
        }
    }
}

/// <summary>Reads and writes a field or property by reflection.</summary>
internal static class ReflectionMembers
{
    public static object GetMemberValue(MemberInfo member, object target)
    {
        return member is PropertyInfo property ? property.GetValue(target, null) : ((FieldInfo)member).GetValue(target);
    }

    public static void SetMemberValue(MemberInfo member, object target, object value)
    {
        if (member is PropertyInfo property)
        {
            property.SetValue(target, value, null);
        }
        else
        {
            ((FieldInfo)member).SetValue(target, value);
        }
    }
}

internal static class DelegateFactoryProvider
{
    private static readonly MemberAccessFactory Factory = new ReflectionMemberAccessFactory();

    public static MemberAccessFactory GetFactory()
    {
        return Factory;
    }

    /// <summary>Builds the delegates on plain reflection calls.</summary>
    private sealed class ReflectionMemberAccessFactory : MemberAccessFactory
    {
        public override FastInvoker<T, object> CreateMethodCaller<T>(MethodBase method)
        {
            if (method is ConstructorInfo constructor)
            {
                return (target, args) => constructor.Invoke(args);
            }
            return (target, args) => method.Invoke(target, args);
        }

        public override CompiledInvoker<object> CreateInvoker(MethodBase method)
        {
            if (method is ConstructorInfo constructor)
            {
                return args => constructor.Invoke(args);
            }
            return args => method.Invoke(null, args);
        }

        public override Func<T> CreateInstanceFactory<T>(Type type)
        {
            return () => (T)Activator.CreateInstance(type);
        }

        public override Func<T, object> CreateGetter<T>(PropertyInfo property)
        {
            return target => property.GetValue(target, null);
        }

        public override Func<T, object> CreateGetter<T>(FieldInfo field)
        {
            return target => field.GetValue(target);
        }

        public override Action<T, object> CreateSetter<T>(FieldInfo field)
        {
            return (target, value) => field.SetValue(target, value);
        }

        public override Action<T, object> CreateSetter<T>(PropertyInfo property)
        {
            return (target, value) => property.SetValue(target, value, null);
        }
    }
}

/// <summary>Builds a JSON schema from a reader: not rebuilt here, loading a schema throws.</summary>
internal sealed class JsonSchemaBuilder
{
    public JsonSchemaBuilder(NamedItemCollection resolver)
    {
    }

    public JsonSchema Read(Newtonsoft.Json.JsonReader reader)
    {
        throw new NotSupportedException("Reading a JSON schema is not part of this stand-in");
    }
}
