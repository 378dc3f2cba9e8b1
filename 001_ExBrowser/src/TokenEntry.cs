/// <summary>
/// Holds an integer key that can be changed and a serial fixed at construction. Equality, the
/// operators, hashing and text all use only the key, so entries with different serials but the same
/// key compare equal.
/// </summary>
sealed class TokenEntry
{
    private int key = 0;
    private readonly int serial = 0;

    public TokenEntry(int key, int serial)
    {
        SetKey(key);
        this.serial = serial;
    }

    public int GetKey()
    {
        return key;
    }

    public void SetKey(int key)
    {
        this.key = key;
    }

    public int GetSerial()
    {
        return serial;
    }

    public override bool Equals(object other)
    {
        TokenEntry entry = other as TokenEntry;
        // A null argument or an object of another type makes Equals return false.
        if (ReferenceEquals(entry, null))
        {
            return false;
        }
        return HasSameKey(entry);
    }

    public bool HasSameKey(TokenEntry other)
    {
        return !ReferenceEquals(other, null) && other.GetKey() == GetKey();
    }

    public static bool operator ==(TokenEntry left, TokenEntry right)
    {
        // Two null operands are equal. A null and a non-null operand are unequal, because
        // HasSameKey rejects a null argument.
        if (ReferenceEquals(left, null))
        {
            return ReferenceEquals(right, null);
        }
        return left.HasSameKey(right);
    }

    public static bool operator !=(TokenEntry left, TokenEntry right)
    {
        return !(left == right);
    }

    public override int GetHashCode()
    {
        return GetKey().GetHashCode();
    }

    public override string ToString()
    {
        return GetKey().ToString();
    }
}
