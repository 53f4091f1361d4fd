/*
 * Writes each debug message or exception as one timestamped line, tagged with level and logger
 * name, to a log file in the base directory. Every instance appends to the same file.
 */
using System;
using System.IO;

namespace Qualero.LineGene.Commons.Log
{
    /// <summary>
    /// Appends one line a message to PcrServer.log in the program's base directory.
    /// </summary>
    public class SimpleLogger : ILogger
    {
        /// <summary>
        /// Static, so all instances share one lock and concurrent appends from different loggers in
        /// this process cannot interleave within a line.
        /// </summary>
        private static readonly object _fileLock = new object();
        private readonly string _name;

        public SimpleLogger(string name)
        {
            _name = name;
        }

        public void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public void Error(Exception ex)
        {
            Write("ERROR", ex.ToString());
        }

        private void Write(string level, string text)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3}{4}",
                DateTime.Now, level, _name, text, Environment.NewLine);
            lock (_fileLock)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcrServer.log"), line);
            }
        }
    }
}
