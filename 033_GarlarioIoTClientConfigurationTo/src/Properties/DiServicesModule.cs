/*
 * Registers each service interface against one concrete class as a singleton. For example, the
 * ICommunicationSettingsService injected into CommunicationSettingsModel is this shared instance,
 * and every model that depends on a service receives the same object.
 */
using Garlario.IoT.Client.ConfigurationTool.Model;
using Garlario.IoT.Client.ConfigurationTool.Services;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.ConfigurationTool.Properties;

internal static class DiServicesModule
{
    internal static void Register(ITypeRegistry registry)
    {
        registry.RegisterSingleton<IUrlConnectionVerifier, UrlConnectionVerifier>();
        registry.RegisterSingleton<IStatusService, StatusService>();
        registry.RegisterSingleton<ICleanUpService, CleanUpService>();
        registry.RegisterSingleton<ISettingsService, SettingsService>();
        registry.RegisterSingleton<IObfuscationService, ObfuscationService>();
        registry.RegisterSingleton<ICommunicationSettingsService, CommunicationSettingsService>();
        registry.RegisterSingleton<IInstrumentRegistrationService, InstrumentRegistrationService>();
    }
}
