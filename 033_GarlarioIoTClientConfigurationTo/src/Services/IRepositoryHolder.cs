/*
 * Bundles the six repository interfaces the services need into one injectable dependency, so a
 * constructor takes a single holder instead of each repository. Every member is read-only.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.Parser.Contracts;

namespace Garlario.IoT.Client.ConfigurationTool.Services
{
    /// <summary>
    /// The repositories the services read and write, handed over as one dependency.
    /// </summary>
    public interface IRepositoryHolder
    {
        IParserSettingsRepository ParserSettingsRepository { get; }
        IConfigurationFileRepository ConfigurationFileRepository { get; }
        ISetupConfigurationRepository SetupConfigurationRepository { get; }
        IConnectionSettingsRepository ConnectionSettingsRepository { get; }
        IConfigurationManagementRepository ConfigurationManagementRepository { get; }
        IObfuscationConfigurationRepository ObfuscationConfigurationRepository { get; }
    }
}
