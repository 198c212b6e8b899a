/*
 * Registers each view model against its own concrete type rather than an interface. They are
 * therefore resolved by class, and each one is a single shared instance that keeps its state for
 * as long as the container lives.
 */
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.IoT.Client.ConfigurationTool.ViewModel;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.ConfigurationTool.Properties;

internal static class DiViewModelsModule
{
    internal static void Register(ITypeRegistry registry)
    {
        registry.RegisterSingleton<MainViewModel, MainViewModel>();
        registry.RegisterSingleton<AboutViewModel, AboutViewModel>();
        registry.RegisterSingleton<StatusViewModel, StatusViewModel>();
        registry.RegisterSingleton<UpdateViewModel, UpdateViewModel>();
        registry.RegisterSingleton<SettingsViewModel, SettingsViewModel>();
        registry.RegisterSingleton<ObfuscationViewModel, ObfuscationViewModel>();
        registry.RegisterSingleton<CommunicationSettingsViewModel, CommunicationSettingsViewModel>();
    }
}
