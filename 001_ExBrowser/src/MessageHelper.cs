using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Text for the user: a log line stamped with its time, a message box, and a comma-separated
/// text as a list.
/// </summary>
internal static class MessageHelper
{
    public static string Format(string message) => DateTime.Now.ToString("HH:mm:ss") + " " + message;

    public static void Show(string message) => System.Windows.MessageBox.Show(message);

    public static List<string> SplitToList(string text) => text.Split(',').Select(item => item.Trim()).ToList();
}
