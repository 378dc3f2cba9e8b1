// Names the files use for types declared elsewhere.
// The files' own namespace and that of Selenium's emulation (stubs/SeleniumEmulation), used without a using line:
global using ExBrowser;
global using Selenium;

// Json.NET's public types (NuGet's Newtonsoft.Json), used without a using line:
global using JsonWriter = Newtonsoft.Json.JsonWriter;
global using JsonReader = Newtonsoft.Json.JsonReader;
global using JsonSerializationException = Newtonsoft.Json.JsonSerializationException;
global using JsonTextReader = Newtonsoft.Json.JsonTextReader;
global using JsonContainerAttribute = Newtonsoft.Json.JsonContainerAttribute;
global using ISerializationBinder = Newtonsoft.Json.Serialization.ISerializationBinder;
global using IValueProvider = Newtonsoft.Json.Serialization.IValueProvider;
global using DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling;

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
