using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.Logging;

namespace Garlario.MAP.Services.Properties
{
    /// <summary>
    /// The framework services the plug-ins import; their configurations are registered as
    /// instances by the host program.
    /// </summary>
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<ILoggingChannelFactory, LoggingChannelFactory>();
            registry.RegisterSingleton<IDataStore, FileDataStore>();
        }
    }
}
