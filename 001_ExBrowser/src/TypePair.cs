/*
 * A value key for an ordered pair of types. The two hashes are combined with XOR, so (A, B) and
 * (B, A) share a hash but are not equal.
 */
using System;

internal readonly struct TypePair : IEquatable<TypePair>
{
	public TypePair(Type first, Type second)
	{
		firstType = first;
		secondType = second;
	}


	public override int GetHashCode()
	{
		return firstType.GetHashCode() ^ secondType.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		if (!(obj is TypePair))
		{
			return false;
		}
		return Equals((TypePair)obj);
	}

	public bool Equals(TypePair other)
	{
		return firstType == other.firstType && secondType == other.secondType;
	}

	private readonly Type firstType;

	private readonly Type secondType;
}
