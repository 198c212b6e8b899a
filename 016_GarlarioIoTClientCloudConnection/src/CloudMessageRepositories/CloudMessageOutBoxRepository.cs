/*
 * Persists outgoing cloud messages in a compressed on-disk queue. All behaviour comes from
 * CloudMessageRepositoryBase. ICloudMessageOutBoxRepository picks the store folder name, and this
 * class names the logging channel.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.IoTHub.CloudMessageRepositories;

[ExcludeFromCodeCoverage]
public class CloudMessageOutBoxRepository : CloudMessageRepositoryBase<ICloudMessageOutBoxRepository, CloudMessageOutBoxRepository>, ICloudMessageOutBoxRepository
{
    /// <summary>
    /// The arguments are passed on in the base constructor's order: factory, logging, then
    /// configuration.
    /// </summary>
    public CloudMessageOutBoxRepository(IZippedRepositoryFactory zippedRepositoryFactory, IConfigurationManagementRepository configurationManagementRepository, ILoggingChannelFactory loggingChannelFactory) : base(zippedRepositoryFactory, loggingChannelFactory, configurationManagementRepository)
    {
    }
}
