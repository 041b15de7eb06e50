/*
 * Every level method, with or without an exception, passes its level name to one private writer.
 * That writer appends a single timestamped line under a process-wide lock.
 */
using Microsoft.AspNetCore.Hosting;
using SettlementRules.Core.Logger.Contracts;
using System;
using System.IO;

namespace SettlementRules.Core.Logger
{
    /// <summary>
    /// Appends each entry to a daily file in the Logs folder under the host's content root.
    /// </summary>
    public class FileLogger : ILogger
    {
        /// <summary>
        /// Static, so all FileLogger instances in the process wait on the same lock and their lines
        /// never interleave.
        /// </summary>
        private static readonly object fileLock = new object();
        private readonly string _folder;

        public FileLogger(IHostingEnvironment host)
        {
            _folder = Path.Combine(host.ContentRootPath, "Logs");
        }

        public void Debug(string message) => Write("DEBUG", message);
        public void Debug(string message, Exception exception) => Write("DEBUG", message, exception);
        public void Error(string message) => Write("ERROR", message);
        public void Error(string message, Exception exception) => Write("ERROR", message, exception);
        public void Fatal(string message) => Write("FATAL", message);
        public void Fatal(string message, Exception exception) => Write("FATAL", message, exception);
        public void Info(string message, Exception exception) => Write("INFO", message, exception);
        public void Info(string message) => Write("INFO", message);
        public void Warn(string message) => Write("WARN", message);
        public void Warn(string message, Exception exception) => Write("WARN", message, exception);

        private void Write(string level, string message, Exception exception = null)
        {
            lock (fileLock)
            {
                // Creating the folder on every write does nothing when it already exists and
                // brings it back if it has been removed.
                Directory.CreateDirectory(_folder);
                // The file name and the timestamp use local time, so entries move to a new file at
                // local midnight. A null exception leaves the line ending in a space.
                File.AppendAllText(Path.Combine(_folder, $"log-{DateTime.Now:yyyyMMdd}.txt"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message} {exception}{Environment.NewLine}");
            }
        }
    }
}
