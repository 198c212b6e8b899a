/*
 * Picks the log path to open: an existing path stays, and a missing ".ulf" path becomes its ".zlf"
 * sibling when that file exists; otherwise the input comes back unchanged.
 */
using System.IO;

using Garlario.IoT.Client.Parser.LogExtractors.Service;

namespace Garlario.IoT.Client.Parser.LogExtractors.Fluent
{
    public class FluentFileResolver : ILogFileResolver
    {
        public string ResolvePath(string logFilePath)
        {
            var path = logFilePath;

            if (!File.Exists(path))
            {
                var extension = Path.GetExtension(path);

                // The comparison is ordinal and case-sensitive, so a missing "LOG.ULF" gets no
                // ".zlf" fallback.
                if (extension != null && extension.Equals(".ulf"))
                {
                    var assumedCompressedPath = Path.ChangeExtension(path, ".zlf");

                    if (File.Exists(assumedCompressedPath))
                    {
                        path = assumedCompressedPath;
                    }
                }
            }

            return path;
        }
    }
}
