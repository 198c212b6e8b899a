/*
 * Parses one log file. The extractor reads the file into log elements, those elements are put into
 * a list, and the list is passed with the caller's timestamp to a ParserManager that the runner
 * creates once in its constructor.
 */
using System;
using System.Linq;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.IoT.Client.Parser.GenericParser;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.Parser
{
    internal class ParserRunner : IParserRunner
    {
        private readonly ILogElementExtractor _logElementExtractor;
        private readonly ParserManager _parserManager;

        public ParserRunner(IDataStore dataStore, ILoggingChannelFactory loggingChannelFactory, IParserSettingsRepository parserSettingsRepository,
                            IConfigurationFileRepository configurationFileRepository,
                            IObfuscationConfiguration obfuscationConfiguration, ILogElementExtractor logElementExtractor, IParserStatusHandler parserStatusHandler,
            IIoTHub iotHub)
        {
            _logElementExtractor = logElementExtractor;
            // The manager is built once and reused by every Process call on this runner, so
            // whatever it keeps carries over from one file to the next.
            _parserManager = new ParserManager(dataStore, loggingChannelFactory, parserSettingsRepository, configurationFileRepository, obfuscationConfiguration, parserStatusHandler, iotHub);
        }

        public void Process(string currentLogfile, DateTime timestamp)
        {
            var elements = _logElementExtractor.GetLogElements(currentLogfile);
            // ToList gives the manager a fixed list; if the extractor enumerates lazily, the file
            // is actually read at this point.
            _parserManager.ParseLogLines(elements.ToList(), timestamp);
        }
    }
}
