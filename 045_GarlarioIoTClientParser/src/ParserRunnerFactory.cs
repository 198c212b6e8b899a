using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.IoT.Client.Parser.GenericParser;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Parser
{
    internal class ParserRunnerFactory : IParserRunnerFactory
    {
        private readonly IDataStore _dataStore;
        private readonly ILoggingChannelFactory _loggingChannelFactory;
        private readonly IParserSettingsRepository _parserSettingsRepository;
        private readonly IConfigurationFileRepository _configurationFileRepository;
        /// <summary>
        /// The repository itself is stored instead of its Data, so the read is deferred until each
        /// runner is created.
        /// </summary>
        private readonly IObfuscationConfigurationRepository _obfuscationConfigurationRepository;
        private readonly ILogElementExtractor _logElementExtractor;
        private readonly IParserStatusHandler _parserStatusHandler;
        private readonly IIoTHub _iotHub;

        public ParserRunnerFactory(IDataStore dataStore, ILoggingChannelFactory loggingChannelFactory, IParserSettingsRepository parserSettingsRepository,
                                   IConfigurationFileRepository configurationFileRepository,
                                   IObfuscationConfigurationRepository obfuscationConfigurationRepository, ILogElementExtractor logElementExtractor, IParserStatusHandler parserStatusHandler, IIoTHub iotHub)
        {
            _dataStore = dataStore;
            _loggingChannelFactory = loggingChannelFactory;
            _parserSettingsRepository = parserSettingsRepository;
            _configurationFileRepository = configurationFileRepository;
            _obfuscationConfigurationRepository = obfuscationConfigurationRepository;
            _logElementExtractor = logElementExtractor;
            _parserStatusHandler = parserStatusHandler;
            _iotHub = iotHub;
        }


        /// <summary>
        /// Each call makes a new runner, and with it a new ParserManager, so no parsing state is
        /// shared between runners.
        /// </summary>
        public IParserRunner CreateParserRunner() =>
            new ParserRunner(_dataStore, _loggingChannelFactory, _parserSettingsRepository, _configurationFileRepository,
                             _obfuscationConfigurationRepository.Data, _logElementExtractor, _parserStatusHandler, _iotHub);
    }
}
