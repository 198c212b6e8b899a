/*
 * Registers AdditionalLogWriter with the dependency injection type registry as the one shared
 * instance behind IAdditionalLogWriter.
 */
using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.Common.AdditionalLogWriter.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IAdditionalLogWriter, AdditionalLogWriter>();
        }
    }
}
