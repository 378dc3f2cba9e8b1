using System;

/// <summary>
/// Shows the user a warning or an error that a step met; here on the host's error output.
/// </summary>
internal static class ErrorReporter
{
    public static void Report(string message, int code = 0)
    {
        Console.Error.WriteLine(code == 0 ? message : message + " (" + code + ")");
    }
}
