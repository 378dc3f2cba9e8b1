using System;

internal sealed class FixedSizeTypeConverter : ConverterSource
{
    public FixedSizeTypeConverter(Type type) : base(type)
    {
        // This runs after the base constructor, so it replaces any kind that the base constructor
        // set.
        ContractKind = ObjectKind.StartObject;
    }
}
