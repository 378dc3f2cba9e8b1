/// <summary>
/// Tells whether a script thread has a browser in <see cref="DriverRegistry"/>.
/// </summary>
internal static class ThreadRegistry
{
    public static bool HasBrowser(int threadId)
    {
        lock (DriverRegistry.WebDriversLock)
            return DriverRegistry.webDriversInternal.ContainsKey(threadId);
    }
}
