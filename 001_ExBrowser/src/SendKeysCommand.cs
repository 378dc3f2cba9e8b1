/*
 * Plugin command that sends a key or key combination to the browser of the calling workflow
 * thread. The constructor declares three parameters: an element selector with a default, a key
 * type chosen from a fixed option list, and a free value used by the modifier-plus-text types.
 * Execute picks a target element, optionally focusing it by a mouse move and click, then maps the
 * chosen type to one SendKeys call through an if-else chain. Any exception inside the try is
 * logged against the workflow id.
 */
using System;
using System.Collections.Generic;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium;
using System.Threading;
using UBotPlugin;

sealed class SendKeysCommand : IUBotCommand
{
    readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();

    public SendKeysCommand()
    {
        // If the selector is empty at run time, Execute sends the keys to whichever element
        // already has focus.
        parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017487752), UBotType.String) { DefaultValue = ResourceStringLoader.ResolveString(2017487416) });

        UBotParameterDefinition tmp = new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017487399), UBotType.String);
        // Each of these 28 options has a branch in Execute. The labels compared there must stay
        // equal to these resolved strings, or the choice sends nothing.
        tmp.Options = new string[] { ResourceStringLoader.ResolveString(2017487385), ResourceStringLoader.ResolveString(2017487474), ResourceStringLoader.ResolveString(2017487459), ResourceStringLoader.ResolveString(2017487443), ResourceStringLoader.ResolveString(2017487435), ResourceStringLoader.ResolveString(2017487548), ResourceStringLoader.ResolveString(2017487534), ResourceStringLoader.ResolveString(2017487495), ResourceStringLoader.ResolveString(2017487585), ResourceStringLoader.ResolveString(2017487570), ResourceStringLoader.ResolveString(2017487556), ResourceStringLoader.ResolveString(2017487153), ResourceStringLoader.ResolveString(2017487164), ResourceStringLoader.ResolveString(2017487142), ResourceStringLoader.ResolveString(2017487122), ResourceStringLoader.ResolveString(2017487135), ResourceStringLoader.ResolveString(2017487114), ResourceStringLoader.ResolveString(2017487221), ResourceStringLoader.ResolveString(2017487204), ResourceStringLoader.ResolveString(2017487185), ResourceStringLoader.ResolveString(2017487197), ResourceStringLoader.ResolveString(2017487290), ResourceStringLoader.ResolveString(2017487276), ResourceStringLoader.ResolveString(2017487232), ResourceStringLoader.ResolveString(2017487347), ResourceStringLoader.ResolveString(2017487334), ResourceStringLoader.ResolveString(2017487318), ResourceStringLoader.ResolveString(2017487296) };
        parameterDefinitions.Add(tmp);

        // Only the branches that append value to modifier keys read this parameter; the other key
        // types ignore it.
        UBotParameterDefinition baseOption = new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017487305), UBotType.String);
        parameterDefinitions.Add(baseOption);
    }

    public string Category => ResourceStringLoader.ResolveString(2017486900);

    public string CommandName => ResourceStringLoader.ResolveString(2017486876);

    public bool IsContainer => false;

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions => parameterDefinitions;

    public UBotVersion UBotVersion => UBotVersion.Standard;

    public void Execute(IUBotStudio bot, Dictionary<string, string> parameters)
    {
        // get driver
        int workflowId = Thread.CurrentThread.ManagedThreadId;

        // The managed thread id is the key for both registries. With no browser for it, the
        // command returns without logging.
        if (!ThreadRegistry.HasBrowser(workflowId))
        {
            return;
        }

        IWebDriver driver = DriverRegistry.GetDriver(workflowId);
        // The target defaults to the element that currently has focus, which is used when no
        // selector is given.
        var focused_element = driver.SwitchTo().ActiveElement();

        // These three lookups run before the try block, so a missing key throws to the caller
        // rather than being logged.
        string element = parameters[ResourceStringLoader.ResolveString(2017487752)];
        string type = parameters[ResourceStringLoader.ResolveString(2017487399)];
        string value = parameters[ResourceStringLoader.ResolveString(2017487305)];

        try
        {
            if (element != string.Empty)
            {
                // The selector is resolved through SelectorElementFinder. A failure here is caught
                // below, and no keys are sent.
                focused_element = SelectorElementFinder.FindElement(driver, element);

                // For driver types whose type name contains a fixed resource string, this block is
                // skipped and the keys go straight to the found element without a click.
                if (!driver.GetType().ToString().Contains(ResourceStringLoader.ResolveString(2017479663)))
                {
                    // Use click directly could failed if the element need more atrribution, so move mouse to it before click it 
                    var actions = new Actions(driver);
                    actions.MoveToElement(focused_element);
                    actions.Perform();
                    // The 250 ms pause separates the hover from the click.
                    Thread.Sleep(250);

                    focused_element.Click();
                    // Focus is read again after the click, so the keys go to whatever element the
                    // click left focused, which can differ from the found element.
                    focused_element = driver.SwitchTo().ActiveElement();
                }
            }

            // Exactly one branch runs. A type that matches none of them sends nothing, but
            // execution still reaches the pause at the end.
            if (type == ResourceStringLoader.ResolveString(2017487276))
            {
                focused_element.SendKeys(Keys.Shift + Keys.Enter);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487347))
            {
                // Modifiers placed before value in one SendKeys string stay held while value is
                // typed and are released when the call ends, so Shift plus value gives shifted
                // text. An empty value sends only the modifier.
                focused_element.SendKeys(Keys.Shift + value);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487474))
            {
                focused_element.SendKeys(Keys.Alt + value);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487385))
            {
                focused_element.SendKeys(Keys.Alt + Keys.Shift + value);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487570) || type == ResourceStringLoader.ResolveString(2017486973))
            {
                // Besides the declared option, this branch also accepts a second label that is not
                // in the option list.
                focused_element.SendKeys(Keys.Control + value);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487114))
            {
                focused_element.SendKeys(Keys.ArrowLeft);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487185))
            {
                focused_element.SendKeys(Keys.ArrowRight);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487296))
            {
                focused_element.SendKeys(Keys.ArrowUp);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487153))
            {
                focused_element.SendKeys(Keys.ArrowDown);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487142))
            {
                focused_element.SendKeys(Keys.Enter);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487318))
            {
                focused_element.SendKeys(Keys.Tab);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487334))
            {
                // Shift and Tab in one string move focus backwards.
                focused_element.SendKeys(Keys.Shift + Keys.Tab);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487204))
            {
                focused_element.SendKeys(Keys.PageUp);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487221))
            {
                focused_element.SendKeys(Keys.PageDown);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487135))
            {
                focused_element.SendKeys(Keys.Home);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487164))
            {
                focused_element.SendKeys(Keys.End);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487122))
            {
                focused_element.SendKeys(Keys.Escape);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487556))
            {
                focused_element.SendKeys(Keys.Delete);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487459))
            {
                focused_element.SendKeys(Keys.Backspace);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487197))
            {
                // Sends Control with a fixed resource string, waits, then sends Delete as a
                // separate call, so Control is no longer held when Delete is pressed.
                focused_element.SendKeys(Keys.Control + ResourceStringLoader.ResolveString(2017486419));
                Thread.Sleep(250);
                focused_element.SendKeys(Keys.Delete);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487585))
            {
                focused_element.SendKeys(Keys.Control + Keys.Tab);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487534))
            {
                focused_element.SendKeys(Keys.Control + Keys.Shift + Keys.Tab);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487495))
            {
                // Modifiers stack: Control and Shift are both held while value is typed.
                focused_element.SendKeys(Keys.Control + Keys.Shift + value);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487443))
            {
                focused_element.SendKeys(Keys.Control + Keys.Alt + value);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487548))
            {
                focused_element.SendKeys(Keys.Control + Keys.Home);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487435))
            {
                focused_element.SendKeys(Keys.Control + Keys.End);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487232))
            {
                focused_element.SendKeys(Keys.Shift + Keys.Home);
            }
            else if (type == ResourceStringLoader.ResolveString(2017487290))
            {
                focused_element.SendKeys(Keys.Shift + Keys.End);
            }

            // Pauses 250 ms after sending. An exception earlier in the try skips this pause.
            Thread.Sleep(250);
        }
        catch (Exception e)
        {
            // The error is logged with the workflow id, a fixed message and the exception text on
            // its own line; the command does not rethrow.
            ErrorLogger.Log(workflowId, ResourceStringLoader.ResolveString(2017486959) + Environment.NewLine + e);
        }
    }
}
