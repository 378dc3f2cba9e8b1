using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LocalDictionary;
using PluginHost;
using UBotPlugin;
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
    public void GetOfAMissingKeyReturnsEmptyAfterAFoundOne()
    {
        host.Run("local dictionary add|key=k|value=v");
        Assert.Equal("v", host.Run("$local dictionary get|key=k"));
        // The value found by the previous get does not carry over to a missing key.
        Assert.Equal("", host.Run("$local dictionary get|key=missing"));
    }

    [Fact]
    public void IncrementAndDecrementCountFromTheStoredNumberOrFromZero()
    {
        // A missing key counts from zero, so "up" becomes 1 and "down" becomes -1.
        host.Run("local dictionary increment|key=up");
        host.Run("local dictionary decrement|key=down");
        host.Run("local dictionary add|key=n|value=4");
        host.Run("local dictionary increment|key=n");
        host.Run("local dictionary increment|key=n");
        // 4 + 1 + 1 - 1 = 5.
        host.Run("local dictionary decrement|key=n");
        Assert.Equal("1", host.Run("$local dictionary get|key=up"));
        Assert.Equal("-1", host.Run("$local dictionary get|key=down"));
        Assert.Equal("5", host.Run("$local dictionary get|key=n"));
        host.Run("local dictionary add|key=t|value=abc");
        // A value that is not a number gives a format message and stays unchanged.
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
        // The list made by init local list survives clearing the dictionary.
        Assert.Equal("1", host.Run("$local list total|list name=l"));
    }

    [Fact]
    public void ClearOnAThreadThatNeverAddedDoesNothing()
    {
        // Clearing a store that was never created returns null, and adding still works afterwards.
        Assert.Null(host.Run("clear local dictionary"));
        host.Run("local dictionary add|key=k|value=v");
        Assert.Equal("v", host.Run("$local dictionary get|key=k"));
    }

    [Fact]
    public void ScriptThreadsAddingAndClearingAtOnceKeepTheirOwnStores()
    {
        // The host runs one instance of each command on all its script threads.
        var add = (IUBotCommand)host.Plugins.Find(p => p is addtodic);
        var increment = (IUBotCommand)host.Plugins.Find(p => p is localdicincre);
        var clear = (IUBotCommand)host.Plugins.Find(p => p is ClearLocalDictionaryObjs);
        var errors = new ConcurrentBag<Exception>();
        var names = new ConcurrentBag<string>();
        var threads = Enumerable.Range(0, 8).Select(_ => new Thread(() =>
        {
            try
            {
                for (int i = 0; i < 2000; i++)
                {
                    var value = new Dictionary<string, string> { ["key"] = "k", ["value"] = i.ToString() };
                    add.Execute(host, value);
                    clear.Execute(host, new Dictionary<string, string>());
                    add.Execute(host, value);
                    increment.Execute(host, new Dictionary<string, string> { ["key"] = "k" });
                }
                names.Add(Thread.CurrentThread.Name);
            }
            catch (Exception e) { errors.Add(e); }
        }) { IsBackground = true }).ToList();
        threads.ForEach(t => t.Start());
        // The 20 second limit makes a deadlock fail the test instead of hanging it.
        Assert.All(threads, t => Assert.True(t.Join(20000)));
        Assert.Empty(errors);
        // The last loop pass adds 1999 and increments it to 2000. That total holds only if no
        // other thread's add or clear reached this thread's store.
        Assert.All(names, name => Assert.Equal("2000", Cocontainer.VarDictionary[name]["k"]));
    }

    [Fact]
    public void ListFromTextSplitsKeepingEmptyPiecesAndAppends()
    {
        host.Run("init local list");
        host.Run("local list from text|list name=l|text=a,,b|delimiter=,");
        Assert.Equal("3", host.Run("$local list total|list name=l"));
        // "a,,b" gives three items, and the empty one sits at zero-based index 1.
        Assert.Equal("", host.Run("$local list item|list name=l|list index=1"));
        host.Run("local list from text|list name=l|text=c|delimiter=,");
        // A second load appends, so "c" lands at index 3.
        Assert.Equal("c", host.Run("$local list item|list name=l|list index=3"));
    }

    [Fact]
    public void InitLocalListDropsTheThreadsOldLists()
    {
        host.Run("init local list");
        host.Run("local list from text|list name=l|text=a|delimiter=,");
        host.Run("init local list");
        // Re-initialising drops list "l", so the total reports it as not present.
        Assert.Contains("not present", host.Run("$local list total|list name=l"));
    }

    [Fact]
    public void ItemErrorsAreReturnedAsTextButABadIndexThrows()
    {
        // Before init local list no list exists.
        Assert.Contains("not present", host.Run("$local list item|list name=l|list index=0"));
        host.Run("init local list");
        host.Run("local list from text|list name=l|text=a|delimiter=,");
        Assert.Contains("out of range", host.Run("$local list item|list name=l|list index=5"));
        Assert.Contains("format", host.Run("$local list item|list name=l|list index=x"));
        // The non-numeric index leaves ReturnValue unset, so it still holds the out-of-range
        // message from the index 5 call.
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
        // Saving an unknown list leaves the file unchanged.
        Assert.Equal(new[] { "a", "b" }, File.ReadAllLines(path));
        host.Run("local list from file|list name=f|file path=" + path);
        host.Run("local list from file|list name=f|file path=" + path);
        // Each load appends both lines: 2 + 2 = 4.
        Assert.Equal("4", host.Run("$local list total|list name=f"));
        Assert.Equal("b", host.Run("$local list item|list name=f|list index=3"));
        Assert.Contains("missing", host.Run("local list from file|list name=g|file path=" + path + ".missing"));
        // A missing file still creates list "g", empty.
        Assert.Equal("0", host.Run("$local list total|list name=g"));
        File.Delete(path);
    }
}
