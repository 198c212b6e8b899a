using System;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Services
{
    /// <summary>
    /// Service to Configure system files during uninstallation.
    /// </summary>
    internal class CleanUpService : ServiceBase, ICleanUpService
    {
        /// <summary>
        /// Each public method returns true or throws, except RemoveCloudMessageOutBoxRepositories,
        /// which can also return false.
        /// </summary>
        readonly IRemainingCloudMessageRepository _remainingCloudMessageRepository;
        readonly ILiveDataCloudMessageRepository _liveDataCloudMessageRepository;
        readonly ILoggingChannel _loggingChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="CleanUpService"/> class.
        /// </summary>
        /// <param name="loggingChannelFactory">Logging channel for messages.</param>
        /// <param name="repository">Associated repository.</param>
        /// <param name="remainingCloudMessageRepository">A cloud message repository.</param>
        /// <param name="liveDataCloudMessageRepository">A cloud message repository.</param>
        public CleanUpService(ILoggingChannelFactory loggingChannelFactory, IRepositoryHolder repository, 
            IRemainingCloudMessageRepository remainingCloudMessageRepository, ILiveDataCloudMessageRepository liveDataCloudMessageRepository) : base(repository)
        {
            _remainingCloudMessageRepository = remainingCloudMessageRepository;
            _liveDataCloudMessageRepository = liveDataCloudMessageRepository;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(CleanUpService));
        }

        /// <summary>
        /// Resetting the parser Settings to default.
        /// </summary>
        /// <returns>result if successful or not</returns> 
        public bool ResetParserSettingsToDefault()
        {
            try
            {
                // All six fields are changed in memory before the single save below; if a step
                // throws, nothing of the reset is saved.
                ParserSettingsRepository.Data.LastSendTimestamp = null;
                ParserSettingsRepository.Data.LastParsedTimestamp = null;
                ParserSettingsRepository.Data.TimeStampOfLastParsedLogFile = DateTime.MinValue;
                ParserSettingsRepository.Data.LastParsedMessageID = -1;
                ParserSettingsRepository.Data.LastContinuousTimestamp = null;
                ParserSettingsRepository.Data.TimeStampOfLastConvertedLogFile = DateTime.MinValue;
                ParserSettingsRepository?.SaveChanges();
            }
            catch (Exception e)
            {
                _loggingChannel?.LogException(() => "Unable to reset ParserSettings to default values", e);
                // Callers get only this message; the original exception is kept in the log, not as
                // an inner exception.
                throw new InvalidOperationException("Unable to reset ParserSettings to default values");
            }

            _loggingChannel.Log(() => "Successfully reset the parser settings to default values");

            // False is never returned; failure shows up as the exception above.
            return true;
        }

        /// <summary>
        /// remove the configuration file repository.
        /// </summary>
        /// <returns>result if successful or not</returns> 
        public bool RemoveConfigurationFileRepository()
        {
            try
            {
                // True is returned only after Delete completes; any exception from it becomes an
                // InvalidOperationException whose cause is only in the log.
                ConfigurationFileRepository.Delete();
                _loggingChannel.Log(() => "Successfully removed configuration file repository");

                return true;
            }
            catch (Exception e)
            {
                _loggingChannel?.LogException(() => "Unable to delete configuration file repository", e);
                throw new InvalidOperationException("Unable to delete configuration file repository");
            }
        }

        /// <summary>
        /// remove the Cloud message repository
        /// </summary>
        /// <returns>result if successful or not</returns> 
        public bool RemoveCloudMessageOutBoxRepositories()
        {
            // && stops at the first false, so the live-data repository is not reset when the
            // remaining-message repository reset returns false.
            return _remainingCloudMessageRepository.ResetRepository() && _liveDataCloudMessageRepository.ResetRepository();
        }
    }
}
