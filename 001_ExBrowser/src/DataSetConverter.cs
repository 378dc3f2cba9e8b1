/*
 * Converts a DataSet to and from a JSON object. Each property name is a table name, and each table
 * value is handled by DataTableConverter, one table at a time.
 */
using System;
using System.Data;

internal sealed class DataSetConverter : JsonConverterBase {

    public override void WriteJson(JsonWriter writer, object value, SerializerOptions serializer) {
        if (value == null) {
            writer.WriteNull();
            return;
        }
        global::System.Data.DataSet dataSet = (global::System.Data.DataSet)value;
        // When the serializer's provider is a TableNameResolver, it can rename each table's
        // property. Otherwise the raw TableName is written.
        TableNameResolver resolver = serializer.Provider() as TableNameResolver;
        DataTableConverter tableConverter = new DataTableConverter();
        writer.WriteStartObject();
        foreach (global::System.Data.DataTable table in dataSet.Tables) {
            writer.WritePropertyName((resolver != null) ? resolver.GetResolvedPropertyName(table.TableName) : table.TableName);
            tableConverter.WriteJson(writer, table, serializer);
        }
        writer.WriteEndObject();
    }

    public override object ReadJson(JsonReader reader, global::System.Type objectType, object existingValue, SerializerOptions serializer) {
        if (reader.TokenType == global::Newtonsoft.Json.JsonToken.Null) {
            return null;
        }
        // A plain DataSet is created directly. Subclasses accepted by CanConvert are created
        // through their parameterless constructor.
        global::System.Data.DataSet dataSet = ((objectType == typeof(global::System.Data.DataSet)) ? new global::System.Data.DataSet() : ((global::System.Data.DataSet)global::System.Activator.CreateInstance(objectType)));
        DataTableConverter tableConverter = new DataTableConverter();
        // Moves past StartObject so the loop begins on the first property name. An empty object
        // goes straight to EndObject and returns an empty set.
        reader.ReadAndAssert();
        while (reader.TokenType == global::Newtonsoft.Json.JsonToken.PropertyName) {
            global::System.Data.DataTable table = dataSet.Tables[(string)reader.Value];
            bool exists = table != null;
            // A table already present under that name is passed in as the existing value. Only
            // tables not found are added afterwards.
            table = (global::System.Data.DataTable)tableConverter.ReadJson(reader, typeof(global::System.Data.DataTable), table, serializer);
            if (!exists) {
                dataSet.Tables.Add(table);
            }
            reader.ReadAndAssert();
        }
        return dataSet;
    }

    public override bool CanConvert(global::System.Type objectType) {
        return typeof(global::System.Data.DataSet).IsAssignableFrom(objectType);
    }
}
