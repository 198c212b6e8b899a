/*
 * Registers the update module's services as singletons, so the downloader, updater, client module
 * and notificator are shared instances. FileProcessor is built by a factory that passes only the
 * logging channel factory to its constructor.
 */
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using FileProcessor = Garlario.IoT.Client.Updater.FileProcessor;

namespace Garlario.IoT.Client.UpdateModule.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IDownloader, HttpDownloader>();
            registry.RegisterSingleton<IParserParametersUpdater, ParserParametersUpdater>();
            registry.RegisterSingleton<IClientModule, Garlario.IoT.Client.UpdateModule.UpdateModule>();
            registry.RegisterSingleton<IUpdateNotificator, UpdateNotificator>();
            registry.RegisterSingleton<FileProcessor, FileProcessor>(() => new FileProcessor(Argument.Of<ILoggingChannelFactory>()));
        }
    }
}
