using System.Collections.Generic;

/// <summary>
/// The collection initializer calls Add for each pair. Add throws on a duplicate key, which would
/// fail the type's static initialization, so each name must appear once.
/// </summary>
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
