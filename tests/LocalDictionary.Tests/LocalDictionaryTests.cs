using System.IO;
using LocalDictionary;
using PluginHost;
using Xunit;

public class LocalDictionaryTests
{
    private readonly Host host = new Host(typeof(addtodic).Assembly);

    [Fact]
    public void AddReplacesAndGetReadsTheThreadsValue()
    {
        host.Run("local dictionary add|key=k|value=one");
        host.Run("local dictionary add|key=k|value=two");
        Assert.Equal("two", host.Run("$local dictionary get|key=k"));
        // Another script thread has its own store.
        Assert.Equal("", new Host(typeof(addtodic).Assembly).Run("$local dictionary get|key=k"));
    }

    [Fact]
    public void GetOfAMissingKeyKeepsThePreviousReturnValue()
    {
        host.Run("local dictionary add|key=k|value=v");
        Assert.Equal("v", host.Run("$local dictionary get|key=k"));
        Assert.Equal("v", host.Run("$local dictionary get|key=missing"));
    }

    [Fact]
    public void IncrementAndDecrementCountFromTheStoredNumberOrFromZero()
    {
        host.Run("local dictionary increment|key=up");
        host.Run("local dictionary decrement|key=down");
        host.Run("local dictionary add|key=n|value=4");
        host.Run("local dictionary increment|key=n");
        host.Run("local dictionary increment|key=n");
        host.Run("local dictionary decrement|key=n");
        Assert.Equal("1", host.Run("$local dictionary get|key=up"));
        Assert.Equal("-1", host.Run("$local dictionary get|key=down"));
        Assert.Equal("5", host.Run("$local dictionary get|key=n"));
        host.Run("local dictionary add|key=t|value=abc");
        Assert.Contains("format", host.Run("local dictionary increment|key=t"));
        Assert.Equal("abc", host.Run("$local dictionary get|key=t"));
    }

    [Fact]
    public void ClearDropsTheThreadsStoreButNotItsLists()
    {
        host.Run("local dictionary add|key=k|value=v");
        host.Run("init local list");
        host.Run("local list from text|list name=l|text=a|delimiter=,");
        host.Run("clear local dictionary");
        host.Run("local dictionary add|key=other|value=x");
        Assert.Equal("x", host.Run("$local dictionary get|key=other"));
        Assert.Equal("1", host.Run("$local list total|list name=l"));
    }

    [Fact]
    public void ListFromTextSplitsKeepingEmptyPiecesAndAppends()
    {
        host.Run("init local list");
        host.Run("local list from text|list name=l|text=a,,b|delimiter=,");
        Assert.Equal("3", host.Run("$local list total|list name=l"));
        Assert.Equal("", host.Run("$local list item|list name=l|list index=1"));
        host.Run("local list from text|list name=l|text=c|delimiter=,");
        Assert.Equal("c", host.Run("$local list item|list name=l|list index=3"));
    }

    [Fact]
    public void InitLocalListDropsTheThreadsOldLists()
    {
        host.Run("init local list");
        host.Run("local list from text|list name=l|text=a|delimiter=,");
        host.Run("init local list");
        Assert.Contains("not present", host.Run("$local list total|list name=l"));
    }

    [Fact]
    public void ItemErrorsAreReturnedAsTextButABadIndexThrows()
    {
        Assert.Contains("not present", host.Run("$local list item|list name=l|list index=0"));
        host.Run("init local list");
        host.Run("local list from text|list name=l|text=a|delimiter=,");
        Assert.Contains("out of range", host.Run("$local list item|list name=l|list index=5"));
        Assert.Contains("format", host.Run("$local list item|list name=l|list index=x"));
        Assert.Contains("out of range", ((locallistitem)host.Plugins.Find(p => p is locallistitem)).ReturnValue.ToString());
    }

    [Fact]
    public void ListsGoToAndComeFromFilesLineByLine()
    {
        string path = Path.GetTempFileName();
        host.Run("init local list");
        host.Run("local list from text|list name=l|text=a;b|delimiter=;");
        host.Run("local list save to file|list name=l|file path=" + path);
        Assert.Equal(new[] { "a", "b" }, File.ReadAllLines(path));
        host.Run("local list save to file|list name=unknown|file path=" + path);
        Assert.Equal(new[] { "a", "b" }, File.ReadAllLines(path));
        host.Run("local list from file|list name=f|file path=" + path);
        host.Run("local list from file|list name=f|file path=" + path);
        Assert.Equal("4", host.Run("$local list total|list name=f"));
        Assert.Equal("b", host.Run("$local list item|list name=f|list index=3"));
        Assert.Contains("missing", host.Run("local list from file|list name=g|file path=" + path + ".missing"));
        Assert.Equal("0", host.Run("$local list total|list name=g"));
        File.Delete(path);
    }
}
