/*
 * Holds two mode settings, starting with the secondary mode on and the primary mode off. Each
 * setter checks the new value against the range Off to On.
 */
using System;

internal sealed class ModeOptions
{
    private PrimaryMode _primaryMode;
    private SecondaryMode _secondaryMode;

    public ModeOptions()
    {
        this._secondaryMode = SecondaryMode.On;
        this._primaryMode = PrimaryMode.Off;
    }

    public PrimaryMode GetPrimaryMode()
    {
        return this._primaryMode;
    }

    public void SetPrimaryMode(PrimaryMode mode)
    {
        // C# allows any integer to be cast to an enum type, so this inclusive range test rejects
        // such values with ArgumentOutOfRangeException before the field changes.
        if (mode < PrimaryMode.Off || mode > PrimaryMode.On)
        {
            throw new ArgumentOutOfRangeException(ResourceStringLoader.ResolveString(2017531633));
        }
        this._primaryMode = mode;
    }

    public SecondaryMode GetSecondaryMode()
    {
        return this._secondaryMode;
    }

    public void SetSecondaryMode(SecondaryMode mode)
    {
        if (mode < SecondaryMode.Off || mode > SecondaryMode.On)
        {
            throw new ArgumentOutOfRangeException(ResourceStringLoader.ResolveString(2017531644));
        }
        this._secondaryMode = mode;
    }
}
