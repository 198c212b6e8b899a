namespace Garlario.IoT.Client.Parser.Contracts
{
    using System.Collections.Generic;

    public interface IObfuscationConfigurationRepository
    {
        IObfuscationConfiguration Data { get; set; }

        void SaveConfiguration();

        /// <summary>
        /// Replaces the current configuration with the given switch and properties.
        /// </summary>
        void SetConfiguration(bool isObfuscationEnabled, List<ObfuscationConfigurationProperty> properties);
    }
}
