// Stand-in for the rest of 001_ExBrowser's IL interpreter, which its files do not hold: the operand
// stack and its value types, the method-body reader, token resolution and the method compiler.
// A whole interpreter is not rebuilt here: the data it keeps is real, and what would run code
// (compiling, invoking, resolving tokens, operand arithmetic) throws NotSupportedException.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

internal sealed partial class ILInterpreter
{
    private static readonly Type runtimeHelpersType = typeof(RuntimeHelpers);
    private readonly Dictionary<InvocationKey, CompiledDelegate> compiledDelegates = new Dictionary<InvocationKey, CompiledDelegate>();
    private readonly Dictionary<MethodBase, object> methodResultCache = new Dictionary<MethodBase, object>();
    private readonly Dictionary<int, object> TokenCache = new Dictionary<int, object>();
    private readonly Stack<StackValue> operands = new Stack<StackValue>();
    private readonly object interlockLock = new object();
    private readonly Module module;
    private readonly StackValue[] Arguments;

    internal ILInterpreter(Module module, StackValue[] arguments)
    {
        this.module = module;
        Arguments = arguments;
    }

    private void Push(StackValue value)
    {
        operands.Push(value);
    }

    private StackValue PopOperand()
    {
        return operands.Pop();
    }

    private static NotSupportedException NotRebuilt()
    {
        return new NotSupportedException("The IL interpreter's engine is not part of this stand-in");
    }

    private CompiledDelegate CompileMethod(MethodBase method, bool compileFlag) { throw NotRebuilt(); }

    private void InvokeMethod(MethodBase method, bool isVirtual) { throw NotRebuilt(); }

    private StackValue AddValues(StackValue left, StackValue right, bool checkOverflow, bool unsignedOperation) { throw NotRebuilt(); }

    private StackValue MultiplyOperands(StackValue left, StackValue right, bool checkOverflow, bool unsignedOperation) { throw NotRebuilt(); }

    private StackValue XorOperands(StackValue left, StackValue right) { throw NotRebuilt(); }

    private void ConvertOperand(Type targetType) { throw NotRebuilt(); }

    private void ConvertToUInt32(bool checkOverflow) { throw NotRebuilt(); }

    private void PushUnsignedInteger(bool checkOverflow) { throw NotRebuilt(); }

    private Type ResolveType(int token, bool cacheable) { throw NotRebuilt(); }

    private StackValue ResolveTarget(ByRefValue reference) { throw NotRebuilt(); }

    private MethodBase ResolveGenericMethod(ComplexInstruction instruction) { throw NotRebuilt(); }

    private MemberReference CaptureFrame(int token) { throw NotRebuilt(); }

    private static ExceptionClause ReadHeader(BodyReader reader) { throw NotRebuilt(); }
}

/// <summary>A value on the interpreter's operand stack; its kind says how to read it.</summary>
internal abstract class StackValue
{
    public abstract int GetKind();

    public abstract object ToObject();

    public virtual StackValue Clone()
    {
        return (StackValue)MemberwiseClone();
    }
}

internal abstract class TypedStackValue<T> : StackValue
{
    private T value;

    public T GetValue() { return value; }

    public void SetValue(T newValue) { value = newValue; }

    public override object ToObject() { return value; }
}

internal sealed class Int32Value : TypedStackValue<int> { public override int GetKind() { return 14; } }

internal sealed class Int64Value : TypedStackValue<long> { public override int GetKind() { return 16; } }

internal sealed class UInt64Value : TypedStackValue<ulong> { public override int GetKind() { return 17; } }

internal sealed class DoubleValue : TypedStackValue<double> { public override int GetKind() { return 19; } }

internal sealed class IntPtrValue : TypedStackValue<IntPtr> { public override int GetKind() { return 20; } }

internal sealed class UIntPtrValue : TypedStackValue<UIntPtr> { public override int GetKind() { return 21; } }

/// <summary>Any other object, such as an enum value.</summary>
internal sealed class ObjectValue : TypedStackValue<object> { public override int GetKind() { return 8; } }

internal sealed class ArrayHolder : TypedStackValue<Array> { public override int GetKind() { return 22; } }

internal sealed class ByRefValue : TypedStackValue<StackValue> { public override int GetKind() { return 23; } }

internal sealed class ArgumentOperand : TypedStackValue<int>
{
    public override int GetKind() { return 24; }

    public int GetIndex() { return GetValue(); }
}

internal sealed class MethodCallRequest : TypedStackValue<MethodBase>
{
    public override int GetKind() { return 25; }

    public MethodBase GetMethod() { return GetValue(); }
}

/// <summary>A method and how it is to be compiled, as the key of a compiled delegate.</summary>
internal sealed class InvocationKey : IEquatable<InvocationKey>
{
    private readonly MethodBase method;
    private readonly bool compileFlag;

    public InvocationKey(MethodBase method, bool compileFlag)
    {
        this.method = method;
        this.compileFlag = compileFlag;
    }

    public MethodBase GetMethod() { return method; }

    public bool GetCompileFlag() { return compileFlag; }

    public bool Equals(InvocationKey other)
    {
        return other != null && other.method == method && other.compileFlag == compileFlag;
    }

    public override bool Equals(object obj) { return Equals(obj as InvocationKey); }

    public override int GetHashCode() { return method.GetHashCode() ^ compileFlag.GetHashCode(); }
}

internal sealed class CompiledDelegate
{
}

internal struct LockState
{
    public bool LockTaken;
}

/// <summary>A metadata token as the interpreter's body names it: kind 0 resolves from the module.</summary>
internal class MemberReference
{
    private readonly int tokenKind;
    private readonly int token;
    private readonly object reference;

    public MemberReference(int tokenKind, int token, object reference)
    {
        this.tokenKind = tokenKind;
        this.token = token;
        this.reference = reference;
    }

    public int GetTokenKind() { return tokenKind; }

    public int GetToken() { return token; }

    public object GetReference() { return reference; }
}

internal sealed class StringConstant
{
    private readonly string text;

    public StringConstant(string text) { this.text = text; }

    public string GetText() { return text; }
}

internal sealed class FieldReference
{
    private readonly MemberReference declaringType;
    private readonly string name;
    private readonly bool isStatic;

    public FieldReference(MemberReference declaringType, string name, bool isStatic)
    {
        this.declaringType = declaringType;
        this.name = name;
        this.isStatic = isStatic;
    }

    public MemberReference GetDeclaringType() { return declaringType; }

    public string GetName() { return name; }

    public bool IsStatic() { return isStatic; }
}

internal sealed class ComplexInstruction
{
    private readonly MemberReference declaringType;
    private readonly MemberReference returnType;
    private readonly MemberReference[] parameterTypes;
    private readonly string name;
    private readonly bool isStatic;
    private readonly bool isGenericInstance;

    public ComplexInstruction(MemberReference declaringType, MemberReference returnType, MemberReference[] parameterTypes, string name, bool isStatic, bool isGenericInstance)
    {
        this.declaringType = declaringType;
        this.returnType = returnType;
        this.parameterTypes = parameterTypes;
        this.name = name;
        this.isStatic = isStatic;
        this.isGenericInstance = isGenericInstance;
    }

    public MemberReference GetDeclaringType() { return declaringType; }

    public MemberReference GetReturnType() { return returnType; }

    public MemberReference[] GetParameterTypes() { return parameterTypes; }

    public string GetName() { return name; }

    public bool IsStatic() { return isStatic; }

    public bool IsGenericInstance() { return isGenericInstance; }
}

internal sealed class ExceptionClause
{
}

internal sealed class ExceptionHandlerList
{
    private ExceptionClause[] handlers = new ExceptionClause[0];

    public void SetHandlers(ExceptionClause[] value) { handlers = value; }

    public ExceptionClause[] GetHandlers() { return handlers; }
}

/// <summary>Reads a method body's exception-handler table.</summary>
internal sealed class BodyReader
{
    private readonly System.IO.BinaryReader reader;

    public BodyReader(System.IO.BinaryReader reader) { this.reader = reader; }

    public int ReadCount() { return reader.ReadInt32(); }

    public ExceptionClause[] ReadHandlers() { throw new NotSupportedException("The IL interpreter's engine is not part of this stand-in"); }
}

/// <summary>Converts a value to a type and puts it in the stack value of its kind.</summary>
internal sealed class ValueConverter
{
    public static StackValue Convert(object value, Type targetType)
    {
        Type type = Nullable.GetUnderlyingType(targetType) ?? targetType;
        object converted = value == null || type.IsInstanceOfType(value) ? value
            : type.IsEnum ? Enum.ToObject(type, value)
            : System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        switch (converted)
        {
            case int number: return With(new Int32Value(), number);
            case long number: return With(new Int64Value(), number);
            case ulong number: return With(new UInt64Value(), number);
            case double number: return With(new DoubleValue(), number);
            case float number: return With(new DoubleValue(), number);
            case IntPtr pointer: return With(new IntPtrValue(), pointer);
            case UIntPtr pointer: return With(new UIntPtrValue(), pointer);
            default: return With(new ObjectValue(), converted);
        }
    }

    private static StackValue With<T>(TypedStackValue<T> holder, T value)
    {
        holder.SetValue(value);
        return holder;
    }
}

internal static class TypeResolver
{
    /// <summary>The element type of a by-ref or pointer type, else the type itself.</summary>
    public static Type Unwrap(Type type)
    {
        return type.IsByRef || type.IsPointer ? type.GetElementType() : type;
    }
}

internal static class ArrayHelper
{
    public static void InitializeArray(Array array, RuntimeFieldHandle field)
    {
        RuntimeHelpers.InitializeArray(array, field);
    }
}
