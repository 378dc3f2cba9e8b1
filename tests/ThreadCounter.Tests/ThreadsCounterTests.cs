using PluginHost;
using Thread_Counter;
using Xunit;

public class ThreadsCounterTests
{
    [Fact]
    public void OperationsChangeTheSharedCounterAndAnUnknownOneKeepsTheLastValue()
    {
        var host = new Host(typeof(Threads_Counter_Set).Assembly);
        Assert.Equal("0", host.Run("threads counter|Operation=reset"));
        Assert.Equal("1", host.Run("threads counter|Operation=increment"));
        Assert.Equal("2", host.Run("threads counter|Operation=increment"));
        Assert.Equal("1", host.Run("threads counter|Operation=decrement"));
        // Without an Operation the current value is returned.
        Assert.Equal("1", host.Run("threads counter"));
        // Operation names are case-sensitive.
        Assert.StartsWith("Operation not recognized", host.Run("threads counter|Operation=Increment"));
        var counter = (Threads_Counter_Set)host.Plugins[0];
        // An unrecognised operation leaves ReturnValue at the last value.
        Assert.Equal("1", counter.ReturnValue);
        // The counter is static: a second host's instance reads the same value.
        Assert.Equal("1", new Host(typeof(Threads_Counter_Set).Assembly).Run("threads counter|Operation=read"));
    }
}
