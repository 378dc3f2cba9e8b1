using OpenQA.Selenium;
using Selenium;
using System;
using System.Threading;

/// <summary>
/// Runs a script action on a separate thread and waits no longer than the timeout.
/// </summary>
internal sealed class TimedDriverInvoker
{
    private int timeoutMilliseconds;
    private object result;
    private ScriptActionBase action;
    private IWebDriver driver;
    private string[] arguments;
    private SeleniumException error;

    public TimedDriverInvoker(int timeoutMilliseconds)
    {
        this.timeoutMilliseconds = timeoutMilliseconds;
    }

    public int GetTimeoutMilliseconds()
    {
        return timeoutMilliseconds;
    }

    public void SetTimeoutMilliseconds(int timeoutMilliseconds)
    {
        this.timeoutMilliseconds = timeoutMilliseconds;
    }

    public object Run(ScriptActionBase action, IWebDriver driver, string[] arguments)
    {
        // The call state lives in fields, so one instance must not run two actions at the same
        // time. Each call runs on its own copy of them.
        error = null;
        this.action = action;
        this.driver = driver;
        this.arguments = arguments;
        var call = (TimedDriverInvoker)MemberwiseClone();
        var worker = new Thread(new ThreadStart(call.RunAction));
        worker.Start();
        // Join gives up after the timeout but does not stop the worker, which can still set its
        // copy's result later, never that of a later call.
        worker.Join(timeoutMilliseconds);
        if (worker.IsAlive)
        {
            throw new SeleniumException(ResourceStringLoader.ResolveString(2017501030));
        }
        // Only the three caught exception kinds are carried back to this thread.
        if (call.error != null)
        {
            throw call.error;
        }
        return call.result;
    }

    private void RunAction()
    {
        try
        {
            result = action.Execute(driver, arguments);
        }
        catch (SeleniumException exception)
        {
            error = exception;
        }
        catch (WebDriverException exception)
        {
            error = new SeleniumException(ResourceStringLoader.ResolveString(2017500998), exception);
        }
        catch (InvalidOperationException exception)
        {
            error = new SeleniumException(ResourceStringLoader.ResolveString(2017500998), exception);
        }
    }
}
