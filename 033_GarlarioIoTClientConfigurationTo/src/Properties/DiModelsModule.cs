/*
 * Registers each model interface against its concrete class as a singleton. Every consumer of,
 * say, ICommunicationSettingsModel therefore shares one instance, and values retrieved on one
 * screen are visible on another.
 */
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.IoT.Client.ConfigurationTool.ViewModel;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.ConfigurationTool.Properties;

internal static class DiModelsModule
{
    internal static void Register(ITypeRegistry registry)
    {
        registry.RegisterSingleton<IMainModel, MainModel>();
        registry.RegisterSingleton<IAboutModel, AboutModel>();
        registry.RegisterSingleton<IStatusModel, StatusModel>();
        registry.RegisterSingleton<IUpdateModel, UpdateModel>();
        registry.RegisterSingleton<ISettingsModel, SettingsModel>();
        registry.RegisterSingleton<IObfuscationModel, ObfuscationModel>();
        registry.RegisterSingleton<ICommunicationSettingsModel, CommunicationSettingsModel>();
    }
}
