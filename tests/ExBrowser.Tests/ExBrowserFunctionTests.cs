using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using PluginHost;
using Xunit;

/// <summary>
/// The jobs that need no browser. Hidden strings come back as their numbers, so the option
/// markers are numbers too.
/// </summary>
public sealed class ExBrowserFunctionTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a host of its own.
    /// </summary>
    private readonly Host host = ExBrowserTests.NewHost();

    [Fact]
    public void OptionFunctionsWrapTheirValueInTheOptionMarkers()
    {
        Assert.Equal("2017479079a2017479573b", host.Run("2017462252|2017462151=a|2017462267=b"));
        // A first value holding the marker is refused and the previous result stays.
        Assert.Equal("2017479079a2017479573b", host.Run("2017462252|2017462151=x2017462220|2017462267=b"));
        Assert.Equal("2017480265x2017479573", host.Run("2017460405|2017460314=x"));
        Assert.Equal("2017479048p2017479573", host.Run("2017461971|2017491167=p"));
        Assert.Equal("2017492552//a2017479573", host.Run("2017492586|2017492885=2017492983|2017485108=//a"));
        // With another first value, only the closing marker comes back, as it does for an empty
        // value.
        Assert.Equal("2017479573", host.Run("2017492586|2017492885=other|2017485108=//a"));
        Assert.Equal("2017478708n2017479573", host.Run("2017461887|2017461768=n"));
        Assert.Equal("2017479573", host.Run("2017461887|2017461768="));
    }

    [Fact]
    public void FileChecksGiveTheExistingPathAsAnOption()
    {
        string file = Path.GetTempFileName();
        Assert.Equal("2017479134" + file + "2017479573", host.Run("2017492115|2017492037=" + file));
        Assert.Equal("2017479149" + file + "2017479573", host.Run("2017460426|2017460437=" + file));
        File.Delete(file);
        // Once the file is gone, only the closing marker is returned.
        Assert.Equal("2017479573", host.Run("2017492115|2017492037=" + file));
        Assert.Equal("2017479573", host.Run("2017460426|2017460437=" + file));
    }

    [Fact]
    public void XPathValuesGiveTextMarkupOrAttributesAndMissingOnesByMode()
    {
        const string html = "2017491558=<ul><li class='x'>one</li><li><i>two</i></li></ul>|2017461698=//li";
        // The two marker modes give the element's text or its inner markup.
        Assert.Equal("[one, two]", host.Run("2017461355|" + html + "|2017461710=2017485647|2017461310="));
        Assert.Equal("[one, <i>two</i>]", host.Run("2017461355|" + html + "|2017461710=2017485663|2017461310="));
        // Elements without the attribute give an empty entry in the marker mode and are left out
        // with "drop". A path that matches nothing gives an empty list.
        Assert.Equal("[x, ]", host.Run("2017461355|" + html + "|2017461710=class|2017461310=2017461278"));
        Assert.Equal("[x]", host.Run("2017461355|" + html + "|2017461710=class|2017461310=drop"));
        Assert.Equal("[]", host.Run("2017461355|" + html.Replace("//li", "//p") + "|2017461710=class|2017461310="));
    }

    [Fact]
    public void TextFunctionsJoinMatchesSplitListsAndFillEmptyValues()
    {
        // All matches are joined with no separator.
        Assert.Equal("122333", host.Run("指定字符截取|Customstring=a1b22c333|Pattern=\\d+"));
        // Splits at commas and trims the spaces around each item.
        Assert.Equal("[a, b, c]", host.Run("SplitStringToList|delimitedString=a, b,c"));
        Assert.Equal("<String:是>", host.Run("是否为空白内容|Customstring="));
        Assert.Equal("<String:x>", host.Run("是否为空白内容|Customstring=x"));
        Assert.Equal("Hello abc from ExBrowser!", host.Run("Hello World|String=abc"));
    }

    [Fact]
    public void UpgradeWithoutALicenceOnlyAsksForOne()
    {
        Assert.Contains("proper license code", host.Run("UpgradeExBrowser"));
    }

    [Fact]
    public void LoggedMessagesAreTheThreadsOwnAndStampedWithTheTime()
    {
        Assert.Equal("[]", host.Run("2017490489"));
        host.Run("2017484679|2017484694=hello");
        // Each message is stamped with a time as hh:mm:ss.
        Assert.Matches(@"^\[2017484777\d\d:\d\d:\d\d hello\]$", host.Run("2017490489"));
        // A new host starts with an empty log, so messages do not pass between hosts.
        Assert.Equal("[]", ExBrowserTests.NewHost().Run("2017490489"));
    }
}

/// <summary>
/// The plug-in's internal libraries (template reader, JSON property and schema nodes, IL
/// interpreter), which no job reaches here, called through their own methods by reflection.
/// </summary>
public sealed class ExBrowserLibraryTests
{
    /// <summary>
    /// NonPublic is needed because the library types are internal.
    /// </summary>
    private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    private static Type Of(string type) => ExBrowserTests.Plugin.GetType(type, true);

    private static object New(string type, params object[] args) => Activator.CreateInstance(Of(type), All, null, args, null);

    private static object Call(object target, string method, params object[] args)
    {
        // A Type target means a static call with a null instance.
        Type type = target as Type ?? target.GetType();
        try
        {
            // Takes the first overload whose arity and argument types fit. A boxed double matches
            // a double? parameter because boxing a nullable boxes its value. A null argument fits
            // no parameter.
            return type.GetMethods(All).First(m => m.Name == method && m.GetParameters().Length == args.Length
                    && m.GetParameters().Zip(args, (p, a) => (Nullable.GetUnderlyingType(p.ParameterType) ?? p.ParameterType)
                        .IsInstanceOfType(a)).All(b => b))
                .Invoke(target is Type ? null : target, args);
        }
        catch (TargetInvocationException e)
        {
            // Rethrown unwrapped, so callers see the plug-in's own exception type.
            throw e.InnerException;
        }
    }

    private static object TemplateReader(string text)
    {
        object reader = New("TemplateReader");
        // The delimiters are set before LoadString, which splits at them.
        reader.GetType().GetField("StartDelimiter").SetValue(reader, "{{");
        reader.GetType().GetField("EndDelimiter").SetValue(reader, "}}");
        Call(reader, "LoadString", text);
        return reader;
    }

    private static string Segments(object reader) =>
        string.Join("|", ((IEnumerable)Call(reader, "GetNodes")).Cast<object>().Select(n => Call(n, "GetValue")));

    [Fact]
    public void TemplatesSplitAtDelimitersUpToTheEndAndLoadAfresh()
    {
        Assert.Equal("a|{{b}}|c", Segments(TemplateReader("a{{b}}c")));
        // Text that ends at a delimiter still gives an empty last segment. Adjacent placeholders
        // give an empty one between them.
        Assert.Equal("a|{{b}}|", Segments(TemplateReader("a{{b}}")));
        Assert.Equal("a|{{b}}||{{c}}|d", Segments(TemplateReader("a{{b}}{{c}}d")));
        object reader = TemplateReader("x");
        // A second load replaces the nodes rather than adding to them.
        Call(reader, "LoadString", "y");
        Assert.Equal("y", Segments(reader));
    }

    [Fact]
    public void SavingATemplateToAFileLeavesTheFileFree()
    {
        string file = Path.GetTempFileName();
        Call(TemplateReader("a"), "Save", file);
        // FileShare.None throws if Save left a handle open on the file.
        File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        File.Delete(file);
    }

    [Fact]
    public void APropertyIsReadFromAReaderOnItsName()
    {
        foreach (bool async in new[] { false, true })
        {
            JsonTextReader reader = new JsonTextReader(new StringReader("{\"a\":[1,2]}"));
            reader.Read();
            // Two reads leave the reader on the property name "a", where Read and ReadAsync expect
            // it.
            reader.Read();
            Type type = Of("JsonPropertyNode");
            object property = async
                ? typeof(Task<>).MakeGenericType(type).GetProperty("Result")
                    .GetValue(Call(type, "ReadAsync", reader, CancellationToken.None))
                : Call(type, "Read", reader);
            StringWriter text = new StringWriter();
            JsonTextWriter writer = new JsonTextWriter(text);
            writer.WriteStartObject();
            Call(property, "WriteTo", writer, Array.CreateInstance(Of("JsonConverterBase"), 0));
            writer.WriteEndObject();
            Assert.Equal("{\"a\":[1,2]}", text.ToString());
        }
    }

    /// <summary>
    /// A JsonSchema as its constructor leaves it, but without its internal id, whose format string
    /// is a hidden string and so fails here.
    /// </summary>
    private static object Schema()
    {
        object schema = FormatterServices.GetUninitializedObject(Of("JsonSchema"));
        // The constructor is skipped, so the settings it would make are set here.
        Call(schema, "SetAllowAdditionalProperties", true);
        Call(schema, "SetAllowAdditionalItems", true);
        return schema;
    }

    [Fact]
    public void ASchemaWithADefaultAndADisallowedTypeNamesEachOnce()
    {
        object schema = Schema();
        Call(schema, "SetDefaultValue", New("JsonValueNode", 1, Enum.Parse(Of("ValueKind"), "Integer")));
        Call(schema, "SetDisallow", (JsonSchemaType?)JsonSchemaType.String);
        StringWriter text = new StringWriter();
        Call(New("SchemaWriter", new JsonTextWriter(text), New("NamedItemCollection")), "WriteSchema", schema);
        JObject written = JObject.Parse(text.ToString(),
            new JsonLoadSettings { DuplicatePropertyNameHandling = DuplicatePropertyNameHandling.Error });
        // The last two properties written are the default and the disallowed type.
        Assert.Equal(new JToken[] { 1, "string" }, written.PropertyValues().Skip(written.Count - 2), JToken.EqualityComparer);
    }

    [Fact]
    public void ExtendedSchemasNarrowTheNumberBoundsAndKeepTheDivisor()
    {
        object Bounds(double minimum, double maximum, double divisibleBy)
        {
            object schema = Schema();
            Call(schema, "SetMinimum", (double?)minimum);
            Call(schema, "SetMaximum", (double?)maximum);
            Call(schema, "SetDivisibleBy", (double?)divisibleBy);
            return schema;
        }
        object root = Bounds(1, 10, 4);
        IList extends = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(root.GetType()));
        extends.Add(Bounds(3, 8, 2));
        Call(root, "SetExtends", extends);
        object node = Call(New("GraphBuilder"), "Build", root);
        // Root 1..10 divisible by 4, extended by 3..8 divisible by 2, gives 3..8 divisible by 4.
        // The narrower bounds win and the root's divisor stays.
        Assert.Equal(new double?[] { 3, 8, 4 },
            new[] { "GetMinimum", "GetMaximum", "GetDivisibleBy" }.Select(m => (double?)Call(node, m)));
    }

    [Fact]
    public void AnIntEnumIsSubtractedFromALong()
    {
        object interpreter = Of("ILInterpreter").GetConstructors(All)[0].Invoke(new object[] { null, null });
        object left = New("Int64Value");
        Call(left, "SetValue", 10L);
        object right = New("ObjectValue");
        Call(right, "SetValue", (object)DayOfWeek.Friday);
        // DayOfWeek.Friday is 5, so 10 - 5 = 5, as a long.
        Assert.Equal(5L, Call(Call(interpreter, "Subtract", left, right, false, false), "ToObject"));
    }
}
