/*
 * Registers the cloud connection's service implementations with the dependency injection registry,
 * binding each of the eleven contracts to its concrete class as a singleton.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.CloudConnection.Common.Properties
{
    internal class DiModule : IModule
    {
        /// <summary>
        /// ZippedRepository&lt;T&gt; is not registered here; repositories are created through the
        /// registered ZippedRepositoryFactory with caller-supplied folder and limits.
        /// </summary>
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<ICloudMessageDataStore, CloudMessageDataStore>();
            registry.RegisterSingleton<IZippedRepositoryFactory, ZippedRepositoryFactory>();
            registry.RegisterSingleton<IWebProxyProvider, WebProxyProvider>();
            registry.RegisterSingleton<IJsonSerializerWrapper, JsonSerializerWrapper>();
            registry.RegisterSingleton<IDriveInfoFactory, DriveInfoFactory>();
            registry.RegisterSingleton<IDriveInfoWrapper, DriveInfoWrapper>();
            registry.RegisterSingleton<IZipFileUtility, ZipFileUtility>();
            registry.RegisterSingleton<IZipFileSettings, ZipFileSettings>();
            registry.RegisterSingleton<IZipFileSettingsRepository, ZipFileSettingsRepository>();
            registry.RegisterSingleton<IConnectionSettingsRepository, ConnectionSettingsRepository>();
            registry.RegisterSingleton<ICryptoService, CryptoService>();
        }
    }
}
