/*
 * Checks each message against the channel's minimum severity. It then formats one line from the
 * timestamp, severity, owner name, message and optional exception, and appends that line to the
 * shared log file. Log and LogException both go through Write, and LogException always logs at
 * Error.
 */
using System;
using System.Globalization;
using System.IO;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.MAP.Services.Logging
{
    /// <summary>
    /// Appends one timestamped line per message at or above the configured severity.
    /// </summary>
    internal class LoggingChannel : ILoggingChannel
    {
        /// <summary>
        /// Static, so every channel in the process, whatever its owner, shares one lock, and lines
        /// written in this process do not interleave.
        /// </summary>
        private static readonly object _padlock = new object();
        private readonly Type _owner;
        private readonly Severity _minimumSeverity;
        private readonly string _logFile;

        public LoggingChannel(Type owner, Severity minimumSeverity, string logFile)
        {
            _owner = owner;
            _minimumSeverity = minimumSeverity;
            _logFile = logFile;
        }

        public void Log(Func<string> message, Severity severity = Severity.Informational)
        {
            Write(severity, message, null);
        }

        public void LogException(Func<string> message, Exception exception)
        {
            Write(Severity.Error, message, exception);
        }

        private void Write(Severity severity, Func<string> message, Exception exception)
        {
            // lower values are more severe
            if (severity > _minimumSeverity)
            {
                // Example: with a minimum of Warning (4), a Debug (7) message returns here without
                // its message delegate being called, while an Error (3) message is written.
                return;
            }

            var line = string.Format(
                CultureInfo.InvariantCulture,
                "{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}: {3}{4}{5}",
                DateTime.Now,
                severity.ToString().ToUpperInvariant(),
                _owner.FullName,
                message?.Invoke(),
                exception == null ? string.Empty : Environment.NewLine,
                exception);

            lock (_padlock)
            {
                // Recreates the log directory if it is missing. The file is opened and closed for
                // each line, and FileShare.ReadWrite lets other processes keep the same file open.
                Directory.CreateDirectory(Path.GetDirectoryName(_logFile));
                using (var stream = new FileStream(_logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (var writer = new StreamWriter(stream))
                {
                    writer.WriteLine(line);
                }
            }
        }
    }
}
