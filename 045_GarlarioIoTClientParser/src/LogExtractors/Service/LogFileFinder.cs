using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Garlario.IoT.Client.Parser.Contracts;

namespace Garlario.IoT.Client.Parser.LogExtractors.Service
{
    /// <summary>
    /// Finds the log files (.ulf, .zlf, .xml) in the given directories and all their subfolders.
    /// The timestamp is the "yyyy-MM-dd HH.mm.ss[.fff]" stamp in the file name, null without one.
    /// </summary>
    internal class LogFileFinder : ILogFileFinder
    {
        private static readonly string[] LOG_FILE_EXTENSIONS = { ".ulf", ".zlf", ".xml" };
        private static readonly Regex TimeStampRegex = new Regex(@"(?<date>\d{4}-\d{2}-\d{2}) (?<time>\d{2}\.\d{2}\.\d{2})(\.(?<ms>\d{3}))?");

        public IReadOnlyList<LogFile> FindLogFiles(IReadOnlyList<string> directory)
        {
            // Blank or missing directories are skipped; a file below two given directories is
            // listed once.
            return directory.Where(d => !string.IsNullOrWhiteSpace(d) && Directory.Exists(d))
                .SelectMany(d => Directory.EnumerateFiles(d, "*.*", SearchOption.AllDirectories))
                .Select(Path.GetFullPath)
                .Distinct()
                .Where(f => LOG_FILE_EXTENSIONS.Contains(Path.GetExtension(f)))
                .Select(f => new LogFile(f, Path.GetExtension(f).TrimStart('.'), GetTimeStamp(f)))
                .ToList();
        }

        private static DateTime? GetTimeStamp(string path)
        {
            var match = TimeStampRegex.Match(Path.GetFileName(path));
            var milliseconds = match.Groups["ms"].Success ? match.Groups["ms"].Value : "000";
            return match.Success &&
                   DateTime.TryParseExact($"{match.Groups["date"].Value} {match.Groups["time"].Value}.{milliseconds}", "yyyy-MM-dd HH.mm.ss.fff",
                                          CultureInfo.InvariantCulture, DateTimeStyles.None, out var timestamp)
                ? timestamp
                : (DateTime?)null;
        }
    }
}
