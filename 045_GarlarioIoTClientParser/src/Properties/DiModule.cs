/*
 * Registers the parser's services with the dependency-injection registry. Each interface is bound
 * as a singleton to one implementation, so every consumer that resolves one of these interfaces
 * gets the same shared instance.
 */
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.IoT.Client.Parser.GenericParser;
using Garlario.IoT.Client.Parser.LogExtractors.Service;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Parser.Properties
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IClientModule, ParserModule>();
            registry.RegisterSingleton<ILogExtractionRunner, LogExtractionRunner>();
            // LogFileFinder keeps only static fields, so one shared instance can serve all
            // callers.
            registry.RegisterSingleton<ILogFileFinder, LogFileFinder>();
            registry.RegisterSingleton<ILogElementExtractor, LogElementExtractor>();
            registry.RegisterSingleton<IParserRunnerFactory, ParserRunnerFactory>();
            registry.RegisterSingleton<IOldTemporaryLogFileRemover, OldTemporaryLogFileRemover>();
            // The constructor is internal, so it is named here.
            registry.RegisterSingleton<IParserStatusHandler, ParserStatusHandler>(() => new ParserStatusHandler(Argument.Of<IDataStore>(), Argument.Of<ILoggingChannelFactory>()));
        }
    }
}
