using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    /// <summary>
    /// CheckConnection always reports true; the injected client, settings and logger are not used
    /// by the shown members.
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

        public bool CheckConnection()
        {
            return true;
        }
    }
}
