// Stand-in for operating-system keyboard and window input (keys sent to a window found by its
// title, a browser window created, navigated and maximized through its window), which does not
// exist here. Each member writes the input it would send to the error output and sends nothing.
using System;

public static class KeyboardInput
{
    /// <summary>Sends the reload key to the window with the given title.</summary>
    public static void SendReloadKey(string windowTitle, string windowClass) =>
        Console.Error.WriteLine("KeyboardInput: reload key to window '" + windowTitle + "' (no keyboard input here)");

    public static void CreateBrowser(string browserType, string windowTitle, int timeoutSeconds) =>
        Console.Error.WriteLine("KeyboardInput: create " + browserType + " window (no window input here)");

    public static void Navigate(string browserType, string windowTitle, string mode, string url) =>
        Console.Error.WriteLine("KeyboardInput: " + browserType + " window to " + url + " (no window input here)");

    public static void MaximizeBrowser(string browserType, string windowTitle, string mode, string state, int show, int x, int y) =>
        Console.Error.WriteLine("KeyboardInput: maximize " + browserType + " window (no window input here)");
}
