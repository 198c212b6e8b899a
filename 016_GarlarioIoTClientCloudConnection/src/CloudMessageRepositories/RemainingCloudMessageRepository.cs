/*
 * Keeps the remaining cloud messages in a compressed on-disk queue. All behaviour is inherited
 * from CloudMessageRepositoryBase. The interface type parameter names the store folder, and the
 * class names the log channel.
 */
using System.Diagnostics.CodeAnalysis;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.IoTHub.CloudMessageRepositories;

[ExcludeFromCodeCoverage]
public class RemainingCloudMessageRepository : CloudMessageRepositoryBase<IRemainingCloudMessageRepository, RemainingCloudMessageRepository>,IRemainingCloudMessageRepository
{
    /// <summary>
    /// The arguments are reordered into the base constructor's order: factory, logging, then
    /// configuration.
    /// </summary>
    public RemainingCloudMessageRepository(IZippedRepositoryFactory zippedRepositoryFactory, IConfigurationManagementRepository configurationManagementRepository, ILoggingChannelFactory loggingChannelFactory) : base(zippedRepositoryFactory,loggingChannelFactory, configurationManagementRepository)
    {
    }
}
