using System;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    /// <summary>
    /// Checks that the cloud service answers at the registration address, built from the
    /// connection settings as the instrument registration builds it.
    /// </summary>
    public class IpService : IIpService
    {
        private readonly IRestApiClient _restApiClient;
        private readonly IConnectionSettingsRepository _connectionSettingsRepository;
        private readonly ILoggingChannel _loggingChannel;

        public IpService(IRestApiClient restApiClient, IConnectionSettingsRepository connectionSettingsRepository, ILoggingChannelFactory channelFactory)
        {
            _restApiClient = restApiClient;
            _connectionSettingsRepository = connectionSettingsRepository;
            _loggingChannel = channelFactory.CreateChannel(typeof(IpService));
        }

        /// <summary>
        /// Any answer counts as a connection; no answer (or an address that cannot be built) is
        /// logged and gives false.
        /// </summary>
        public bool CheckConnection()
        {
            var settings = _connectionSettingsRepository.Data;
            var address = $"{settings.ServiceScheme}://{settings.GetHostname()}/{settings.RegisterInstrumentServiceUri}";
            try
            {
                using (_restApiClient.HttpDownload(address))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "No connection to the cloud service at " + address, e);
                return false;
            }
        }
    }
}
