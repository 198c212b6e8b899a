/*
 * Registers FluentFileResolver as the singleton ILogFileResolver; the resolver keeps no fields, so
 * sharing one instance carries no state between calls.
 */
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.IoT.Client.Parser.LogExtractors.Service;

namespace Garlario.IoT.Client.Parser.LogExtractors.Fluent.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<ILogFileResolver, FluentFileResolver>();
        }
    }
}
