using System;
using System.Collections.Generic;
using OpenQA.Selenium.Interactions;

internal sealed class PauseInteraction : Interaction
{
    private TimeSpan duration = TimeSpan.Zero;

    public PauseInteraction(InputDevice device) : this(device, TimeSpan.Zero)
    {
    }

    public PauseInteraction(InputDevice device, TimeSpan duration) : base(device)
    {
        // Negative durations are rejected; zero is allowed and is the default.
        if (duration < TimeSpan.Zero)
        {
            throw new ArgumentException(ResourceStringLoader.ResolveString(2017514251), ResourceStringLoader.ResolveString(2017514304));
        }
        this.duration = duration;
    }

    public override Dictionary<string, object> ToDictionary()
    {
        // Duration is sent as whole milliseconds. Convert.ToInt64 rounds to nearest with ties to
        // even, so 2.5 ms becomes 2.
        return new Dictionary<string, object>
        {
            {
                ResourceStringLoader.ResolveString(2017512665),
                ResourceStringLoader.ResolveString(2017514315)
            },
            {
                ResourceStringLoader.ResolveString(2017514423),
                Convert.ToInt64(this.duration.TotalMilliseconds)
            }
        };
    }

    /// <summary>
    /// Accepted for every device kind.
    /// </summary>
    public override bool IsValidFor(InputDeviceKind deviceKind)
    {
        return true;
    }
}
