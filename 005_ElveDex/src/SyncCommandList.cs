/*
 * Queues commands first in, first out, for use across threads. Writers append and readers take
 * from the front, each while holding the instance's lock.
 */
using ProcessMessaging;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ElveDex
{
    public class SyncCommandList
    {
        private bool inUseFlag = false;
        private List<Command> commands = new List<Command>();

        public bool HasCommand()
        {
            return commands.Count > 0;
        }

        public void Write(Command c)
        {
            lock (this)
            {
                if (inUseFlag)
                    Monitor.Wait(this);
                inUseFlag = true;
                commands.Add(c);
                Monitor.Pulse(this);
                inUseFlag = false;
            }
        }

        /// <summary>
        /// Removes and returns the oldest command. On an empty list ElementAt(0) throws, so
        /// HasCommand should be checked first.
        /// </summary>
        public Command Read()
        {
            lock (this)
            {
                if (inUseFlag)
                    Monitor.Wait(this);
                inUseFlag = true;
                Command c = commands.ElementAt(0);
                commands.RemoveAt(0);
                Monitor.Pulse(this);
                inUseFlag = false;
                return c;
            }
        }
    }
}
