using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading;

internal sealed class ScrapeTableCommand : UBotPlugin.IUBotCommand
{
    private readonly List<UBotPlugin.UBotParameterDefinition> parameterDefinitions = new List<UBotPlugin.UBotParameterDefinition>();

    public ScrapeTableCommand()
    {
        // These names must match the keys Execute reads from the parameters dictionary.
        parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("XPath", UBotPlugin.UBotType.String));
        parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("Result", UBotPlugin.UBotType.UBotTable));
        UBotPlugin.UBotParameterDefinition direction = new UBotPlugin.UBotParameterDefinition("Direction", UBotPlugin.UBotType.String)
        {
            Options = new string[]
            {
            "horizontal",
            "vertical"
            }
        };
        direction.DefaultValue = "horizontal";
        UBotPlugin.UBotParameterDefinition directionDefinition = direction;
        parameterDefinitions.Add(directionDefinition);
    }

    public string Category
    {
        get
        {
            return "Browser Interaction";
        }
    }

    public string CommandName
    {
        get
        {
            return "TableGetContent";
        }
    }

    public void Execute(UBotPlugin.IUBotStudio ubotStudio, Dictionary<string, string> parameters)
    {
        int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        if (!ThreadRegistry.HasBrowser(threadId))
            return;
        OpenQA.Selenium.IWebDriver driver = DriverRegistry.GetDriver(threadId);

        string xpath = parameters["XPath"];
        string resultName = parameters["Result"];
        string direction = parameters["Direction"];

        int row = 0;

        int column = 0;
        int columnCount = 0;
        OpenQA.Selenium.IWebElement table;
        try
        {
            table = driver.FindElement(OpenQA.Selenium.By.XPath(xpath));
        }
        catch (Exception)
        {
            ErrorLogger.Log(threadId, "Element not found");
            return;
        }
        // The tag search also reaches rows and cells of any nested table, and they are counted and
        // read like the outer ones.
        System.Collections.ObjectModel.ReadOnlyCollection<OpenQA.Selenium.IWebElement> rows = table.FindElements(OpenQA.Selenium.By.TagName("tr"));
        int rowCount = rows.Count;
        // First pass only sizes the array. Each row counts as max(td, th), so a header row of 3 th
        // and body rows of 2 td give 3 columns, and the body rows leave their last column null.
        foreach (OpenQA.Selenium.IWebElement tableRow in rows)
        {
            System.Collections.ObjectModel.ReadOnlyCollection<OpenQA.Selenium.IWebElement> cells = tableRow.FindElements(OpenQA.Selenium.By.TagName("td"));
            System.Collections.ObjectModel.ReadOnlyCollection<OpenQA.Selenium.IWebElement> headers = tableRow.FindElements(OpenQA.Selenium.By.TagName("th"));
            int cellCount = cells.Count > headers.Count ? cells.Count : headers.Count;
            if (cellCount > columnCount)
                columnCount = cellCount;
        }
        string[,] content = new string[rowCount, columnCount];
        // A row with any td is read from its td cells alone, and its th cells are skipped. Only a
        // row with no td is read from its th cells.
        foreach (OpenQA.Selenium.IWebElement tableRow in rows)
        {
            System.Collections.ObjectModel.ReadOnlyCollection<OpenQA.Selenium.IWebElement> cells = tableRow.FindElements(OpenQA.Selenium.By.TagName("td"));
            System.Collections.ObjectModel.ReadOnlyCollection<OpenQA.Selenium.IWebElement> headers = tableRow.FindElements(OpenQA.Selenium.By.TagName("th"));
            if (cells.Count != 0)
            {
                foreach (OpenQA.Selenium.IWebElement cell in cells)
                {
                    // The direction only picks the attribute: "vertical" reads innerText, any
                    // other value reads innerHTML. Rows of the page stay rows of the result either
                    // way.
                    if (direction == "vertical")
                    {
                        content[row, column] = cell.GetAttribute("innerText");
                    }
                    else
                    {
                        content[row, column] = cell.GetAttribute("innerHTML");
                    }
                    column++;
                }
            }
            else
            {
                foreach (OpenQA.Selenium.IWebElement header in headers)
                {
                    if (direction == "vertical")
                    {
                        content[row, column] = header.GetAttribute("innerText");
                    }
                    else
                    {
                        content[row, column] = header.GetAttribute("innerHTML");
                    }
                    column++;
                }
            }
            // The column resets per row, so short rows are padded with nulls at the end.
            column = 0;
            row++;
        }
        // A table with no tr still sets the result, as a 0 by 0 table. A failed lookup returns
        // earlier and leaves the result untouched.
        ubotStudio.SetTable(resultName, content);
    }

    public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions
    {
        get
        {
            return parameterDefinitions;
        }
    }

    public bool IsContainer
    {
        get
        {
            return false;
        }
    }

    public UBotPlugin.UBotVersion UBotVersion
    {
        get
        {
            return UBotPlugin.UBotVersion.Standard;
        }
    }
};
