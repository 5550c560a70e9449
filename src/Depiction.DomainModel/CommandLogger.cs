/*
 * The names of the last commands the program ran, oldest first, with the time each started.
 */
using System;
using System.Collections.Generic;

namespace Depiction.DomainModel
{
    public class CommandLogger
    {
        private const int MaxEntries = 50;
        private readonly Queue<string> log = new Queue<string>();

        public IEnumerable<string> Log
        {
            get { lock (log) return log.ToArray(); }
        }

        public void LogCommand(string commandName)
        {
            lock (log)
            {
                log.Enqueue(string.Format("{0:HH:mm:ss} {1}", DateTime.Now, commandName));
                while (log.Count > MaxEntries) log.Dequeue();
            }
        }
    }
}
