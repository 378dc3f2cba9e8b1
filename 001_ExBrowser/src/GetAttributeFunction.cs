/*
 * Reads one attribute from a page element in the browser bound to the calling thread and exposes
 * it as this UBot function's string result. Execute resolves the thread's driver, finds the
 * element by the single selector parameter and stores the attribute in a field that ReturnValue
 * reads afterwards, so ReturnValue reflects the most recent completed Execute.
 */
using System;
using System.Collections.Generic;
using UBotPlugin;

internal sealed class GetAttributeFunction : IUBotFunction
{
    /// <summary>
    /// Result of the last Execute; keeps its previous value (null before any call) when Execute
    /// returns early because the thread has no browser.
    /// </summary>
    private string returnValue;

    private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();

    public GetAttributeFunction()
    {
        parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017461409), UBotType.String));
    }

    public string Category
    {
        get
        {
            return ResourceStringLoader.ResolveString(2017461258);
        }
    }

    public string FunctionName
    {
        get
        {
            return ResourceStringLoader.ResolveString(2017461402);
        }
    }

    public void Execute(IUBotStudio studio, System.Collections.Generic.Dictionary<string, string> arguments)
    {
        int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        // Browser state is keyed by managed thread ID, so each script thread only reaches its own
        // driver; without one, returnValue is left untouched.
        if (!ThreadRegistry.HasBrowser(threadId))
        {
            return;
        }
        OpenQA.Selenium.IWebDriver driver = DriverRegistry.GetDriver(threadId);
        try
        {
            // The argument key is the same resolved name registered in the constructor; a missing
            // element or failed lookup throws into the catch below.
            string attribute = SelectorElementFinder.FindElement(driver, arguments[ResourceStringLoader.ResolveString(2017461409)]).GetAttribute(ResourceStringLoader.ResolveString(2017487657));
            // GetAttribute may yield null for an absent attribute; mapping it to empty keeps the
            // result a non-null string.
            returnValue = attribute ?? string.Empty;
        }
        catch (System.Exception)
        {
            returnValue = string.Empty;
        }
    }

    public System.Collections.Generic.IEnumerable<UBotParameterDefinition> ParameterDefinitions
    {
        get
        {
            return parameterDefinitions;
        }
    }

    public object ReturnValue
    {
        get
        {
            return returnValue;
        }
    }

    public UBotType ReturnValueType
    {
        get
        {
            return UBotType.String;
        }
    }

    public UBotVersion UBotVersion
    {
        get
        {
            return UBotVersion.Standard;
        }
    }
}
