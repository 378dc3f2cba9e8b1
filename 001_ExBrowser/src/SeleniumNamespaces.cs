// The files name Selenium WebDriver's namespaces (NuGet's Selenium.WebDriver and Selenium.Support)
// as ExBrowser.webdriver…; these declarations let their using lines stay, and import Selenium's.
global using OpenQA.Selenium;
global using OpenQA.Selenium.Interactions;
global using OpenQA.Selenium.Interactions.Internal;
global using OpenQA.Selenium.Remote;
global using OpenQA.Selenium.Chrome;
global using OpenQA.Selenium.Firefox;
global using OpenQA.Selenium.Support.UI;

namespace ExBrowser.webdriver.Interactions { }
namespace ExBrowser.webdriver.Remote { }
namespace ExBrowser.webdriver.Chrome { }
namespace ExBrowser.webdriver.Firefox { }
namespace ExBrowser.webdriver.Support { }
namespace ExBrowser.support.UI { }
namespace ExBrowser.webdriverbackedselenium.Internal.SeleniumEmulation { }
