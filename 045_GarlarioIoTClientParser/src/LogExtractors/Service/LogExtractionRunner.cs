using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlario.IoT.Client.LogFileConverter;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Parser.LogExtractors.Service
{
    /// <summary>
    /// One parse run: finds the log files (for a D300e: converts its protocols to logs first),
    /// resolves each with the resolver of the device type and hands a temporary copy of it to a
    /// parser runner, oldest first. Returns true when the run failed.
    /// </summary>
    internal class LogExtractionRunner : ILogExtractionRunner
    {
        private const string D300E_DEVICE_TYPE = "D300e";
        /// <summary>
        /// OldTemporaryLogFileRemover deletes temp folders holding this folder, left by a run that
        /// did not end.
        /// </summary>
        private const string TEMP_FOLDER_NAME = "IoTClient";
        private readonly ILoggingChannel _loggingChannel;
        private readonly IParserSettingsRepository _parserSettingsRepository;
        private readonly IParserRunnerFactory _parserRunnerFactory;
        private readonly ILogFileFinder _logFileFinder;
        private readonly IEnumerable<ILogFileResolver> _logFileResolvers;
        private readonly ID300LogConverter _d300LogConverter;

        public LogExtractionRunner(ILoggingChannelFactory loggingChannelFactory, IParserSettingsRepository parserSettingsRepository,
                                   IParserRunnerFactory parserRunnerFactory, ILogFileFinder logFileFinder,
                                   IEnumerable<ILogFileResolver> logFileResolvers, ID300LogConverter d300LogConverter)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(LogExtractionRunner));
            _parserSettingsRepository = parserSettingsRepository;
            _parserRunnerFactory = parserRunnerFactory;
            _logFileFinder = logFileFinder;
            _logFileResolvers = logFileResolvers;
            _d300LogConverter = d300LogConverter;
        }

        public bool RunWithConfig()
        {
            var settings = _parserSettingsRepository.Data;
            return RunWithPath(new[] { settings.HistoricalLogPath, settings.ApplicationLogPath });
        }

        /// <summary>
        /// Files older than the last parsed one are skipped; the last parsed one is parsed again,
        /// and the parser skips its lines already parsed. A failing file ends the run, so no later
        /// file moves the parsed position past it.
        /// </summary>
        public bool RunWithPath(IReadOnlyList<string> directories)
        {
            var settings = _parserSettingsRepository.Data;
            var isD300 = settings.DeviceType == D300E_DEVICE_TYPE;
            var logFiles = isD300 ? ConvertD300Protocols(directories, settings) : _logFileFinder.FindLogFiles(directories);
            // Resolvers are plug-ins named after their device type (EvoFileResolver, FluentFileResolver).
            var resolver = _logFileResolvers.FirstOrDefault(r => !string.IsNullOrEmpty(settings.DeviceType) &&
                                                                 r.GetType().Name.StartsWith(settings.DeviceType, StringComparison.OrdinalIgnoreCase));
            var parserRunner = _parserRunnerFactory.CreateParserRunner();
            var parsedPaths = new HashSet<string>();

            foreach (var logFile in logFiles.Where(l => l.Timestamp >= settings.TimeStampOfLastParsedLogFile).OrderBy(l => l.Timestamp))
            {
                var path = resolver?.ResolvePath(logFile.Path) ?? logFile.Path;
                // A current log and its finished file resolve to one path.
                if (!parsedPaths.Add(path))
                {
                    continue;
                }

                try
                {
                    ProcessCopy(parserRunner, path, logFile.Timestamp.Value);
                }
                catch (Exception exception)
                {
                    _loggingChannel.LogException(() => $"Parsing of log file {path} failed.", exception);
                    return true;
                }

                if (isD300)
                {
                    settings.TimeStampOfLastConvertedLogFile = logFile.Timestamp.Value;
                    _parserSettingsRepository.SaveChanges();
                }
            }

            return false;
        }

        private IReadOnlyList<LogFile> ConvertD300Protocols(IReadOnlyList<string> directories, IParserSettings settings)
        {
            var protocols = _d300LogConverter.GetD300Protocols(directories, settings.TimeStampOfLastConvertedLogFile);
            // Null when no protocol is newer than the last converted one.
            return protocols == null
                ? new List<LogFile>()
                : _d300LogConverter.ConvertD300ProtocolsToMapLogs(protocols, settings.TimeStampOfLastConvertedLogFile);
        }

        /// <summary>
        /// The copy leaves the instrument's file free while it is parsed.
        /// </summary>
        private static void ProcessCopy(IParserRunner parserRunner, string path, DateTime timestamp)
        {
            var copyRoot = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var copyPath = Path.Combine(Directory.CreateDirectory(Path.Combine(copyRoot, TEMP_FOLDER_NAME)).FullName, Path.GetFileName(path));
            try
            {
                File.Copy(path, copyPath);
                parserRunner.Process(copyPath, timestamp);
            }
            finally
            {
                Directory.Delete(copyRoot, true);
            }
        }
    }
}
