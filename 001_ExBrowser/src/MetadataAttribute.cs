/*
 * Usable once per class or interface; both constructors pass straight through to
 * JsonContainerAttribute.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
internal sealed class MetadataAttribute : JsonContainerAttribute
{
	public MetadataAttribute()
	{
	}

	public MetadataAttribute(string alias) : base(alias)
	{

	}
}
