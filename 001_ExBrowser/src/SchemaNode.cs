/*
 * Folds a list of JSON schemas into one SchemaNode: Combine starts from a node with default values
 * and passes each schema through Merge, which updates that same node in place. Minimum-style
 * fields and DivisibleBy go through NullableHelper.Max and maximum-style fields through
 * NullableHelper.Min. Flag fields are ORed or ANDed, the type is narrowed with bitwise AND while
 * disallowed types are gathered with OR, and enum values and pattern strings are collected into
 * lists. The getters and setters only expose the fields that Merge fills in.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Schema;

internal sealed class SchemaNode
{
  private bool _isRequired;
  private JsonSchemaType _schemaType;
  private int? _minLength;
  private int? _maxLength;
  private double? _minimum;
  private double? _maximum;
  private double? _divisibleBy;
  private bool _exclusiveMinimum;
  private bool _exclusiveMaximum;
  private int? _minItems;
  private int? _maxItems;
  private IList<string> _required;
  private IList<SchemaNode> _items;
  private IDictionary<string, SchemaNode> _properties;
  private IDictionary<string, SchemaNode> _patternProperties;
  private SchemaNode _additionalProperties;
  private SchemaNode _additionalItems;
  private bool _isNullable;
  private bool _isUnique;
  private bool _allowsAdditional;
  private bool _isDeprecated;
  private IList<SchemaValue> _enumValues;
  private JsonSchemaType _disallowedType;

  /// <summary>
  /// IsUnique and AllowsAdditional start true because Merge only ANDs into them; starting false
  /// would leave them false whatever the schemas say. The ORed flags need false for the same
  /// reason, and the type starts at Any so that each schema can narrow it.
  /// </summary>
  public SchemaNode()
  {
    SetSchemaType(JsonSchemaType.Any);

    SetIsUnique(true);
    SetAllowsAdditional(true);

    SetIsRequired(false);
  }

  public bool GetIsRequired()
  {
    return _isRequired;
  }

  public void SetIsRequired(bool value)
  {
    _isRequired = value;
  }

  public JsonSchemaType GetSchemaType()
  {
    return _schemaType;
  }

  public void SetSchemaType(JsonSchemaType value)
  {
    _schemaType = value;
  }

  public int? GetMinLength()
  {
    return _minLength;
  }

  public void SetMinLength(int? value)
  {
    _minLength = value;
  }

  public int? GetMaxLength()
  {
    return _maxLength;
  }

  public void SetMaxLength(int? value)
  {
    _maxLength = value;
  }

  public double? GetMinimum()
  {
    return _minimum;
  }

  public void SetMinimum(double? value)
  {
    _minimum = value;
  }

  public double? GetMaximum()
  {
    return _maximum;
  }

  public void SetMaximum(double? value)
  {
    _maximum = value;
  }

  public double? GetDivisibleBy()
  {
    return _divisibleBy;
  }

  public void SetDivisibleBy(double? value)
  {
    _divisibleBy = value;
  }

  public bool GetExclusiveMinimum()
  {
    return _exclusiveMinimum;
  }

  public void SetExclusiveMinimum(bool value)
  {
    _exclusiveMinimum = value;
  }

  public bool GetExclusiveMaximum()
  {
    return _exclusiveMaximum;
  }

  public void SetExclusiveMaximum(bool value)
  {
    _exclusiveMaximum = value;
  }

  public int? GetMinItems()
  {
    return _minItems;
  }

  public void SetMinItems(int? value)
  {
    _minItems = value;
  }

  public int? GetMaxItems()
  {
    return _maxItems;
  }

  public void SetMaxItems(int? value)
  {
    _maxItems = value;
  }

  public IList<string> GetRequired()
  {
    return _required;
  }

  public void SetRequired(IList<string> value)
  {
    _required = value;
  }

  public IList<SchemaNode> GetItems()
  {
    return _items;
  }

  public void SetItems(IList<SchemaNode> value)
  {
    _items = value;
  }

  public IDictionary<string, SchemaNode> GetProperties()
  {
    return _properties;
  }

  public void SetProperties(IDictionary<string, SchemaNode> value)
  {
    _properties = value;
  }

  public IDictionary<string, SchemaNode> GetPatternProperties()
  {
    return _patternProperties;
  }

  public void SetPatternProperties(IDictionary<string, SchemaNode> value)
  {
    _patternProperties = value;
  }

  public SchemaNode GetAdditionalProperties()
  {
    return _additionalProperties;
  }

  public void SetAdditionalProperties(SchemaNode value)
  {
    _additionalProperties = value;
  }

  public SchemaNode GetAdditionalItems()
  {
    return _additionalItems;
  }

  public void SetAdditionalItems(SchemaNode value)
  {
    _additionalItems = value;
  }

  public bool GetIsNullable()
  {
    return _isNullable;
  }

  public void SetIsNullable(bool value)
  {
    _isNullable = value;
  }

  public bool GetIsUnique()
  {
    return _isUnique;
  }

  public void SetIsUnique(bool value)
  {
    _isUnique = value;
  }

  public bool GetAllowsAdditional()
  {
    return _allowsAdditional;
  }

  public void SetAllowsAdditional(bool value)
  {
    _allowsAdditional = value;
  }

  public bool GetIsDeprecated()
  {
    return _isDeprecated;
  }

  public void SetIsDeprecated(bool value)
  {
    _isDeprecated = value;
  }

  public IList<SchemaValue> GetEnumValues()
  {
    return _enumValues;
  }

  public void SetEnumValues(IList<SchemaValue> value)
  {
    _enumValues = value;
  }

  public JsonSchemaType GetDisallowedType()
  {
    return _disallowedType;
  }

  public void SetDisallowedType(JsonSchemaType value)
  {
    _disallowedType = value;
  }

  /// <summary>
  /// An empty list returns the constructor defaults unchanged. With schemas A and B, the model ends
  /// as the defaults merged with A, then merged with B.
  /// </summary>
  public static SchemaNode Combine(IList<JsonSchema> schemata)
  {
    SchemaNode model = new SchemaNode();

    foreach (JsonSchema schema in schemata)
    {
      Merge(model, schema);
    }

    return model;
  }

  private static void Merge(SchemaNode model, JsonSchema schema)
  {
    // A null on the schema counts as false here, so it can neither set nor clear the flag; once
    // any schema sets IsRequired, it stays true.
    model.SetIsRequired(model.GetIsRequired() || (schema.GetRequired() ?? false));
    // Bitwise AND keeps only the type bits allowed by every schema merged so far, and a schema
    // with no type contributes Any.
    model.SetSchemaType(model.GetSchemaType() & (schema.GetSchemaType() ?? JsonSchemaType.Any));
    // Each bound is combined with the value gathered from earlier schemas, using
    // NullableHelper.Max for lower-style bounds and NullableHelper.Min for upper-style bounds.
    model.SetMinLength(NullableHelper.Max(model.GetMinLength(), schema.GetMinimumLength()));
    model.SetMaxLength(NullableHelper.Min(model.GetMaxLength(), schema.GetMaximumLength()));
    model.SetMinimum(NullableHelper.Max(model.GetMinimum(), schema.GetMinimum()));
    model.SetMaximum(NullableHelper.Min(model.GetMaximum(), schema.GetMaximum()));
    model.SetDivisibleBy(NullableHelper.Max(model.GetDivisibleBy(), schema.GetDivisibleBy()));
    model.SetExclusiveMinimum(model.GetExclusiveMinimum() || (schema.GetExclusiveMinimum() ?? false));
    model.SetExclusiveMaximum(model.GetExclusiveMaximum() || (schema.GetExclusiveMaximum() ?? false));
    model.SetMinItems(NullableHelper.Max(model.GetMinItems(), schema.GetMinimumItems()));
    model.SetMaxItems(NullableHelper.Min(model.GetMaxItems(), schema.GetMaximumItems()));
    // These four mix OR and AND: IsNullable and IsDeprecated become true once any schema's getter
    // returns true, while IsUnique and AllowsAdditional stay true only while every schema returns
    // true.
    model.SetIsNullable(model.GetIsNullable() || schema.GetPositionalItemsValidation());
    model.SetIsUnique(model.GetIsUnique() && schema.GetAllowAdditionalProperties());
    model.SetAllowsAdditional(model.GetAllowsAdditional() && schema.GetAllowAdditionalItems());
    model.SetIsDeprecated(model.GetIsDeprecated() || schema.GetUniqueItems());

    // The enum list is created only when a schema brings values, so it stays null if no schema
    // does; AddAllUnique is given SchemaValue.EqualityComparer to compare each incoming value
    // against the growing list.
    if (schema.GetEnumValues() != null)
    {
      if (model.GetEnumValues() == null)
        model.SetEnumValues(new List<SchemaValue>());

      ListHelper.AddAllUnique<SchemaValue>(model.GetEnumValues(), schema.GetEnumValues(), SchemaValue.EqualityComparer);
    }

    // Disallowed types accumulate: OR adds each schema's bits, and a missing value contributes
    // None.
    model.SetDisallowedType(model.GetDisallowedType() | (schema.GetDisallow() ?? JsonSchemaType.None));

    // As with enum values, the Required list is created lazily on the first pattern, and
    // TryAddUnique is handed one string per schema.
    if (schema.GetPattern() != null)
    {
      if (model.GetRequired() == null)
        model.SetRequired(new List<string>());

      ListHelper.TryAddUnique<string>(model.GetRequired(), schema.GetPattern());
    }
  }
}
