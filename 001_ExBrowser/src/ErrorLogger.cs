using System.Collections.Generic;

/// <summary>
/// The log kept for each script thread: the messages of its failed steps and its log lines, in
/// order, until the thread starts a new browser or all browsers are closed.
/// </summary>
internal static class ErrorLogger
{
    static readonly Dictionary<int, List<string>> Logs = new Dictionary<int, List<string>>();

    public static void Log(int threadId, string message)
    {
        lock (Logs)
        {
            if (!Logs.TryGetValue(threadId, out List<string> log))
                Logs[threadId] = log = new List<string>();
            log.Add(message);
        }
    }

    /// <summary>A copy of the thread's log, empty when it has none.</summary>
    public static List<string> GetLog(int threadId)
    {
        lock (Logs)
            return Logs.TryGetValue(threadId, out List<string> log) ? new List<string>(log) : new List<string>();
    }

    public static void Clear(int threadId)
    {
        lock (Logs)
            Logs.Remove(threadId);
    }

    public static void ClearAll()
    {
        lock (Logs)
            Logs.Clear();
    }
}
