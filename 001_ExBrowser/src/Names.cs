// Names the files use for types declared elsewhere.
// The files' own namespace and that of Selenium's emulation (stubs/SeleniumEmulation), used without a using line:
global using ExBrowser;
global using Selenium;

// Json.NET's public types (NuGet's Newtonsoft.Json), some under other names, with the same members:
global using DataSetWriter = Newtonsoft.Json.JsonWriter;
global using JsonReader = Newtonsoft.Json.JsonReader;
global using JsonSerializationException = Newtonsoft.Json.JsonSerializationException;
global using TokenReader = Newtonsoft.Json.JsonReader;
global using TextTokenReader = Newtonsoft.Json.JsonTextReader;
global using MetadataBase = Newtonsoft.Json.JsonContainerAttribute;
global using SerializationBinderBase = Newtonsoft.Json.Serialization.ISerializationBinder;
global using IMemberValueProvider = Newtonsoft.Json.Serialization.IValueProvider;
global using DateKindMode = Newtonsoft.Json.DateTimeZoneHandling;

// One type of the files (or of their stand-ins in stubs/) under several names:
global using ItemGroup = global::SchemaContainer;
global using JsonContainerNode = global::SchemaContainer;
global using NodeType = global::ValueKind;
global using PrimitiveValue = global::JsonValueNode;
global using MergeOptions = global::MergeSettings;
global using LoadSettings = global::ModeOptions;
global using ILineInfo = global::SourceContext;
global using ContractBase = global::ConverterSource;
global using WriterStep = global::WriteStep;
