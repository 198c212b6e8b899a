namespace Garlario.IoT.Client.Parser.Contracts
{
    using System;

    /// <summary>
    /// Immutable description of one found log file; all values are fixed at construction and none
    /// is checked for null.
    /// </summary>
    public class LogFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LogFile" /> class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="extension">The extension.</param>
        /// <param name="timestamp">The timestamp.</param>
        public LogFile(string path, string extension, DateTime? timestamp)
        {
            this.Timestamp = timestamp;
            this.Path = path;
            this.Extension = extension;
        }

        public string Extension { get; }

        public string Path { get; }

        /// <summary>
        /// Null when no timestamp is known for the file.
        /// </summary>
        public DateTime? Timestamp { get; }
    }
}
