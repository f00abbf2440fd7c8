/*
 * Provides a single shared writer that appends one line per entry to a log file, serialized by a
 * lock on the instance.
 */
using System;
using System.IO;

namespace MelviRix.Log
{
    public enum EventLogEntryType
    {
        Error = 1,
    }

    /// <summary>
    /// Appends timestamped entries to MelviRix.Math.log beside the program.
    /// </summary>
    public class LogWriter
    {
        private static readonly LogWriter instance = new LogWriter();

        public static LogWriter Instance { get { return instance; } }

        private readonly string logFilePath = Path.Combine(AppContext.BaseDirectory, "MelviRix.Math.log");

        private LogWriter()
        {
        }

        public void WriteToLog(EventLogEntryType type, string message)
        {
            // The lock stops concurrent calls in this process from interleaving their lines.
            lock (this)
            {
                // Each line holds local time with milliseconds, the type name and the message.
                File.AppendAllText(logFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {type} {message}{Environment.NewLine}");
            }
        }
    }
}
