/*
 * Holds per-type serialization options: a converter contract with a derived collection converter,
 * a converter instance, ordering, null handling and member serialization mode. The constructor
 * seeds them from a ContainerOptionsAttribute on the type, and the setters can overwrite them
 * later.
 */
using System;

internal class JsonPropertyOptions : ContractBase
{
	private ContractBase converter;
	private ContractBase collectionConverter;
	private JsonConverterBase converterAttribute;
	private bool? ordered;
	private NullHandling? nullValueHandling;
	private MemberSerializationMode? memberSerialization;

	/// <summary>
	/// Without the attribute every option stays null, meaning unset. With it, a converter instance
	/// is created only when ConverterType is given, and the three nullable settings are copied as
	/// they are, nulls included.
	/// </summary>
	internal JsonPropertyOptions(Type type) : base(type)
	{
		ContainerOptionsAttribute attribute = TypeReflector.GetAttribute<ContainerOptionsAttribute>(type);
		if (attribute != null)
		{
			if (attribute.ConverterType != null)
			{
				this.SetConverterAttribute(TypeReflector.CreateConverterInstance(attribute.ConverterType, attribute.ConverterParameters));
			}
			this.SetOrdered(attribute.Ordered);
			this.SetNullValueHandling(attribute.NullValueHandling);
			this.SetMemberSerialization(attribute.MemberSerialization);
		}
	}

	internal ContractBase GetConverter()
	{
		return this.converter;
	}

	/// <summary>
	/// Keeps collectionConverter in step with converter. It is the same contract when IsSealedType
	/// reports the underlying type as sealed, and null otherwise or when value is null, so assign
	/// the converter only through this method.
	/// </summary>
	internal void SetConverter(ContractBase value)
	{
		this.converter = value;
		if (this.converter != null)
		{
			this.collectionConverter = ReflectionHelpers.IsSealedType(this.converter.GetUnderlyingType()) ? this.converter : null;
			return;
		}
		this.collectionConverter = null;
	}

	internal ContractBase GetCollectionConverter()
	{
		return this.collectionConverter;
	}

	public JsonConverterBase GetConverterAttribute()
	{
		return this.converterAttribute;
	}

	public void SetConverterAttribute(JsonConverterBase value)
	{
		this.converterAttribute = value;
	}

	public bool? GetOrdered()
	{
		return this.ordered;
	}

	public void SetOrdered(bool? value)
	{
		this.ordered = value;
	}

	public NullHandling? GetNullValueHandling()
	{
		return this.nullValueHandling;
	}

	public void SetNullValueHandling(NullHandling? value)
	{
		this.nullValueHandling = value;
	}

	public MemberSerializationMode? GetMemberSerialization()
	{
		return this.memberSerialization;
	}

	public void SetMemberSerialization(MemberSerializationMode? value)
	{
		this.memberSerialization = value;
	}
}
