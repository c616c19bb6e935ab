// Stand-in of the Ixtarex engine: its log.
using System;

namespace Ixtarex.Logs
{
    public enum LogLevel
    {
        None,
        Fatal,
        Error,
        Warning,
        Info,
        Debug,
        Verbose
    }

    public static class Log
    {
        private static readonly object s_lock = new object();

        /// <summary>
        /// Writes one line to the console; callable from any thread.
        /// </summary>
        public static void AddEntry(LogLevel level, string message, string category)
        {
            lock (s_lock)
            {
                Console.Out.WriteLine("[" + level + "] " + category + ": " + message);
                Console.Out.Flush();
            }
        }
    }
}
