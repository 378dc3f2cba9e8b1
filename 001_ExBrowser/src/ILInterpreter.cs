/*
 * Interprets IL method bodies on a value stack: opcode handlers pop StackValue operands with
 * PopOperand, compute a result and Push it, while helpers turn metadata tokens into strings,
 * fields, methods and types. Arithmetic and comparison helpers dispatch on GetKind(): kind 14 is
 * read as Int32Value, 16 as Int64Value and 19 as DoubleValue, and kind 8 is unwrapped as an enum
 * or a UInt64Value and retried in widened form. TokenCache is a shared dictionary, and here it is
 * only read or written under a Monitor lock. Compiled delegates are cached per InvocationKey, so
 * concurrent callers wait instead of compiling the same method twice. Binary handlers pop the
 * right operand before the left, because the second IL operand is on top of the stack.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;

internal sealed partial class ILInterpreter
{
	/// <summary>
	/// Returns the cached delegate for key, or compiles it. methodResultCache acts as a set of
	/// methods currently being compiled: the null value is only a marker. A second thread asking
	/// for the same method blocks in Monitor.Wait until the first one finishes, then rechecks
	/// compiledDelegates and normally finds the finished delegate there.
	/// </summary>
	private CompiledDelegate ResolveMethodCached(InvocationKey key)
	{
		CompiledDelegate value;
		// A fast path with no waiting. Most calls after the first end here.
		lock (compiledDelegates)
		{
			compiledDelegates.TryGetValue(key, out value);
		}
		if (value != null)
		{
			return value;
		}
		MethodBase method = key.GetMethod();
		lock (methodResultCache)
		{
			// The marker is keyed by MethodBase, not by InvocationKey. Two keys that resolve to
			// the same method therefore also take turns compiling.
			while (methodResultCache.ContainsKey(method))
			{
				Monitor.Wait(methodResultCache);
			}
			methodResultCache[method] = null;
		}
		try
		{
			// This must be checked again after taking the marker: another thread may have stored
			// the delegate while this one waited.
			lock (compiledDelegates)
			{
				compiledDelegates.TryGetValue(key, out value);
			}
			if (value == null)
			{
				value = CompileMethod(method, key.GetCompileFlag());
				lock (compiledDelegates)
				{
					compiledDelegates[key] = value;
				}
			}
			return value;
		}
		finally
		{
			// The marker is removed even when CompileMethod throws. Nothing is stored in that
			// case, so the next caller tries the compile again. PulseAll wakes every waiter,
			// because they may be waiting on different methods.
			lock (methodResultCache)
			{
				methodResultCache.Remove(method);
				Monitor.PulseAll(methodResultCache);
			}
		}
	}

	/// <summary>
	/// Creates a one-dimensional array for the element type named by the token operand. The length
	/// comes from the stack as an Int32Value, an IntPtrValue or a UIntPtrValue; any other value
	/// kind throws.
	/// </summary>
	private void NewArray(StackValue operand)
	{
		int token = ((Int32Value)operand).GetValue();
		Type elementType = ResolveType(token, true);
		StackValue sizeValue = PopOperand();
		int length;
		Int32Value intValue = sizeValue as Int32Value;
		if (intValue != null)
		{
			length = intValue.GetValue();
		}
		else
		{
			IntPtrValue pointerValue = sizeValue as IntPtrValue;
			if (pointerValue != null)
			{
				// IntPtr.ToInt32 throws OverflowException in a 64-bit process when the pointer
				// value does not fit in an int.
				length = pointerValue.GetValue().ToInt32();
			}
			else
			{
				UIntPtrValue unsignedPointerValue = sizeValue as UIntPtrValue;
				if (unsignedPointerValue != null)
				{
					length = (int)unsignedPointerValue.GetValue().ToUInt32();
				}
				else
				{
					throw new Exception();
				}
			}
		}
		// Array.CreateInstance throws ArgumentOutOfRangeException for a negative length such as
		// -1. A length of 0 gives an empty array.
		Array array = Array.CreateInstance(elementType, length);
		ArrayHolder holder = new ArrayHolder();
		holder.SetValue(array);
		Push(holder);
	}

	/// <summary>
	/// Always includes both public and non-public members, and picks static or instance members to
	/// match the member being resolved. DeclaredOnly is not set, so public members inherited from
	/// base types are found too.
	/// </summary>
	private static BindingFlags GetBindingFlags(bool isStatic)
	{
		BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic;
		if (isStatic)
		{
			bindingFlags |= BindingFlags.Static;
		}
		else
		{
			bindingFlags |= BindingFlags.Instance;
		}
		return bindingFlags;
	}

	/// <summary>
	/// Exits interlockLock only when the state records that it was taken, because Monitor.Exit
	/// throws SynchronizationLockException on a thread that does not own the lock.
	/// </summary>
	private void ReleaseLock(ref LockState state)
	{
		if (state.LockTaken)
		{
			Monitor.Exit(interlockLock);
		}
	}

	private void ConvertR4(StackValue operand)
	{
		ConvertOperand(typeof(float));
	}

	private void LoadArgumentTwo(StackValue operand)
	{
		// Pushes a Clone() of argument slot 2 rather than the slot object itself.
		Push(Arguments[2].Clone());
	}

	/// <summary>
	/// Subtracts two stack values after bringing them to a common kind. An int32 paired with an
	/// int64 is sign-extended to int64. An enum is converted to int64 when its underlying type is
	/// long or ulong, and to int32 otherwise, and then the method recurses. Doubles are only
	/// subtracted from doubles. Any other pairing, such as kind 14 with kind 19, falls through to
	/// InvalidOperationException.
	/// </summary>
	private StackValue Subtract(StackValue left, StackValue right, bool checkOverflow, bool unsignedOperation)
	{
		if (left.GetKind() == 14)
		{
			if (right.GetKind() == 14)
			{
				if (!unsignedOperation)
				{
					int leftValue = ((Int32Value)left).GetValue();
					int rightValue = ((Int32Value)right).GetValue();
					int difference;
					if (checkOverflow)
					{
						difference = checked(leftValue - rightValue);
					}
					else
					{
						difference = unchecked(leftValue - rightValue);
					}
					Int32Value signedResult = new Int32Value();
					signedResult.SetValue(difference);
					return signedResult;
				}
				// Unsigned mode reinterprets the bits. For example, 1 - 2 gives 0xFFFFFFFF, which
				// is stored back as -1; with checkOverflow set, the same inputs throw
				// OverflowException.
				uint leftUnsigned = unchecked((uint)((Int32Value)left).GetValue());
				uint rightUnsigned = unchecked((uint)((Int32Value)right).GetValue());
				uint unsignedDifference;
				if (checkOverflow)
				{
					unsignedDifference = checked(leftUnsigned - rightUnsigned);
				}
				else
				{
					unsignedDifference = unchecked(leftUnsigned - rightUnsigned);
				}
				Int32Value unsignedResult = new Int32Value();
				unsignedResult.SetValue(unchecked((int)unsignedDifference));
				return unsignedResult;
			}
			if (right.GetKind() == 16)
			{
				Int64Value widenedLeft = new Int64Value();
				// Implicit int-to-long conversion sign-extends, so -1 becomes -1L, not 0xFFFFFFFF.
				widenedLeft.SetValue(((Int32Value)left).GetValue());
				return SubtractInt64(widenedLeft, right, checkOverflow, unsignedOperation);
			}
			if (right.GetKind() == 8)
			{
				Type underlyingType = Enum.GetUnderlyingType(right.ToObject().GetType());
				if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
				{
					Int64Value widenedLeft = new Int64Value();
					widenedLeft.SetValue(((Int32Value)left).GetValue());
					Int64Value enumValue = new Int64Value();
					enumValue.SetValue(Convert.ToInt64(right.ToObject()));
					return SubtractInt64(widenedLeft, enumValue, checkOverflow, unsignedOperation);
				}
				Int32Value intEnumValue = new Int32Value();
				intEnumValue.SetValue(Convert.ToInt32(right.ToObject()));
				// The right operand becomes an int32 and is retried, landing in the int32-by-int32
				// branch above.
				return Subtract(left, intEnumValue, checkOverflow, unsignedOperation);
			}
		}
		if (left.GetKind() == 16)
		{
			if (right.GetKind() == 16)
			{
				return SubtractInt64(left, right, checkOverflow, unsignedOperation);
			}
			if (right.GetKind() == 14)
			{
				Int64Value widenedRight = new Int64Value();
				widenedRight.SetValue(((Int32Value)right).GetValue());
				return SubtractInt64(left, widenedRight, checkOverflow, unsignedOperation);
			}
			if (right.GetKind() == 8)
			{
				Type underlyingType = Enum.GetUnderlyingType(right.ToObject().GetType());
				if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
				{
					Int64Value enumValue = new Int64Value();
					enumValue.SetValue(Convert.ToInt64(right.ToObject()));
					return SubtractInt64(left, enumValue, checkOverflow, unsignedOperation);
				}
				Int32Value intEnumValue = new Int32Value();
				intEnumValue.SetValue(Convert.ToInt32(right.ToObject()));
				return Subtract(left, intEnumValue, checkOverflow, unsignedOperation);
			}
		}
		if (left.GetKind() == 19 && right.GetKind() == 19)
		{
			DoubleValue doubleResult = new DoubleValue();
			doubleResult.SetValue(((DoubleValue)left).GetValue() - ((DoubleValue)right).GetValue());
			return doubleResult;
		}
		// Reached only when the left value is an enum. Once it has been converted, the recursion
		// handles whatever kind the right operand has.
		if (left.GetKind() == 8)
		{
			Type underlyingType = Enum.GetUnderlyingType(left.ToObject().GetType());
			if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
			{
				Int64Value enumValue = new Int64Value();
				enumValue.SetValue(Convert.ToInt64(left.ToObject()));
				return Subtract(enumValue, right, checkOverflow, unsignedOperation);
			}
			Int32Value intEnumValue = new Int32Value();
			intEnumValue.SetValue(Convert.ToInt32(left.ToObject()));
			return Subtract(intEnumValue, right, checkOverflow, unsignedOperation);
		}
		throw new InvalidOperationException();
	}

	/// <summary>
	/// The operand argument is not read: the method to call is popped from the stack as a
	/// MethodCallRequest and passed to InvokeMethod with false as the second flag.
	/// </summary>
	private void CallMethod(StackValue operand)
	{
		MethodBase method = ((MethodCallRequest)PopOperand()).GetMethod();
		InvokeMethod(method, false);
	}

	/// <summary>
	/// Signed greater-than test. A kind 8 operand on either side is read as a UInt64Value and
	/// narrowed with Convert.ToInt32 or ToInt64, which throw OverflowException when the value is
	/// out of range. In the kind 14 case, the right value must be kind 14 or 8, or the cast fails.
	/// A left kind that is not listed returns false.
	/// </summary>
	private static bool IsGreaterThan(StackValue left, StackValue right)
	{
		bool result = false;
		switch (left.GetKind())
		{
		case 14:
			if (right.GetKind() == 8)
			{
				Int32Value enumValue = new Int32Value();
				enumValue.SetValue(Convert.ToInt32(((UInt64Value)right).GetValue()));
				return IsGreaterThan(left, enumValue);
			}
			result = ((Int32Value)left).GetValue() > ((Int32Value)right).GetValue();
			break;
		case 16:
			if (right.GetKind() == 8)
			{
				Int64Value enumValue = new Int64Value();
				enumValue.SetValue(Convert.ToInt64(((UInt64Value)right).GetValue()));
				return IsGreaterThan(left, enumValue);
			}
			if (right.GetKind() == 14)
			{
				Int64Value widenedRight = new Int64Value();
				widenedRight.SetValue(((Int32Value)right).GetValue());
				return IsGreaterThan(left, widenedRight);
			}
			result = ((Int64Value)left).GetValue() > ((Int64Value)right).GetValue();
			break;
		case 8:
		{
			Int64Value leftEnumValue = new Int64Value();
			leftEnumValue.SetValue(Convert.ToInt64(((UInt64Value)left).GetValue()));
			return IsGreaterThan(leftEnumValue, right);
		}
		case 19:
		{
			double num = ((DoubleValue)left).GetValue();
			double num2 = ((DoubleValue)right).GetValue();
			// Any comparison that involves NaN is false, so 1.0 > NaN and NaN > 1.0 both return
			// false.
			result = (!double.IsNaN(num) && !double.IsNaN(num2)) ? (num > num2) : false;
			break;
		}
		}
		return result;
	}

	/// <summary>
	/// Looks up the string for a token, holding the TokenCache lock for the whole lookup. A kind 0
	/// reference is resolved through module.ResolveString each time and is not added to the cache;
	/// other references read the StringConstant text and cache it under the token.
	/// </summary>
	private string LoadString(int token)
	{
		Monitor.Enter(TokenCache);
		string text;
		try
		{
			bool cacheable = true;
			object value;
			if (cacheable && TokenCache.TryGetValue(token, out value))
			{
				text = (string)value;
			}
			else
			{
				MemberReference reference = CaptureFrame(token);
				if (reference.GetTokenKind() == 0)
				{
					text = module.ResolveString(reference.GetToken());
				}
				else
				{
					string resolved = ((StringConstant)reference.GetReference()).GetText();
					if (cacheable)
					{
						// Add cannot see a duplicate here: the lock is held and TryGetValue has
						// just missed for this token.
						TokenCache.Add(token, resolved);
					}
					text = resolved;
				}
			}
		}
		finally
		{
			Monitor.Exit(TokenCache);
		}
		return text;
	}

	/// <summary>
	/// Signed less-than with the same kind handling as IsGreaterThan. For doubles it uses C#'s
	/// &lt;, which is false whenever either side is NaN.
	/// </summary>
	private static bool IsLessThan(StackValue left, StackValue right)
	{
		bool result = false;
		switch (left.GetKind())
		{
		case 14:
			if (right.GetKind() == 8)
			{
				Int32Value enumValue = new Int32Value();
				enumValue.SetValue(Convert.ToInt32(((UInt64Value)right).GetValue()));
				return IsLessThan(left, enumValue);
			}
			result = ((Int32Value)left).GetValue() < ((Int32Value)right).GetValue();
			break;
		case 16:
			if (right.GetKind() == 8)
			{
				Int64Value enumValue = new Int64Value();
				enumValue.SetValue(Convert.ToInt64(((UInt64Value)right).GetValue()));
				return IsLessThan(left, enumValue);
			}
			if (right.GetKind() == 14)
			{
				Int64Value widenedRight = new Int64Value();
				widenedRight.SetValue(((Int32Value)right).GetValue());
				return IsLessThan(left, widenedRight);
			}
			result = ((Int64Value)left).GetValue() < ((Int64Value)right).GetValue();
			break;
		case 8:
		{
			Int64Value leftEnumValue = new Int64Value();
			leftEnumValue.SetValue(Convert.ToInt64(((UInt64Value)left).GetValue()));
			return IsLessThan(leftEnumValue, right);
		}
		case 19:
			result = ((DoubleValue)left).GetValue() < ((DoubleValue)right).GetValue();
			break;
		}
		return result;
	}

	/// <summary>
	/// Unsigned or unordered less-than: integers are compared as uint or ulong bits, so -1
	/// (0xFFFFFFFF) is greater than 1 and the result is false.
	/// </summary>
	private static bool IsLessThanUnsigned(StackValue left, StackValue right)
	{
		bool result = false;
		switch (left.GetKind())
		{
		case 14:
			if (right.GetKind() == 8)
			{
				Int32Value enumValue = new Int32Value();
				enumValue.SetValue(Convert.ToInt32(((UInt64Value)right).GetValue()));
				return IsLessThanUnsigned(left, enumValue);
			}
			result = unchecked((uint)((Int32Value)left).GetValue()) < unchecked((uint)((Int32Value)right).GetValue());
			break;
		case 16:
			if (right.GetKind() == 8)
			{
				Int64Value enumValue = new Int64Value();
				enumValue.SetValue(Convert.ToInt64(((UInt64Value)right).GetValue()));
				return IsLessThanUnsigned(left, enumValue);
			}
			if (right.GetKind() == 14)
			{
				Int64Value widenedRight = new Int64Value();
				widenedRight.SetValue(((Int32Value)right).GetValue());
				return IsLessThanUnsigned(left, widenedRight);
			}
			result = unchecked((ulong)((Int64Value)left).GetValue()) < unchecked((ulong)((Int64Value)right).GetValue());
			break;
		case 8:
		{
			Int64Value leftEnumValue = new Int64Value();
			leftEnumValue.SetValue(Convert.ToInt64(((UInt64Value)left).GetValue()));
			return IsLessThanUnsigned(leftEnumValue, right);
		}
		case 19:
		{
			double num = ((DoubleValue)left).GetValue();
			double num2 = ((DoubleValue)right).GetValue();
			// For doubles, the test is true when either side is NaN, which is the unordered result
			// this form of comparison requires.
			result = (num < num2 || double.IsNaN(num) || double.IsNaN(num2));
			break;
		}
		}
		return result;
	}

	private void LoadArgumentAt(StackValue operand)
	{
		// The index comes from the ArgumentOperand. An index outside Arguments throws from the
		// array access.
		ArgumentOperand argument = (ArgumentOperand)operand;
		Push(Arguments[argument.GetIndex()].Clone());
	}

	/// <summary>
	/// Mirrors Subtract: kinds are widened in the same way, and int64 pairs go to AddValues. For
	/// example, unsigned 0xFFFFFFFF + 1 wraps to 0, or throws OverflowException when checked.
	/// </summary>
	private StackValue Add(StackValue left, StackValue right, bool checkOverflow, bool unsignedOperation)
	{
		if (left.GetKind() == 14)
		{
			if (right.GetKind() == 14)
			{
				if (!unsignedOperation)
				{
					int leftValue = ((Int32Value)left).GetValue();
					int rightValue = ((Int32Value)right).GetValue();
					int sum;
					if (checkOverflow)
					{
						sum = checked(leftValue + rightValue);
					}
					else
					{
						sum = unchecked(leftValue + rightValue);
					}
					Int32Value signedResult = new Int32Value();
					signedResult.SetValue(sum);
					return signedResult;
				}
				uint leftUnsigned = unchecked((uint)((Int32Value)left).GetValue());
				uint rightUnsigned = unchecked((uint)((Int32Value)right).GetValue());
				uint unsignedSum;
				if (checkOverflow)
				{
					unsignedSum = checked(leftUnsigned + rightUnsigned);
				}
				else
				{
					unsignedSum = unchecked(leftUnsigned + rightUnsigned);
				}
				Int32Value unsignedResult = new Int32Value();
				unsignedResult.SetValue(unchecked((int)unsignedSum));
				return unsignedResult;
			}
			if (right.GetKind() == 16)
			{
				Int64Value widenedLeft = new Int64Value();
				widenedLeft.SetValue(((Int32Value)left).GetValue());
				return AddValues(widenedLeft, right, checkOverflow, unsignedOperation);
			}
			if (right.GetKind() == 8)
			{
				Type underlyingType = Enum.GetUnderlyingType(right.ToObject().GetType());
				if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
				{
					Int64Value widenedLeft = new Int64Value();
					widenedLeft.SetValue(((Int32Value)left).GetValue());
					Int64Value enumValue = new Int64Value();
					enumValue.SetValue(Convert.ToInt64(right.ToObject()));
					return AddValues(widenedLeft, enumValue, checkOverflow, unsignedOperation);
				}
				Int32Value intEnumValue = new Int32Value();
				intEnumValue.SetValue(Convert.ToInt32(right.ToObject()));
				return Add(left, intEnumValue, checkOverflow, unsignedOperation);
			}
		}
		if (left.GetKind() == 16)
		{
			if (right.GetKind() == 16)
			{
				return AddValues(left, right, checkOverflow, unsignedOperation);
			}
			if (right.GetKind() == 14)
			{
				Int64Value widenedRight = new Int64Value();
				widenedRight.SetValue(((Int32Value)right).GetValue());
				return AddValues(left, widenedRight, checkOverflow, unsignedOperation);
			}
			if (right.GetKind() == 8)
			{
				Type underlyingType = Enum.GetUnderlyingType(right.ToObject().GetType());
				if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
				{
					Int64Value enumValue = new Int64Value();
					enumValue.SetValue(Convert.ToInt64(right.ToObject()));
					return AddValues(left, enumValue, checkOverflow, unsignedOperation);
				}
				Int32Value intEnumValue = new Int32Value();
				intEnumValue.SetValue(Convert.ToInt32(right.ToObject()));
				return Add(left, intEnumValue, checkOverflow, unsignedOperation);
			}
		}
		if (left.GetKind() == 19 && right.GetKind() == 19)
		{
			DoubleValue doubleResult = new DoubleValue();
			doubleResult.SetValue(((DoubleValue)left).GetValue() + ((DoubleValue)right).GetValue());
			return doubleResult;
		}
		if (left.GetKind() == 8)
		{
			Type underlyingType = Enum.GetUnderlyingType(left.ToObject().GetType());
			if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
			{
				Int64Value enumValue = new Int64Value();
				enumValue.SetValue(Convert.ToInt64(left.ToObject()));
				return Add(enumValue, right, checkOverflow, unsignedOperation);
			}
			Int32Value intEnumValue = new Int32Value();
			intEnumValue.SetValue(Convert.ToInt32(left.ToObject()));
			return Add(intEnumValue, right, checkOverflow, unsignedOperation);
		}
		throw new InvalidOperationException();
	}

	/// <summary>
	/// Subtracts two Int64Value operands. In unsigned mode the bits are read as ulong, so 0 - 1
	/// unchecked gives ulong.MaxValue, stored as -1L; checked, it throws OverflowException.
	/// </summary>
	private static StackValue SubtractInt64(StackValue left, StackValue right, bool checkOverflow, bool unsignedOperation)
	{
		if (!unsignedOperation)
		{
			long leftValue = ((Int64Value)left).GetValue();
			long rightValue = ((Int64Value)right).GetValue();
			long difference;
			if (checkOverflow)
			{
				difference = checked(leftValue - rightValue);
			}
			else
			{
				difference = unchecked(leftValue - rightValue);
			}
			Int64Value signedResult = new Int64Value();
			signedResult.SetValue(difference);
			return signedResult;
		}
		ulong leftUnsigned = unchecked((ulong)((Int64Value)left).GetValue());
		ulong rightUnsigned = unchecked((ulong)((Int64Value)right).GetValue());
		ulong unsignedDifference;
		if (checkOverflow)
		{
			unsignedDifference = checked(leftUnsigned - rightUnsigned);
		}
		else
		{
			unsignedDifference = unchecked(leftUnsigned - rightUnsigned);
		}
		Int64Value unsignedResult = new Int64Value();
		unsignedResult.SetValue(unchecked((long)unsignedDifference));
		return unsignedResult;
	}

	private void LoadArgumentZero(StackValue operand)
	{
		Push(Arguments[0].Clone());
	}

	/// <summary>
	/// A kind 0 reference resolves directly from the module and is marked as not cacheable.
	/// Otherwise the field is looked up by name on the resolved declaring type, and a generic
	/// declaring type also clears cacheable. Type.GetField returns null when there is no match.
	/// </summary>
	private FieldInfo ResolveField(int token, MemberReference reference, ref bool cacheable)
	{
		if (reference.GetTokenKind() == 0)
		{
			cacheable = false;
			return module.ResolveField(reference.GetToken());
		}
		FieldReference fieldReference = (FieldReference)reference.GetReference();
		Type type = ResolveType(fieldReference.GetDeclaringType().GetToken(), false);
		if (type.IsGenericType)
		{
			cacheable = false;
		}
		BindingFlags bindingAttr = GetBindingFlags(fieldReference.IsStatic());
		return type.GetField(fieldReference.GetName(), bindingAttr);
	}

	/// <summary>
	/// Resolves a method or constructor reference, caching results in TokenCache under the lock.
	/// Generic method instances come from ResolveGenericMethod and are not cached here. Members of
	/// a generic declaring type are resolved every time.
	/// </summary>
	[DebuggerNonUserCode]
	private MethodBase ResolveMethodBase(int token, MemberReference reference)
	{
		Monitor.Enter(TokenCache);
		MethodBase result;
		try
		{
			bool cacheable = true;
			object value;
			if (cacheable && TokenCache.TryGetValue(token, out value))
			{
				result = (MethodBase)value;
			}
			else if (reference.GetTokenKind() == 0)
			{
				MethodBase methodBase = module.ResolveMethod(reference.GetToken());
				if (cacheable)
				{
					TokenCache.Add(token, methodBase);
				}
				result = methodBase;
			}
			else
			{
				ComplexInstruction instruction = (ComplexInstruction)reference.GetReference();
				if (instruction.IsGenericInstance())
				{
					result = ResolveGenericMethod(instruction);
				}
				else
				{
					// The return type is resolved only for the fallback scan below, because
					// GetMethod matches on parameter types alone.
					Type type = ResolveType(instruction.GetDeclaringType().GetToken(), false);
					Type returnType = ResolveType(instruction.GetReturnType().GetToken(), true);
					Type[] parameterTypes = new Type[instruction.GetParameterTypes().Length];
					for (int i = 0; i < parameterTypes.Length; i++)
					{
						parameterTypes[i] = ResolveType(instruction.GetParameterTypes()[i].GetToken(), true);
					}
					if (type.IsGenericType)
					{
						cacheable = false;
					}
					// A name equal to this resource string is resolved as an instance constructor
					// with the exact parameter types. If no constructor matches, it throws rather
					// than returning null.
					if (instruction.GetName() == ResourceStringLoader.ResolveString(2017478167))
					{
						ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, CallingConventions.Any, parameterTypes, null);
						if (constructor == null)
						{
							throw new Exception();
						}
						if (cacheable)
						{
							TokenCache.Add(token, constructor);
						}
						result = constructor;
					}
					else
					{
						BindingFlags bindingFlags = GetBindingFlags(instruction.IsStatic());
						MethodInfo methodInfo = null;
						try
						{
							// GetMethod throws AmbiguousMatchException when several methods have
							// these parameter types but different return types. In that case the
							// catch picks the one whose return type matches as well.
							methodInfo = type.GetMethod(instruction.GetName(), bindingFlags, null, CallingConventions.Any, parameterTypes, null);
						}
						catch (AmbiguousMatchException)
						{
							foreach (MethodInfo candidate in type.GetMethods(bindingFlags))
							{
								if (candidate.Name == instruction.GetName() && candidate.ReturnType == returnType)
								{
									ParameterInfo[] parameters = candidate.GetParameters();
									if (parameters.Length == parameterTypes.Length)
									{
										bool mismatch = false;
										// Parameters must match exactly and in order; the first
										// candidate that matches wins.
										for (int k = 0; k < parameterTypes.Length; k++)
										{
											if (parameters[k].ParameterType != parameterTypes[k])
											{
												mismatch = true;
												break;
											}
										}
										if (!mismatch)
										{
											methodInfo = candidate;
											break;
										}
									}
								}
							}
						}
						if (methodInfo == null)
						{
							// The message is a resource format string, filled with the type name
							// and the method name.
							throw new Exception(string.Format(ResourceStringLoader.ResolveString(2017478197), type.Name, instruction.GetName()));
						}
						if (cacheable)
						{
							TokenCache.Add(token, methodInfo);
						}
						result = methodInfo;
					}
				}
			}
		}
		finally
		{
			Monitor.Exit(TokenCache);
		}
		return result;
	}

	/// <summary>
	/// Pops a ByRefValue (any other stack value fails the cast), reads the value it refers to, and
	/// pushes that value converted to targetType.
	/// </summary>
	private void LoadTypeHandle(Type targetType)
	{
		ByRefValue reference = (ByRefValue)PopOperand();
		Push(ValueConverter.Convert(ResolveTarget(reference).ToObject(), targetType));
	}

	/// <summary>
	/// Emits a box for value types, and for generic parameters after TypeResolver.Unwrap, so the IL
	/// stack then holds an object reference. Boxing a generic parameter that turns out to be a
	/// reference type has no effect at runtime. Other reference types get no instruction.
	/// </summary>
	private static void EmitBoxIfValueType(ILGenerator generator, Type type)
	{
		if (type.IsValueType || TypeResolver.Unwrap(type).IsGenericParameter)
		{
			generator.Emit(OpCodes.Box, type);
		}
	}

	private void ConvertToByte(StackValue operand)
	{
		LoadTypeHandle(typeof(byte));
	}

	/// <summary>
	/// The right operand is popped first, and the pair is pushed as the result of XorOperands.
	/// </summary>
	private void CompareEqual(StackValue operand)
	{
		StackValue right = PopOperand();
		StackValue left = PopOperand();
		Push(XorOperands(left, right));
	}

	/// <summary>
	/// Returns true only after handling a call itself: a two-argument method on runtimeHelpersType
	/// whose name and ToString() signature match these resource strings. For that method, the array
	/// is filled from the field handle by ArrayHelper. Methods with no declaring type, such as
	/// module-level methods, return false immediately.
	/// </summary>
	private bool TryInvokeIntrinsic(MethodBase method, object target, StackValue[] stackArguments, object[] arguments, bool isVirtual, ref object result)
	{
		Type declaringType = method.DeclaringType;
		if (declaringType == null)
		{
			return false;
		}
		if (declaringType == runtimeHelpersType && method.Name == ResourceStringLoader.ResolveString(2017478555) && arguments.Length == 2)
		{
			string text = method.ToString();
			if (text == ResourceStringLoader.ResolveString(2017478641))
			{
				ArrayHelper.InitializeArray((Array)arguments[0], (RuntimeFieldHandle)arguments[1]);
				return true;
			}
		}
		return false;
	}

	private ExceptionHandlerList CreateExceptionHandlers(BodyReader reader)
	{
		ExceptionHandlerList handlers = new ExceptionHandlerList();
		handlers.SetHandlers(reader.ReadHandlers());
		return handlers;
	}

	/// <summary>
	/// Delegates to ConvertToUInt32 with overflow checking on.
	/// </summary>
	private void ThrowOnOverflow(StackValue operand)
	{
		ConvertToUInt32(true);
	}

	/// <summary>
	/// Narrows the popped value to sbyte, then pushes it as an Int32Value, sign-extended. For
	/// example, 200 unchecked gives -56, while checked it throws OverflowException. A double is
	/// truncated toward zero, so 3.9 gives 3.
	/// </summary>
	private void ConvertToSByte(bool checkOverflow)
	{
		StackValue value = PopOperand();
		sbyte amount;
		switch (value.GetKind())
		{
		case 14:
			if (checkOverflow)
			{
				amount = checked((sbyte)((Int32Value)value).GetValue());
			}
			else
			{
				amount = unchecked((sbyte)((Int32Value)value).GetValue());
			}
			break;
		case 16:
			if (checkOverflow)
			{
				amount = checked((sbyte)((Int64Value)value).GetValue());
			}
			else
			{
				amount = unchecked((sbyte)((Int64Value)value).GetValue());
			}
			break;
		case 8:
			if (checkOverflow)
			{
				amount = checked((sbyte)Convert.ToUInt64(((UInt64Value)value).GetValue()));
			}
			else
			{
				amount = unchecked((sbyte)Convert.ToUInt64(((UInt64Value)value).GetValue()));
			}
			break;
		case 19:
			if (checkOverflow)
			{
				amount = checked((sbyte)((DoubleValue)value).GetValue());
			}
			else
			{
				amount = unchecked((sbyte)((DoubleValue)value).GetValue());
			}
			break;
		default:
			throw new InvalidOperationException();
		}
		Int32Value result = new Int32Value();
		result.SetValue(amount);
		Push(result);
	}

	/// <summary>
	/// Negation is unchecked: int.MinValue negated stays int.MinValue, and long.MinValue does the
	/// same. An enum is converted to int32 or int64 first, depending on its underlying type.
	/// </summary>
	private StackValue Negate(StackValue operand)
	{
		if (operand.GetKind() == 14)
		{
			int num = ((Int32Value)operand).GetValue();
			Int32Value intResult = new Int32Value();
			intResult.SetValue(unchecked(-num));
			return intResult;
		}
		if (operand.GetKind() == 16)
		{
			long num2 = ((Int64Value)operand).GetValue();
			Int64Value longResult = new Int64Value();
			longResult.SetValue(unchecked(-num2));
			return longResult;
		}
		if (operand.GetKind() == 19)
		{
			DoubleValue doubleResult = new DoubleValue();
			doubleResult.SetValue(-((DoubleValue)operand).GetValue());
			return doubleResult;
		}
		if (operand.GetKind() == 8)
		{
			Type underlyingType = Enum.GetUnderlyingType(operand.ToObject().GetType());
			if (underlyingType == typeof(long) || underlyingType == typeof(ulong))
			{
				Int64Value enumValue = new Int64Value();
				enumValue.SetValue(Convert.ToInt64(operand.ToObject()));
				return Negate(enumValue);
			}
			Int32Value intEnumValue = new Int32Value();
			intEnumValue.SetValue(Convert.ToInt32(operand.ToObject()));
			return Negate(intEnumValue);
		}
		throw new InvalidOperationException();
	}

	private void MultiplyChecked(StackValue operand)
	{
		// The right operand is popped first; then MultiplyOperands is called with the flags true
		// and false.
		StackValue right = PopOperand();
		StackValue left = PopOperand();
		Push(MultiplyOperands(left, right, true, false));
	}

	private void LoadIndirect(StackValue operand)
	{
		PushUnsignedInteger(false);
	}

	private void ThrowNotSupported(StackValue operand)
	{
		// Always throws, with a message read from resources.
		throw new NotSupportedException(ResourceStringLoader.ResolveString(2017478012));
	}

	/// <summary>
	/// Converts to a native unsigned integer without overflow checks: an int32 is reinterpreted as
	/// uint, so -1 becomes 0xFFFFFFFF. The UIntPtr(ulong) constructor still throws
	/// OverflowException in a 32-bit process when the value needs more than 32 bits.
	/// </summary>
	private void ConvertToNativeUnsignedInt(StackValue operand)
	{
		StackValue value = PopOperand();
		UIntPtr uintPtr;
		switch (value.GetKind())
		{
		case 14:
			uintPtr = new UIntPtr(unchecked((uint)((Int32Value)value).GetValue()));
			break;
		case 16:
			uintPtr = new UIntPtr(unchecked((ulong)((Int64Value)value).GetValue()));
			break;
		case 8:
			uintPtr = new UIntPtr(Convert.ToUInt64(((UInt64Value)value).GetValue()));
			break;
		case 19:
			uintPtr = new UIntPtr(unchecked((ulong)((DoubleValue)value).GetValue()));
			break;
		default:
			throw new InvalidOperationException();
		}
		UIntPtrValue result = new UIntPtrValue();
		result.SetValue(uintPtr);
		Push(result);
	}

	/// <summary>
	/// Every branch except kind 8 converts checked: an int32 of -1 throws OverflowException, while
	/// 5 gives 5. The ulong result is stored as raw long bits, so a double of 1e19 is pushed as a
	/// negative Int64Value.
	/// </summary>
	private void ConvertToUInt64(StackValue operand)
	{
		StackValue value = PopOperand();
		ulong converted;
		switch (value.GetKind())
		{
		case 14:
			converted = checked((uint)((Int32Value)value).GetValue());
			break;
		case 16:
			converted = checked((ulong)((Int64Value)value).GetValue());
			break;
		case 8:
			converted = Convert.ToUInt64(((UInt64Value)value).GetValue());
			break;
		case 19:
			converted = checked((ulong)((DoubleValue)value).GetValue());
			break;
		default:
			throw new InvalidOperationException();
		}
		Int64Value result = new Int64Value();
		result.SetValue(unchecked((long)converted));
		Push(result);
	}

	private void Nop(StackValue operand)
	{
	}

	/// <summary>
	/// Reads a count, then that many entries through ReadHeader, in order. A count of 0 gives an
	/// empty array, and a negative count makes the array allocation throw OverflowException.
	/// </summary>
	private static ExceptionClause[] ReadBranchTargets(BodyReader reader)
	{
		int count = reader.ReadCount();
		ExceptionClause[] array = new ExceptionClause[count];
		for (int i = 0; i < count; i++)
		{
			array[i] = ReadHeader(reader);
		}
		return array;
	}
}
