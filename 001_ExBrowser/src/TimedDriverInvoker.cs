using ExBrowser.webdriver;
using ExBrowser.webdriverbackedselenium;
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
        // time.
        error = null;
        this.action = action;
        this.driver = driver;
        this.arguments = arguments;
        var worker = new Thread(new ThreadStart(RunAction));
        worker.Start();
        // Join gives up after the timeout but does not stop the worker, which can still set result
        // later.
        worker.Join(timeoutMilliseconds);
        if (worker.IsAlive)
        {
            throw new SeleniumException(ResourceStringLoader.ResolveString(2017501030));
        }
        // Only the three caught exception kinds are carried back to this thread.
        if (error != null)
        {
            throw error;
        }
        return result;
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
