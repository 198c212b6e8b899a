/*
 * Registers the remote-deployment module's services with the dependency-injection registry,
 * binding each interface to one implementation as a singleton. Six classes are registered against
 * IValidator: the instrument type, disk space, architecture, manifest, dependency and file
 * validators. How several registrations of one interface are resolved is decided by the registry.
 * The module also binds the cloud module itself, its settings and their repository, message
 * handling, downloading, installation, verification, version checking and the RSA provider
 * factory.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Factorys;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Installation;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Repositories;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IVerifyService, VerifyService>();
            registry.RegisterSingleton<ICloudModule, RemoteDeploymentModule>();
            registry.RegisterSingleton<IMessageValidator, MessageValidator>();
            registry.RegisterSingleton<IDownloadPath, DownloadPath>();
            registry.RegisterSingleton<ICleanupService, CleanupService>();
            // IValidator is registered five times in a row here and once more for FileValidator
            // further down, so six implementations share this interface.
            registry.RegisterSingleton<IValidator, InstrumentTypeValidator>();
            registry.RegisterSingleton<IValidator, DiskSpaceValidator>();
            registry.RegisterSingleton<IValidator, ArchitectureValidator>();
            registry.RegisterSingleton<IValidator, ManifestValidator>();
            registry.RegisterSingleton<IValidator, DependencyValidator>();
            registry.RegisterSingleton<IPublicKeyProvider, PublicKeyProvider>();
            registry.RegisterSingleton<IInstaller, Installer>();
            registry.RegisterSingleton<IValidationResult, ValidationResult>();
            registry.RegisterSingleton<IDownloadedMessageHandler, DownloadedMessageHandler>();
            registry.RegisterSingleton<IMessageSender, MessageSender>();
            registry.RegisterSingleton<IPendingMessageHandler, PendingMessageHandler>();
            registry.RegisterSingleton<IValidator, FileValidator>();
            registry.RegisterSingleton<IDdpFileExtractor, DdpFileExtractor>();
            registry.RegisterSingleton<IVersionCheck, VersionCheck>();
            registry.RegisterSingleton<ICloudModuleSettings, CloudModuleSettings>();
            registry.RegisterSingleton<ICloudModuleSettingsRepository, CloudModuleSettingsRepository>();
            registry.RegisterSingleton<IModuleMessageHandler, ModuleMessageHandler>();
            registry.RegisterSingleton<IRsaCryptoServiceProviderFactory, RsaCryptoServiceProviderFactory>();
            registry.RegisterSingleton<IDownloader, InternalRemoteDeploymentDownloadHandler>();
        }
    }
}
