/*
 * Implements Selenium's legacy IMouse by sending wire commands straight to a RemoteWebDriver.
 * Click and ContextClick first move to the target when coordinates are given, then send MouseClick
 * with button 0 for left or 2 for right. Moves name their target by the text of the coordinates'
 * AuxiliaryLocator, with optional pixel offsets.
 */
using System;
using System.Collections.Generic;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions.Internal;
using OpenQA.Selenium.Remote;
namespace ExBrowser
{
    internal sealed class RemoteMouse : IMouse
    {
        private RemoteWebDriver driver;
        public RemoteMouse(RemoteWebDriver driver)
        {
            this.driver = driver;
        }
        public void Click(ICoordinates where)
        {
            this.MoveIfNeeded(where);
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("button", 0);
            this.driver.Execute(DriverCommand.MouseClick, dictionary);
        }
        public void DoubleClick(ICoordinates where)
        {
            // Sends no parameters, so the action takes place wherever the mouse was last moved.
            this.driver.Execute(DriverCommand.MouseDoubleClick, null);
        }
        public void MouseDown(ICoordinates where)
        {
            this.driver.Execute(DriverCommand.MouseDown, null);
        }
        public void MouseUp(ICoordinates where)
        {
            this.driver.Execute(DriverCommand.MouseUp, null);
        }
        public void MouseMove(ICoordinates where)
        {
            // Null coordinates throw here, whereas the offset overload below accepts null.
            if (where == null)
            {
                throw new ArgumentNullException("where", "Coordinates must not be null");
            }
            // The locator's string form is sent as the "element" parameter of MouseMoveTo.
            string text = where.AuxiliaryLocator.ToString();
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("element", text);
            this.driver.Execute(DriverCommand.MouseMoveTo, dictionary);
        }
        public void MouseMove(ICoordinates where, int offsetX, int offsetY)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            // With null coordinates only xoffset and yoffset are sent. Under the wire protocol
            // that means a move relative to the current mouse position.
            if (where != null)
            {
                string value = where.AuxiliaryLocator.ToString();
                dictionary.Add("element", value);
            }
            dictionary.Add("xoffset", offsetX);
            dictionary.Add("yoffset", offsetY);
            this.driver.Execute(DriverCommand.MouseMoveTo, dictionary);
        }
        public void ContextClick(ICoordinates where)
        {
            this.MoveIfNeeded(where);
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("button", 2);
            this.driver.Execute(DriverCommand.MouseClick, dictionary);
        }
        /// <summary>
        /// Moves only when coordinates exist, so Click(null) clicks at the current position.
        /// </summary>
        private void MoveIfNeeded(ICoordinates where)
        {
            if (where != null)
            {
                this.MouseMove(where);
            }
        }
    }
}
