using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.IoT.Client.ConfigurationTool.Services;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.ConfigurationTool.Properties;

/// <summary>
/// Root module that registers the holders, services, models and view models through their own
/// modules, then the restarter, all as singletons.
/// </summary>
internal class DiModule : IModule
{
    public void Register(ITypeRegistry registry)
    {
        RegisterHolders(registry);
        DiServicesModule.Register(registry);
        DiModelsModule.Register(registry);
        DiViewModelsModule.Register(registry);
        registry.RegisterSingleton<IRestarter, IoTRestarter>();
    }

    /// <summary>
    /// The holder interfaces are registered here as single shared instances alongside the modules.
    /// </summary>
    private static void RegisterHolders(ITypeRegistry registry)
    {
        registry.RegisterSingleton<IModelHolder, ModelHolder>();
        registry.RegisterSingleton<IServiceHolder, ServiceHolder>();
        registry.RegisterSingleton<IRepositoryHolder, RepositoryHolder>();
    }
}
