using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.ShutdownCaller.Properties
{
    /// <summary>
    /// Registers the caller for the tray and the configuration tool, and the listener that the
    /// client host starts with its other client modules.
    /// </summary>
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<ICleanupCallerClient, CleanupCallerClient>();
            registry.RegisterSingleton<IClientModule, ShutdownListener>();
        }
    }
}
