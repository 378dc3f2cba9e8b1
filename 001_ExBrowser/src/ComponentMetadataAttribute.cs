/*
 * Extends Newtonsoft.Json's JsonContainerAttribute with a member-serialization mode, a null-value
 * handling setting and a required level. The last two are stored in nullable internal fields.
 * Their getters return the enum default when nothing was set, while the fields still show whether
 * a value was assigned.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, AllowMultiple = false)]
sealed class ComponentMetadataAttribute : JsonContainerAttribute
{
    internal Required? LevelValue;

    internal NullValueHandling? VisibilityValue;

    private MemberSerialization source;

    [NotNull]
    public MemberSerialization Source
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

    public NullValueHandling Visibility
    {
        get
        {
            return this.VisibilityValue ?? default(NullValueHandling);
        }
        set
        {
            this.VisibilityValue = value;
        }
    }

    public Required Level
    {
        get
        {
            return this.LevelValue ?? default(Required);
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
    /// Sets only the serialization mode; the base constructor gets no name.
    /// </summary>
    public ComponentMetadataAttribute([NotNull] MemberSerialization source) : base()
    {
        this.source = source;
    }

    public ComponentMetadataAttribute([CanBeNull] string name) : base(name)
    {
    }
}
