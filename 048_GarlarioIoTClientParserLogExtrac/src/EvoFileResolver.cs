/*
 * Maps a log path whose file name starts with the word Current to a file in the same folder with
 * Current swapped for Logfile, or else for Unsigned, whichever exists first. Any other path comes
 * back unchanged. Errors are logged and counted under parse_errors rather than thrown.
 */
using System;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.IoT.Client.Parser.LogExtractors.Service;
using Garlario.MAP.Contracts.Services.Logging;

using static System.IO.Path;
using static System.IO.File;
using static System.StringSplitOptions;

namespace Garlario.IoT.Client.Parser.LogExtractors.Evo
{
    public class EvoFileResolver : ILogFileResolver
    {
        private readonly IConfigurationFileRepository _configurationFileRepository;
        private readonly ILoggingChannel _loggingChannel;

        public EvoFileResolver(IConfigurationFileRepository configurationFileRepository, ILoggingChannelFactory loggingChannelFactory)
        {
            _configurationFileRepository = configurationFileRepository;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(EvoFileResolver));
        }

        public string ResolvePath(string logFilePath)
        {
            var currentLogfilePath = logFilePath;
            // Splits only on spaces, so "Current 01.log" gives "Current" but "Current.log" gives
            // "Current.log" and is left alone; a null path gives null and skips resolution. The
            // match is case-sensitive.
            var filename = GetFileName(currentLogfilePath)?.Split(new[] { ' ' }, None)[0];
            if (filename != null && filename.Equals("Current"))
            {
                try
                {
                    // Replace swaps every occurrence of Current in the name, e.g. "Current 01.log"
                    // becomes "Logfile 01.log".
                    var logfilePath = Combine(GetDirectoryName(currentLogfilePath), GetFileName(currentLogfilePath).Replace("Current", "Logfile"));
                    if (Exists(logfilePath))
                    {
                        currentLogfilePath = logfilePath;
                    }
                    else
                    {
                        // Reached only when the Logfile variant is absent; if neither file exists,
                        // the original path is kept.
                        logfilePath = Combine(GetDirectoryName(currentLogfilePath), GetFileName(currentLogfilePath).Replace("Current", "Unsigned"));
                        if (Exists(logfilePath))
                            currentLogfilePath = logfilePath;
                    }
                }
                catch (Exception e)
                {
                    // Because the path is only reassigned after an existence check succeeds, the
                    // returned value is still the original path here.
                    _loggingChannel.LogException(() => $"Cannot Resolve LogfilePath {currentLogfilePath}, thereby increasing parse error", e);
                    _configurationFileRepository.IncrementKeyValuePair("parse_errors");
                }
            }

            return currentLogfilePath;
        }
    }
}
