/*
 * Registers the Evo resolver as one shared ILogFileResolver, so its constructor and logging
 * channel run once.
 */
using Garlario.IoT.Client.Parser.LogExtractors.Service;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.Parser.LogExtractors.Evo.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry) => registry.RegisterSingleton<ILogFileResolver, EvoFileResolver>();
    }
}
