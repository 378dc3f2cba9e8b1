using System;

namespace ErrorReporter
{
    /// <summary>
    /// Reports an exception that a command or function caught, naming the plug-in class it came
    /// from, and lets the script go on.
    /// </summary>
    internal static class ErrorReporter
    {
        public static void Report(object owner, Exception exception, string details, bool show)
        {
            string source = owner == null ? "" : owner.GetType().Name + ": ";
            string text = source + exception.Message + (string.IsNullOrEmpty(details) ? "" : " (" + details + ")");
            if (show)
                Console.Error.WriteLine(text);
            System.Diagnostics.Trace.WriteLine(text + Environment.NewLine + exception);
        }
    }
}
