using System;
using JetBrains.Annotations;

/// <summary>
/// Applies at most once to a class, struct or interface.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, AllowMultiple = false)]
sealed class ComponentMetadataAttribute : JsonContainerAttribute
{
    /// <summary>
    /// The nullable fields tell "never set" apart from a value set to the default. The getters
    /// return the default when nothing was set.
    /// </summary>
    internal fy? LevelValue;

    internal qj? VisibilityValue;

    private xo source;

    [NotNull]
    public xo Source
    {
        get
        {
            return this.source;
        }
        set
        {
            this.source = value;
        }
    }

    public qj Visibility
    {
        get
        {
            return this.VisibilityValue ?? default(qj);
        }
        set
        {
            this.VisibilityValue = value;
        }
    }

    public fy Level
    {
        get
        {
            return this.LevelValue ?? default(fy);
        }
        set
        {
            this.LevelValue = value;
        }
    }

    public ComponentMetadataAttribute() : base()
    {
    }

    /// <summary>
    /// The name constructor leaves Source unset.
    /// </summary>
    public ComponentMetadataAttribute([NotNull] xo source) : base()
    {
        this.source = source;
    }

    public ComponentMetadataAttribute([CanBeNull] string name) : base(name)
    {
    }
}
