/*
 * Types text into an element, using a script where possible. It first checks that the session is
 * active and refuses when the visible, active or recording flag is set. It then finds the element
 * through ElementFinder. Depending on the element type and driver, it either sends real keystrokes
 * or runs a script that appends the text and fires key and input events. When the locked flag is
 * set, the text is upper-cased first.
 */
using System;
using Selenium;
using Selenium.Internal.SeleniumEmulation;
using OpenQA.Selenium;
namespace ExBrowser
{
    internal sealed class TypeEmulationCommand : ScriptActionBase
    {
        private BrowserSession session;
        private ElementFinder elementFinder;
        private StateFlags state;
        private string typeScript;
        public TypeEmulationCommand(BrowserSession session, ElementFinder elementFinder, StateFlags state)
        {
            this.session = session;
            this.elementFinder = elementFinder;
            this.state = state;
            // Built once per instance from a fixed template plus the isContentEditable helper
            // taken from JavaScriptLibrary. For nodes with a value property it fires KEYDOWN,
            // appends arguments[1] to the value, then fires KEYPRESS, INPUT and KEYUP. Other nodes
            // get the text appended to textContent, or to innerText when textContent is undefined.
            this.typeScript = "if(isContentEditable(arguments[0]))" + JavaScriptLibrary.GetSeleniumScript("isContentEditable.js") + ";var win = !(window.document.parentWindow && typeof window.document.parentWindow.scrollX == 'number') ? window : window.document.parentWindow;var input = arguments[0];input.focus();if (input.value != undefined) {bot.events.fire(input, bot.events.EventType.KEYDOWN);if (input.value == undefined) input.value = '';input.value = input.value + arguments[1];bot.events.fire(input, bot.events.EventType.KEYPRESS); bot.events.fire(input, bot.events.EventType.INPUT); bot.events.fire(input, bot.events.EventType.KEYUP);return;}if(input.textContent !== undefined) {input.textContent = input.textContent + arguments[1];return;}input.innerText = input.innerText + arguments[1];}";
        }
        protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
        {
            this.session.EnsureActive();
            // Any one of these three flags is enough to throw SeleniumException before the element
            // is looked up.
            if ((this.state.IsVisible() || this.state.IsActive()) || this.state.IsRecording())
            {
                throw new SeleniumException("typeKeys keyboard event emulation is not supported by this browser");
            }
            // Upper-casing uses the invariant culture, so "abc" becomes "ABC".
            string Keys = this.state.IsLocked() ? value.ToUpperInvariant() : value;
            IWebElement webElement = this.elementFinder.FindElement(driver, locator);
            string b = webElement.TagName;
            string strB = webElement.GetAttribute("type");
            // Date and file inputs skip the script and receive real keystrokes. The type attribute
            // can be null, so it is checked before being lowercased.
            if ((b.ToLowerInvariant() == "input" && strB != null) && (strB.ToLowerInvariant() == "date" || strB.ToLowerInvariant() == "file"))
            {
                webElement.SendKeys(Keys);
                return null;
            }
            // Drivers without script support also fall back to SendKeys.
            if (driver is IJavaScriptExecutor)
            {
                JavaScriptLibrary.ExecuteScript(driver, this.typeScript, new object[]
            {
                    webElement,
                    Keys
            });
            }
            else
            {
                webElement.SendKeys(Keys);
            }
            return null;
        }
    }
}
