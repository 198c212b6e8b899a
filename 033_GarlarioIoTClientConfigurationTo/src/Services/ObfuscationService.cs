using Garlario.IoT.Client.Common;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Services;

/// <summary>
/// Stores all obfuscation configuration from UI to Configuration repository
/// </summary>
internal class ObfuscationService : ServiceBase, IObfuscationService
{
    private readonly ILoggingChannel _loggingChannel;

    public ObfuscationService(ILoggingChannelFactory loggingChannelFactory, IRepositoryHolder repository)
        : base(repository)
    {
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ObfuscationService));
    }

    /// <summary>
    /// Retrieves obfuscation configuration from repository
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, ObfuscationConfigurationProperty> RetrieveObfuscationConfiguration()
    {
        // ToDictionary throws if two stored properties share a Name, so stored names must be
        // unique; nothing here catches that.
        var result = ObfuscationConfigurationRepository.Data.Properties.ToDictionary(property => property.Name);
        _loggingChannel.Log(() => $"Successfully read obfuscation configuration <{result.Count}> from repository .");
        return result;
    }

    /// <summary>
    /// Saves obfuscation configuration to repository
    /// </summary>
    /// <param name="isObfuscationEnabled"></param>
    /// <param name="obfuscations"></param>
    /// <returns></returns>
    public bool SaveObfuscationConfiguration(
        bool isObfuscationEnabled,
        IDictionary<string, ObfuscationConfigurationProperty> obfuscations)
    {
        try
        {
            // The dictionary key, not the Name inside each value, becomes the saved Name.
            // Replacements are copied into new entries built from each pair's Key and Value.
            var configuration = obfuscations.Select(obfuscation => new ObfuscationConfigurationProperty
            {
                Name = obfuscation.Key,
                Mask = obfuscation.Value.Mask,
                ObfuscationMode = obfuscation.Value.ObfuscationMode,
                Replacements = obfuscation.Value.Replacements.Select(replacement =>
                    new ObfuscationConfigurationPropertyEntry
                    {
                        Key = replacement.Key,
                        Value = replacement.Value
                    }).ToArray()
            }).ToList();

            // SetConfiguration comes before SaveConfiguration so that the persisted data includes
            // the new list and flag.
            ObfuscationConfigurationRepository.SetConfiguration(isObfuscationEnabled, configuration);
            ObfuscationConfigurationRepository.SaveConfiguration();

            _loggingChannel.Log(() => $"Successfully saved obfuscation configuration into repository .");
            return true;
        }
        catch (Exception ex)
        {
            // The caught exception is only logged. The thrown InvalidOperationException carries no
            // inner exception, so callers see only the fixed message.
            _loggingChannel.LogException(() => $"Cannot write Obfuscation Configuration", ex);
            throw new
            InvalidOperationException($"Cannot write Obfuscation Configuration");
        }
    }
}
