using System;
using System.Data;

internal sealed class DataSetConverter : JsonConverterBase {

    public override void WriteJson(DataSetWriter writer, object value, SerializerOptions serializer) {
        // A null data set is written as a JSON null rather than an empty object.
        if (value == null) {
            writer.__n9cf97fffc6d251bb90f630a8();
            return;
        }
        global::System.Data.DataSet dataSet = (global::System.Data.DataSet)value;
        TableNameResolver resolver = serializer.__na63c433e717d2a89614f4bbf() as TableNameResolver;
        DataTableConverter tableConverter = new DataTableConverter();
        writer.__nd898af1e2ec662a8b006dc8c();
        foreach (global::System.Data.DataTable table in dataSet.Tables) {
            // Each table becomes one property keyed by its name, passed through the resolver when
            // the serializer supplies one, so names may differ from TableName.
            writer.__nf4a7c27ca5184d04547c77d3((resolver != null) ? resolver.igr(table.TableName) : table.TableName);
            tableConverter.WriteJson(writer, table, serializer);
        }
        writer.__n68fcc06607235d09b18a7fd6();
    }

    public override object ReadJson(gq reader, global::System.Type objectType, object existingValue, SerializerOptions serializer) {
        if (reader.__na3815b4179e04d2ec6584233() == global::Newtonsoft.Json.JsonToken.Null) {
            return null;
        }
        // Subclasses of DataSet are created through Activator, which needs a public parameterless
        // constructor on objectType.
        global::System.Data.DataSet dataSet = ((objectType == typeof(global::System.Data.DataSet)) ? new global::System.Data.DataSet() : ((global::System.Data.DataSet)global::System.Activator.CreateInstance(objectType)));
        DataTableConverter tableConverter = new DataTableConverter();
        reader.cwf();
        while (reader.__na3815b4179e04d2ec6584233() == global::Newtonsoft.Json.JsonToken.PropertyName) {
            // A table already present under that name is filled in place; only new tables are
            // added, so a name repeated in the JSON merges into one table instead of failing on a
            // duplicate add.
            global::System.Data.DataTable table = dataSet.Tables[(string)reader.__nfb45e14f42e7cdae84766d70()];
            bool exists = table != null;
            table = (global::System.Data.DataTable)tableConverter.ReadJson(reader, typeof(global::System.Data.DataTable), table, serializer);
            if (!exists) {
                dataSet.Tables.Add(table);
            }
            // Advances past the table's end token to the next property or the closing brace that
            // ends the loop.
            reader.cwf();
        }
        return dataSet;
    }

    public override bool CanConvert(global::System.Type objectType) {
        return typeof(global::System.Data.DataSet).IsAssignableFrom(objectType);
    }
}
