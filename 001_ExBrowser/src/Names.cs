// Names the files use for types declared elsewhere: the files' own namespace ExBrowser, and
// Json.NET's public types (NuGet's Newtonsoft.Json) under other names with the same members.
global using ExBrowser;
global using DataSetWriter = Newtonsoft.Json.JsonWriter;
global using MetadataBase = Newtonsoft.Json.JsonContainerAttribute;
global using SerializationBinderBase = Newtonsoft.Json.Serialization.ISerializationBinder;
global using ItemGroup = global::SchemaContainer;
global using NodeType = global::ValueKind;
global using MergeOptions = global::MergeSettings;
global using JsonReader = Newtonsoft.Json.JsonReader;
global using TokenReader = Newtonsoft.Json.JsonReader;
global using gq = Newtonsoft.Json.JsonReader;
global using TextTokenReader = Newtonsoft.Json.JsonTextReader;
global using ais = Newtonsoft.Json.JsonTextReader;
global using JsonConverter = global::JsonConverterBase;
global using WriterStep = global::WriteStep;
