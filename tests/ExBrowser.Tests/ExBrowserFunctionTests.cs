using System.IO;
using PluginHost;
using Xunit;

/// <summary>
/// The jobs that need no browser. Hidden strings come back as their numbers, so the option
/// markers are numbers too.
/// </summary>
public sealed class ExBrowserFunctionTests
{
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
        Assert.Equal("2017479573", host.Run("2017492115|2017492037=" + file));
        Assert.Equal("2017479573", host.Run("2017460426|2017460437=" + file));
    }

    [Fact]
    public void XPathValuesGiveTextMarkupOrAttributesAndMissingOnesByMode()
    {
        const string html = "2017491558=<ul><li class='x'>one</li><li><i>two</i></li></ul>|2017461698=//li";
        Assert.Equal("[one, two]", host.Run("2017461355|" + html + "|2017461710=2017485647|2017461310="));
        Assert.Equal("[one, <i>two</i>]", host.Run("2017461355|" + html + "|2017461710=2017485663|2017461310="));
        Assert.Equal("[x, ]", host.Run("2017461355|" + html + "|2017461710=class|2017461310=2017461278"));
        Assert.Equal("[x]", host.Run("2017461355|" + html + "|2017461710=class|2017461310=drop"));
        Assert.Equal("[]", host.Run("2017461355|" + html.Replace("//li", "//p") + "|2017461710=class|2017461310="));
    }

    [Fact]
    public void TextFunctionsJoinMatchesSplitListsAndFillEmptyValues()
    {
        Assert.Equal("122333", host.Run("指定字符截取|Customstring=a1b22c333|Pattern=\\d+"));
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
        Assert.Matches(@"^\[2017484777\d\d:\d\d:\d\d hello\]$", host.Run("2017490489"));
        Assert.Equal("[]", ExBrowserTests.NewHost().Run("2017490489"));
    }
}
