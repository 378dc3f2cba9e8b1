using System;

internal readonly struct NamePair : IEquatable<NamePair>
{
    public NamePair(string first, string second)
    {
        this.First = first;
        this.Second = second;
    }

    public override int GetHashCode()
    {
        // XOR with null counted as 0. The pairs (a, b) and (b, a) share a hash but are not equal.
        return ((this.First != null) ? this.First.GetHashCode() : 0) ^ ((this.Second != null) ? this.Second.GetHashCode() : 0);
    }

    public override bool Equals(object a)
    {
        return a is NamePair && this.Equals((NamePair)a);
    }

    public bool Equals(NamePair other)
    {
        // String == is ordinal and case-sensitive.
        return this.First == other.First && this.Second == other.Second;
    }

    internal readonly string First;

    internal readonly string Second;
}
