using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

/// <summary>
/// Schema model with plain accessors. Nullable members stay null until set, meaning the keyword is
/// absent. The constructor allows additional properties and items by default, and internalId is
/// fresh for every instance.
/// </summary>
internal sealed class JsonSchema {

	private string id;
	private string title;
	private bool? required;
	private bool? readOnly;
	private bool? hidden;
	private bool? transient;
	private string description;
	private Newtonsoft.Json.Schema.JsonSchemaType? schemaType;
	private string pattern;
	private int? minimumLength;
	private int? maximumLength;
	private double? divisibleBy;
	private double? minimum;
	private double? maximum;
	private bool? exclusiveMinimum;
	private bool? exclusiveMaximum;
	private int? minimumItems;
	private int? maximumItems;
	/// <summary>
	/// Collection setters store the caller's instance itself, so later changes by the caller show
	/// through here.
	/// </summary>
	private IList<JsonSchema> items;
	/// <summary>
	/// Plain bools cannot mark a keyword as absent. This one and uniqueItems start false.
	/// </summary>
	private bool positionalItemsValidation;
	private JsonSchema additionalItemsSchema;
	/// <summary>
	/// Set to true by the constructor. This flag is independent of additionalItemsSchema.
	/// </summary>
	private bool allowAdditionalItems;
	private bool uniqueItems;
	private IDictionary<string, JsonSchema> properties;
	private JsonSchema additionalPropertiesSchema;
	private IDictionary<string, JsonSchema> patternProperties;
	private bool allowAdditionalProperties;
	private string requires;
	private IList<SchemaValue> enumValues;
	private Newtonsoft.Json.Schema.JsonSchemaType? disallow;
	private SchemaValue defaultValue;
	private IList<JsonSchema> extends;
	private string format;
	private string not;
	/// <summary>
	/// Each instance gets its own value at construction, and there is no setter, so it never
	/// changes.
	/// </summary>
	private readonly string internalId = Guid.NewGuid().ToString(ResourceStringLoader.ResolveString(2017515000));
	/// <summary>
	/// Null until set. Resolved stays false until SetResolved runs.
	/// </summary>
	private string reference;
	private bool resolved;

	public JsonSchema() {
		SetAllowAdditionalProperties(true);
		SetAllowAdditionalItems(true);
	}

	public string GetId() {
		return id;
	}

	public void SetId(string a) {
		id = a;
	}

	public string GetTitle() {
		return title;
	}

	public void SetTitle(string a) {
		title = a;
	}

	public bool? GetRequired() {
		return required;
	}

	public void SetRequired(bool? a) {
		required = a;
	}

	public bool? GetReadOnly() {
		return readOnly;
	}

	public void SetReadOnly(bool? a) {
		readOnly = a;
	}

	public bool? GetHidden() {
		return hidden;
	}

	public void SetHidden(bool? a) {
		hidden = a;
	}

	public bool? GetTransient() {
		return transient;
	}

	public void SetTransient(bool? a) {
		transient = a;
	}

	public string GetDescription() {
		return description;
	}

	public void SetDescription(string a) {
		description = a;
	}

	public Newtonsoft.Json.Schema.JsonSchemaType? GetSchemaType() {
		return schemaType;
	}

	public void SetSchemaType(Newtonsoft.Json.Schema.JsonSchemaType? a) {
		schemaType = a;
	}

	public string GetPattern() {
		return pattern;
	}

	public void SetPattern(string a) {
		pattern = a;
	}

	public int? GetMinimumLength() {
		return minimumLength;
	}

	public void SetMinimumLength(int? a) {
		minimumLength = a;
	}

	public int? GetMaximumLength() {
		return maximumLength;
	}

	public void SetMaximumLength(int? a) {
		maximumLength = a;
	}

	public double? GetDivisibleBy() {
		return divisibleBy;
	}

	public void SetDivisibleBy(double? a) {
		divisibleBy = a;
	}

	public double? GetMinimum() {
		return minimum;
	}

	public void SetMinimum(double? a) {
		minimum = a;
	}

	public double? GetMaximum() {
		return maximum;
	}

	public void SetMaximum(double? a) {
		maximum = a;
	}

	public bool? GetExclusiveMinimum() {
		return exclusiveMinimum;
	}

	public void SetExclusiveMinimum(bool? a) {
		exclusiveMinimum = a;
	}

	public bool? GetExclusiveMaximum() {
		return exclusiveMaximum;
	}

	public void SetExclusiveMaximum(bool? a) {
		exclusiveMaximum = a;
	}

	public int? GetMinimumItems() {
		return minimumItems;
	}

	public void SetMinimumItems(int? a) {
		minimumItems = a;
	}

	public int? GetMaximumItems() {
		return maximumItems;
	}

	public void SetMaximumItems(int? a) {
		maximumItems = a;
	}

	public IList<JsonSchema> GetItems() {
		return items;
	}

	public void SetItems(IList<JsonSchema> a) {
		items = a;
	}

	public bool GetPositionalItemsValidation() {
		return positionalItemsValidation;
	}

	public void SetPositionalItemsValidation(bool a) {
		positionalItemsValidation = a;
	}

	public JsonSchema GetAdditionalItemsSchema() {
		return additionalItemsSchema;
	}

	public void SetAdditionalItemsSchema(JsonSchema a) {
		additionalItemsSchema = a;
	}

	public bool GetAllowAdditionalItems() {
		return allowAdditionalItems;
	}

	public void SetAllowAdditionalItems(bool a) {
		allowAdditionalItems = a;
	}

	public bool GetUniqueItems() {
		return uniqueItems;
	}

	public void SetUniqueItems(bool a) {
		uniqueItems = a;
	}

	public IDictionary<string, JsonSchema> GetProperties() {
		return properties;
	}

	public void SetProperties(IDictionary<string, JsonSchema> a) {
		properties = a;
	}

	public JsonSchema GetAdditionalPropertiesSchema() {
		return additionalPropertiesSchema;
	}

	public void SetAdditionalPropertiesSchema(JsonSchema a) {
		additionalPropertiesSchema = a;
	}

	public IDictionary<string, JsonSchema> GetPatternProperties() {
		return patternProperties;
	}

	public void SetPatternProperties(IDictionary<string, JsonSchema> a) {
		patternProperties = a;
	}

	public bool GetAllowAdditionalProperties() {
		return allowAdditionalProperties;
	}

	public void SetAllowAdditionalProperties(bool a) {
		allowAdditionalProperties = a;
	}

	public string GetRequires() {
		return requires;
	}

	public void SetRequires(string a) {
		requires = a;
	}

	public IList<SchemaValue> GetEnumValues() {
		return enumValues;
	}

	public void SetEnumValues(IList<SchemaValue> a) {
		enumValues = a;
	}

	public Newtonsoft.Json.Schema.JsonSchemaType? GetDisallow() {
		return disallow;
	}

	public void SetDisallow(Newtonsoft.Json.Schema.JsonSchemaType? a) {
		disallow = a;
	}

	public SchemaValue GetDefaultValue() {
		return defaultValue;
	}

	public void SetDefaultValue(SchemaValue a) {
		defaultValue = a;
	}

	public IList<JsonSchema> GetExtends() {
		return extends;
	}

	public void SetExtends(IList<JsonSchema> a) {
		extends = a;
	}

	public string GetFormat() {
		return format;
	}

	public void SetFormat(string a) {
		format = a;
	}

	/// <summary>
	/// Not, the internal id, reference and resolved are internal members, not public.
	/// </summary>
	internal string GetNot() {
		return not;
	}

	internal void SetNot(string a) {
		not = a;
	}

	internal string GetInternalId() {
		return internalId;
	}

	internal string GetReference() {
		return reference;
	}

	internal void SetReference(string a) {
		reference = a;
	}

	internal bool IsResolved() {
		return resolved;
	}

	internal void SetResolved(bool a) {
		resolved = a;
	}

	public static JsonSchema Load(JsonReader a) {
		// Each call passes a new empty collection, so nothing carries over between loads.
		return Load(a, new NamedItemCollection());
	}

	public static JsonSchema Load(JsonReader a, NamedItemCollection e) {
		// Null arguments throw before any reading starts.
		ArgumentGuard.ThrowIfNull(a, ResourceStringLoader.ResolveString(2017548566));
		ArgumentGuard.ThrowIfNull(e, ResourceStringLoader.ResolveString(2017532669));
		// Each call uses a new builder.
		JsonSchemaBuilder builder = new JsonSchemaBuilder(e);
		return builder.Read(a);
	}
	public static JsonSchema Parse(string a) {
		return Parse(a, new NamedItemCollection());
	}
	/// <summary>
	/// The reader is disposed even when loading throws.
	/// </summary>
	public static JsonSchema Parse(string a, NamedItemCollection e) {
		// Only the text is checked here. Load checks the collection.
		ArgumentGuard.ThrowIfNull(a, ResourceStringLoader.ResolveString(2017552581));
		JsonReader reader = new JsonTextReader(new StringReader(a));
		try {
			return Load(reader, e);
		} finally {
			((IDisposable) reader).Dispose();
		}
	}
	public void WriteTo(JsonWriter a) {
		// Each call passes a new empty collection, as Load does.
		WriteTo(a, new NamedItemCollection());
	}
	public void WriteTo(JsonWriter a, NamedItemCollection e) {
		ArgumentGuard.ThrowIfNull(a, ResourceStringLoader.ResolveString(2017548383));
		ArgumentGuard.ThrowIfNull(e, ResourceStringLoader.ResolveString(2017532669));
		// Each call uses a new writer over the given JsonWriter.
		SchemaWriter schemaWriter = new SchemaWriter(a, e);
		schemaWriter.WriteSchema(this);
	}
	/// <summary>
	/// Writes indented output with invariant culture, so number formatting does not depend on the
	/// current thread's culture.
	/// </summary>
	public override string ToString() {
		StringWriter e = new StringWriter(CultureInfo.InvariantCulture);
		// The JSON writer writes into e, and the text is read back from e afterwards.
		BufferedJsonTextWriter a = new BufferedJsonTextWriter(e);
		a.SetFormatting(Formatting.Indented);
		WriteTo(a);
		return e.ToString();
	}
}
