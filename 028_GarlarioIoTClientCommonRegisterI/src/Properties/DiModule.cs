using Garlario.IoT.Client.Common.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.Common.RegisterInstrument.Properties
{
    /// <summary>
    ///     The dependency injection module for this service.
    /// </summary>
    /// <remarks>
    ///    Do not remove or rename this type. Do not make this type static or sealed.
    /// </remarks>
    internal class DiModule : IModule
    {
        /// <inheritdoc />
        public void Register(ITypeRegistry registry)
        {
            // Registered as a singleton, so the store check, the default write and the load run
            // once per container, and ConfigFileException reflects only that first load.
            registry.RegisterSingleton<ISetupConfigurationRepository, SetupConfigurationRepository>();
        }
    }
}
