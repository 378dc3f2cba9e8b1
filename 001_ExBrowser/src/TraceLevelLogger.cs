/*
 * Forwards messages to every listener in Trace.Listeners after mapping the TraceLevel to a
 * TraceEventType. Listeners that are not thread-safe are locked during the write. Each listener is
 * flushed afterwards when Trace.AutoFlush is on. The level filter is stored and exposed through
 * its getter and setter.
 */
using System;
using System.Diagnostics;
namespace ExBrowser
{
    internal sealed class TraceLevelLogger : LoggerBase
    {
        private TraceLevel levelFilter;
        public TraceLevelLogger()
        {
        }
        public TraceLevel GetLevelFilter()
        {
            return this.levelFilter;
        }
        public void SetLevel(TraceLevel level)
        {
            this.levelFilter = level;
        }
        /// <summary>
        /// Off has no matching event type and falls to the default throw, so WriteTrace must filter
        /// it out before calling this.
        /// </summary>
        private TraceEventType ToEventType(TraceLevel level)
        {
            switch (level)
            {
                case TraceLevel.Error:
                    return TraceEventType.Error;
                case TraceLevel.Warning:
                    return TraceEventType.Warning;
                case TraceLevel.Info:
                    return TraceEventType.Information;
                case TraceLevel.Verbose:
                    return TraceEventType.Verbose;
                default:
                    throw new ArgumentOutOfRangeException("level");
            }
        }
        public void WriteTrace(TraceLevel level, string message, Exception exception)
        {
            // Returns before the mapping step, because ToEventType throws for Off.
            if (level == TraceLevel.Off)
            {
                return;
            }
            // A single TraceEventCache is built per message and shared by all listeners.
            TraceEventCache eventCache = new TraceEventCache();
            TraceEventType eventType = this.ToEventType(level);
            foreach (TraceListener listener in Trace.Listeners)
            {
                if (!listener.IsThreadSafe)
                {
                    // Locking on the listener object serializes writers that also lock on that
                    // same object.
                    lock (listener)
                    {
                        // The event is written with an empty source name and event id 0.
                        listener.TraceEvent(eventCache, "", eventType, 0, message);
                    }
                }
                else
                {
                    listener.TraceEvent(eventCache, "", eventType, 0, message);
                }
                if (Trace.AutoFlush)
                {
                    listener.Flush();
                }
            }
        }
    }
}
