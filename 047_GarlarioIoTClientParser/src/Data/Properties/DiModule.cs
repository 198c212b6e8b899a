/*
 * Registers the three data-store repositories as singletons. Each interface resolves to one shared
 * instance, so all consumers see the same loaded settings and in-memory Data.
 */
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.Parser.Data.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IConfigurationFileRepository, ConfigurationFileRepository>();
            registry.RegisterSingleton<IObfuscationConfigurationRepository, ObfuscationConfigurationRepository>();
            registry.RegisterSingleton<IParserSettingsRepository, ParserSettingsRepository>();
        }
    }
}
