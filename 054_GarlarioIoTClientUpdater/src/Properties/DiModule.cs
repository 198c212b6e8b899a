/*
 * Registers each version fix as a singleton under the single IVersionFix contract. A consumer that
 * resolves all IVersionFix implementations therefore receives these nine fixes, each as one shared
 * instance.
 */
using Garlario.IoT.Client.Updater.Versions;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.Updater.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IVersionFix, QcDataPathFix>();
            registry.RegisterSingleton<IVersionFix, FluentHardwarePathFix>();
            registry.RegisterSingleton<IVersionFix, VersionFixFrom24>();
            registry.RegisterSingleton<IVersionFix, VersionFixObfuscationSettingsRemovedByInstaller>();
            registry.RegisterSingleton<IVersionFix, CustomSslCertificateDefaultValueFix>();
            registry.RegisterSingleton<IVersionFix, CloudMessageOutBoxRepositoryFix>();
            registry.RegisterSingleton<IVersionFix, InvalidDefaultLogPathFix>();
            registry.RegisterSingleton<IVersionFix, Sha512DefinitionFileFix>();
            registry.RegisterSingleton<IVersionFix, InstrumentRegistrationViaOrgManagementFix>();
        }
    }
}
