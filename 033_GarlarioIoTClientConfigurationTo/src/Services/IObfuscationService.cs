using System.Collections.Generic;
using Garlario.IoT.Client.Parser.Contracts;

namespace Garlario.IoT.Client.ConfigurationTool.Services
{
    /// <summary>
    /// Save takes the enabled flag together with the whole map in one call.
    /// </summary>
    public interface IObfuscationService: IService
    {
        Dictionary<string, ObfuscationConfigurationProperty> RetrieveObfuscationConfiguration();
        bool SaveObfuscationConfiguration(bool isObfuscationEnabled, IDictionary<string, ObfuscationConfigurationProperty> obfuscations);
    }
}
