using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

using OpenQA.Selenium;

/// <summary>
/// Growable char buffer backed by arrays rented from a pool. Because it is a struct, copies share
/// the array but each has its own length, so pass it by ref when appending.
/// </summary>
internal struct CharBuffer {
	private char[] buffer;
	private int length;
	public CharBuffer(IArrayPool<char> a, int e) : this(CharBufferHelper.RentBuffer(a, e)) {
	}
	private CharBuffer(char[] a) {
		buffer = a;
		length = 0;
	}
	public int GetLength() {
		return length;
	}
	public void SetLength(int a) {
		length = a;
	}
	public bool IsReleased() {
		return buffer == null;
	}
	public void Append(IArrayPool<char> a, char e) {
		// Grows only when full. For example, with length 16 in a 16-char array, Grow asks the pool
		// for (16 + 1) * 2 = 34 chars.
		if (length == buffer.Length) {
			Grow(a, 1);
		}
		buffer[length++] = e;
	}
	public void Append(IArrayPool<char> a, char[] e, int start, int count) {
		// Grows when length + count reaches capacity. For example, length 10 and count 6 in a
		// 16-char array requests (10 + 6) * 2 = 32 chars before copying.
		if (length + count >= buffer.Length) {
			Grow(a, count);
		}
		Array.Copy(e, start, buffer, length, count);
		length += count;
	}
	/// <summary>
	/// The array goes back to the pool at most once, because buffer is nulled afterwards. A second
	/// call only resets length.
	/// </summary>
	public void Release(IArrayPool<char> a) {
		if (buffer != null) {
			CharBufferHelper.ReturnBuffer(a, buffer);
			buffer = null;
		}
		length = 0;
	}
	private void Grow(IArrayPool<char> a, int e) {
		// Only the first length chars are copied and the old array is returned to the pool. An
		// array obtained from GetChars before a grow no longer belongs to this buffer.
		char[] newBuffer = CharBufferHelper.RentBuffer(a, (length + e) * 2);
		if (buffer != null) {
			Array.Copy(buffer, newBuffer, length);
			CharBufferHelper.ReturnBuffer(a, buffer);
		}
		buffer = newBuffer;
	}
	public override String ToString() {
		return ToStringRange(0, length);
	}



	/// <summary>
	/// The second argument is a count, not an end index, as with new string(char[], int, int).
	/// </summary>
	public String ToStringRange(int a, int e) {
		return new string(buffer, a, e);
	}

	/// <summary>
	/// Returns the live array, which is usually longer than the content. Only the first GetLength()
	/// chars are meaningful.
	/// </summary>
	public char[] GetChars() {
		return buffer;
	}
}
internal static class SchemaTypeMaps {

	/// <summary>
	/// Keys use the dictionary's default comparer, so lookups are case-sensitive.
	/// </summary>
	public static readonly IDictionary<string, Newtonsoft.Json.Schema.JsonSchemaType> SchemaTypes = new Dictionary<string, Newtonsoft.Json.Schema.JsonSchemaType>() {
		{ ResourceStringLoader.ResolveString(2017533616), Newtonsoft.Json.Schema.JsonSchemaType.String },
		{ ResourceStringLoader.ResolveString(2017533629), Newtonsoft.Json.Schema.JsonSchemaType.Object },
		{ ResourceStringLoader.ResolveString(2017533610), Newtonsoft.Json.Schema.JsonSchemaType.Integer },
		{ ResourceStringLoader.ResolveString(2017533592), Newtonsoft.Json.Schema.JsonSchemaType.Float },
		{ ResourceStringLoader.ResolveString(2017505129), Newtonsoft.Json.Schema.JsonSchemaType.Null },
		{ ResourceStringLoader.ResolveString(2017533573), Newtonsoft.Json.Schema.JsonSchemaType.Boolean },
		{ ResourceStringLoader.ResolveString(2017533683), Newtonsoft.Json.Schema.JsonSchemaType.Array },
		{ ResourceStringLoader.ResolveString(2017533695), Newtonsoft.Json.Schema.JsonSchemaType.Any }
	};
}
internal static class PortFinder {
	/// <summary>
	/// Binding to port 0 lets the operating system pick an unused port, which is read back before
	/// the socket closes. The port is released before returning, so it is only known to have been
	/// free at the moment of binding. If Bind throws, the exception propagates after the socket is
	/// closed.
	/// </summary>
	public static int FindFreePort() {
		Int32 port = 0;
		System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
		try {
			System.Net.IPEndPoint endPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
			socket.Bind(endPoint);
			endPoint = (System.Net.IPEndPoint)(socket.LocalEndPoint);
			port = endPoint.Port;
		} finally {
			socket.Close();
		}
		return port;
	}
}
/// <summary>
/// Reads and writes a field or property through delegates. Each delegate is built on first use and
/// then reused; concurrent first calls may each build one, and the last assignment is kept.
/// </summary>
internal sealed class MemberAccessor2 : IMemberValueProvider {
	private readonly MemberInfo member;
	private Func<object, object> getter;
	private Action<object, object> setter;

	public MemberAccessor2(MemberInfo a) {
		ArgumentGuard.ThrowIfNull(a, ResourceStringLoader.ResolveString(2017535259));
		member = a;
	}
	public void SetValue(object a, object e) {
		// Failures while building or calling the setter are wrapped together with the member name
		// and the target type.
		try {
			if (setter == null) {
				setter = DelegateFactoryProvider.GetFactory().CreateSetter<object>(member);
			}
			setter(a, e);
		} catch (Exception ex) {
			throw new JsonSerializationException(
				TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017535244), CultureInfo.InvariantCulture, (object) member.Name,
				        (object) a.GetType()), ex);
		}
	}
	public object GetValue(object a) {
		try {
			if (getter == null) {
				getter = DelegateFactoryProvider.GetFactory().CreateGetter<object>(member);
			}
			return getter(a);
		} catch (Exception ex) {
			throw new JsonSerializationException(
				TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017535321), CultureInfo.InvariantCulture, (object) member.Name, (object) a.GetType()), ex);
		}
	}
}
/// <summary>
/// Combines child conditions as And or Or, stopping at the first deciding result. With no children,
/// And matches and Or does not. Any other mode throws.
/// </summary>
internal sealed class CompositeCondition : FilterRule {

	private List<FilterRule> conditions;

	public CompositeCondition() {
		SetConditions(new List<FilterRule>());
	}

	public List<FilterRule> GetConditions() {
		return conditions;
	}

	public void SetConditions(List<FilterRule> a) {
		conditions = a;
	}

	public override bool Matches(SchemaValue a, SchemaValue e) {
		ExecutionScope mode = GetScope();
		switch (mode) {
		case ExecutionScope.And:
			foreach (FilterRule condition in GetConditions()) {
				if (!condition.Matches(a, e)) {
					return false;
				}
			}
			return true;
		case ExecutionScope.Or:
			foreach (FilterRule condition in GetConditions()) {
				if (condition.Matches(a, e)) {
					return true;
				}
			}
			return false;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}
}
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
	private IList<JsonSchema> items;
	private bool positionalItemsValidation;
	private JsonSchema additionalItemsSchema;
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
	private readonly string internalId = Guid.NewGuid().ToString(ResourceStringLoader.ResolveString(2017515000));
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
		return Load(a, new NamedItemCollection());
	}

	public static JsonSchema Load(JsonReader a, NamedItemCollection e) {
		ArgumentGuard.ThrowIfNull(a, ResourceStringLoader.ResolveString(2017548566));
		ArgumentGuard.ThrowIfNull(e, ResourceStringLoader.ResolveString(2017532669));
		hi builder = new hi(e);
		return builder.dds(a);
	}
	public static JsonSchema Parse(string a) {
		return Parse(a, new NamedItemCollection());
	}
	/// <summary>
	/// The reader is disposed even when loading throws.
	/// </summary>
	public static JsonSchema Parse(string a, NamedItemCollection e) {
		ArgumentGuard.ThrowIfNull(a, ResourceStringLoader.ResolveString(2017552581));
		JsonReader reader = new JsonTextReader(new StringReader(a));
		try {
			return Load(reader, e);
		} finally {
			((IDisposable) reader).Dispose();
		}
	}
	public void WriteTo(DataSetWriter a) {
		WriteTo(a, new NamedItemCollection());
	}
	public void WriteTo(DataSetWriter a, NamedItemCollection e) {
		ArgumentGuard.ThrowIfNull(a, ResourceStringLoader.ResolveString(2017548383));
		ArgumentGuard.ThrowIfNull(e, ResourceStringLoader.ResolveString(2017532669));
		SchemaWriter schemaWriter = new SchemaWriter(a, e);
		schemaWriter.WriteSchema(this);
	}
	/// <summary>
	/// Writes indented output with invariant culture, so number formatting does not depend on the
	/// current thread's culture.
	/// </summary>
	public override string ToString() {
		StringWriter e = new StringWriter(CultureInfo.InvariantCulture);
		sy a = new sy(e);
		a.cnv(Formatting.Indented);
		WriteTo(a);
		return e.ToString();
	}
}
internal abstract class MemberAccessFactory {
	public abstract FastInvoker<T, object> CreateMethodCaller<T>(MethodBase p0);
	public abstract CompiledInvoker<object> CreateInvoker(MethodBase p0);
	public abstract Func<T> CreateInstanceFactory<T>(Type p0);
	public abstract Func<T, object> CreateGetter<T>(PropertyInfo p0);
	public abstract Func<T, object> CreateGetter<T>(FieldInfo p0);
	public abstract Action<T, object> CreateSetter<T>(FieldInfo p0);
	public abstract Action<T, object> CreateSetter<T>(PropertyInfo p0);
	protected MemberAccessFactory() {
	}
	/// <summary>
	/// Accepts only properties and fields; any other member kind throws. Properties with a by-ref
	/// type are rejected for getters, and the setter overload performs no such check.
	/// </summary>
	public Func<T, object> CreateGetter<T>(MemberInfo a) {
		PropertyInfo property = a as PropertyInfo;
		if (property != null) {
			if (property.PropertyType.IsByRef) {
				throw new InvalidOperationException(
					TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017576867), CultureInfo.InvariantCulture, (object) property));
			}
			return CreateGetter<T>(property);
		}
		FieldInfo field = a as FieldInfo;
		if (field != null) {
			return CreateGetter<T>(field);
		}
		throw new Exception(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017580700), CultureInfo.InvariantCulture, (object) a));
	}
	public Action<T, object> CreateSetter<T>(MemberInfo a) {
		PropertyInfo property = a as PropertyInfo;
		if (property != null) {
			return CreateSetter<T>(property);
		}
		FieldInfo field = a as FieldInfo;
		if (field != null) {
			return CreateSetter<T>(field);
		}
		throw new Exception(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017580771), CultureInfo.InvariantCulture, (object) a));
	}
}
internal sealed class ConditionFilter : ParentNavigator {
	private FilterRule condition;
	public ConditionFilter() {
	}

	public FilterRule GetCondition() {
		return condition;
	}

	public void SetCondition(FilterRule a) {
		condition = a;
	}

	/// <summary>
	/// Each item in e is treated as a sequence, and its children are tested against a. Evaluation
	/// is deferred until the result is enumerated, and the current condition is read for every
	/// candidate.
	/// </summary>
	public override IEnumerable<SchemaValue> Evaluate(SchemaValue a, IEnumerable<SchemaValue> e, bool option) {
		foreach (SchemaValue container in e) {
			foreach (SchemaValue candidate in (IEnumerable<SchemaValue>) container) {
				if (GetCondition().Matches(a, candidate)) {
					yield return candidate;
				}
			}
		}
	}
}
/// <summary>
/// Parses "key=value;key=value" text. Keys are trimmed and lowercased with the invariant culture,
/// values are kept as written, and repeated keys keep every occurrence in order. For example, "A =
/// 1; b=x=y;a=2" gives ("a"," 1"), ("b","x=y"), ("a","2"), and GetValue("a") returns "1".
/// </summary>
internal sealed class KeyValueParser {

	internal readonly string Source;
	private List<KeyValuePair<string, string>> pairs;
	private Dictionary<string, List<KeyValuePair<string, string>>> pairsByKey;
	internal KeyValueParser() : this(null) {
	}
	internal KeyValueParser(string a) {
		Source = a;
		pairs = new List<KeyValuePair<string, string>>();
		pairsByKey = new Dictionary<string, List<KeyValuePair<string, string>>>();
		Parse(a);
	}
	internal static string GetValueFrom(string a, string e) {
		KeyValueParser parser = new KeyValueParser(a);
		return parser.GetValue(e);
	}
	/// <summary>
	/// null returns the live list of all pairs. An unknown key returns a new empty list. Keys are
	/// stored lowercase but lookups are not lowered, so "A" finds nothing.
	/// </summary>
	internal List<KeyValuePair<string, string>> GetPairs(string a) {
		if (a == null) {
			return pairs;
		}
		if (!pairsByKey.ContainsKey(a)) {
			return new List<KeyValuePair<string, string>>();
		}
		return pairsByKey[a];
	}
	internal string GetValue(string a) {
		if (a == null) {
			throw new ArgumentNullException();
		}
		List<KeyValuePair<string, string>> e = GetPairs(a);
		if (e.Count == 0) {
			return string.Empty;
		}
		// Only the first occurrence counts, and only the value returned here is trimmed.
		return e[0].Value.Trim();
	}
	private void Parse(string a) {
		pairs.Clear();
		pairsByKey.Clear();
		if (a == null) {
			return;
		}
		foreach (string segment in a.Split(new[] { ';' })) {
			// A segment without '=' becomes a key with an empty value. A whitespace-only segment
			// becomes the empty key.
			if (segment.Length != 0) {
				string[] parts = segment.Split(new[] { '=' }, 2);
				if (parts.Length != 0) {
					KeyValuePair<string, string> pair = new KeyValuePair<string, string>(
						parts[0].Trim().ToLowerInvariant(), parts.Length < 2 ? string.Empty : parts[1]);
					pairs.Add(pair);
					List<KeyValuePair<string,string>> keyPairs;
					if (!pairsByKey.TryGetValue(pair.Key, out keyPairs)) {
						keyPairs = new List<KeyValuePair<string, string>>();
						pairsByKey.Add(pair.Key, keyPairs);
					}
					keyPairs.Add(pair);
				}
			}
		}
	}
}
internal sealed class FormFieldValueReader : ScriptActionBase {
	private ElementFinder finder;
	public FormFieldValueReader(ElementFinder a) {
		finder = a;
	}
	/// <summary>
	/// For one tag and type combination, the result is one of two fixed strings depending on
	/// whether a further attribute is present. For every other element, a single attribute value is
	/// returned as is.
	/// </summary>
	protected override object ExecuteSeleniumCommand(IWebDriver a, string e, string @as) {
		IWebElement element = finder.FindElement(a, e);
		if (element.TagName == ResourceStringLoader.ResolveString(2017502758) && element.GetAttribute(ResourceStringLoader.ResolveString(2017512665)) == ResourceStringLoader.ResolveString(2017502738)) {
			if (element.GetAttribute(ResourceStringLoader.ResolveString(2017502721)) == null) {
				return ResourceStringLoader.ResolveString(2017502735);
			}
			return ResourceStringLoader.ResolveString(2017502841);
		}
		return element.GetAttribute(ResourceStringLoader.ResolveString(2017484220));
	}
}
