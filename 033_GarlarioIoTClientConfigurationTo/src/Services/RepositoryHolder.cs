/*
 * Implements the holder as a fixed set of references. The constructor stores each injected
 * repository in a get-only property, and nothing changes them afterwards. A null argument is
 * stored as is and surfaces only when a service reads that property.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.Parser.Contracts;

namespace Garlario.IoT.Client.ConfigurationTool.Services;

/// <summary>
/// /implements Repository holder class
/// </summary>
internal class RepositoryHolder : IRepositoryHolder
{
    public IParserSettingsRepository ParserSettingsRepository { get; }

    public IConfigurationFileRepository ConfigurationFileRepository { get; }

    public ISetupConfigurationRepository SetupConfigurationRepository { get; }

    public IConnectionSettingsRepository ConnectionSettingsRepository { get; }

    public IConfigurationManagementRepository ConfigurationManagementRepository { get; }

    public IObfuscationConfigurationRepository ObfuscationConfigurationRepository { get; }

    /// <summary>
    /// Instantiates this class
    /// </summary>
    public RepositoryHolder(
        IParserSettingsRepository parserSettingsRepository,
        IConfigurationFileRepository configurationFileRepository,
        ISetupConfigurationRepository setupConfigurationRepository,
        IConnectionSettingsRepository connectionSettingsRepository,
        IConfigurationManagementRepository configurationManagementRepository,
        IObfuscationConfigurationRepository obfuscationConfigurationRepository)
    {
        // Each parameter maps one-to-one onto the property of the same interface type. A caller
        // that constructs the holder directly must keep the parameter order.
        ParserSettingsRepository = parserSettingsRepository;
        ConfigurationFileRepository = configurationFileRepository;
        SetupConfigurationRepository = setupConfigurationRepository;
        ConnectionSettingsRepository = connectionSettingsRepository;
        ConfigurationManagementRepository = configurationManagementRepository;
        ObfuscationConfigurationRepository = obfuscationConfigurationRepository;
    }
}
