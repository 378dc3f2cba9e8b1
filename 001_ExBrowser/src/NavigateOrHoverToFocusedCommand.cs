/*
 * Host command that sets or runs a focus action through CookieStore for the calling thread. "None"
 * clears the thread's focus action, and each of the other three options calls its matching
 * CookieStore method; the two hover options also pass the xpath. No ThreadRegistry browser check
 * is made here.
 */
using System.Collections.Generic;
using System.Threading;
using UBotPlugin;
namespace ExBrowser
{
    internal sealed class NavigateOrHoverToFocusedCommand : IUBotCommand
    {
        private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();
        public NavigateOrHoverToFocusedCommand()
        {
            UBotParameterDefinition UBotParameterDefinition = new UBotParameterDefinition("action", UBotType.String);
            // The option strings are spelled "Focued". Execute compares against these same
            // literals, so any change must be made in both places.
            UBotParameterDefinition.Options = new string[4]
            {
                "None",
                "NavigateIntoFocued",
                "HoverIntoFocued",
                "HoverOverFocued"
            };
            // The default of "None" clears any focus action when the user picks nothing.
            UBotParameterDefinition.DefaultValue = "None";
            UBotParameterDefinition UBotParameterDefinition2 = UBotParameterDefinition;
            this.parameterDefinitions.Add(UBotParameterDefinition2);
            // Only the two hover actions read this value; None and NavigateIntoFocued ignore it.
            this.parameterDefinitions.Add(new UBotParameterDefinition("xpath", UBotType.String));
        }
        public string Category
        {
            get
            {
                return "Browser";
            }
        }
        public string CommandName
        {
            get
            {
                return "NavigateOrHoverToFocused";
            }
        }
        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {
            get
            {
                return this.parameterDefinitions;
            }
        }
        public UBotVersion UBotVersion
        {
            get
            {
                return UBotVersion.Standard;
            }
        }
        public bool IsContainer
        {
            get
            {
                return false;
            }
        }
        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
            int ManagedThreadId = Thread.CurrentThread.ManagedThreadId;
            string Value = parameters["action"];
            string Value2 = parameters["xpath"];
            // Comparisons are exact and case-sensitive, so a value that matches no option does
            // nothing.
            if (Value == "None")
            {
                CookieStore.ClearFocusAction(ManagedThreadId);
            }
            else if (Value == "NavigateIntoFocued")
            {
                // This is the only branch that passes no thread id to CookieStore.
                CookieStore.NavigateIntoFocused();
            }
            else if (Value == "HoverIntoFocued")
            {
                CookieStore.HoverIntoFocused(Value2, ManagedThreadId);
            }
            else if (Value == "HoverOverFocued")
            {
                CookieStore.HoverOverFocused(Value2, ManagedThreadId);
            }
        }
    }
}
