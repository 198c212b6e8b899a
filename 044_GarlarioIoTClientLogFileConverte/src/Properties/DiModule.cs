/*
 * Registers the D300 path provider and log converter as singletons, so each resolves to one shared
 * instance.
 */
namespace Garlario.IoT.Client.LogFileConverter.Properties
{
    using Garlario.MAP.Contracts.Services.DependencyInjection;

    /// <summary>
    /// Registers the dependency injection for the D300 log converter.
    /// </summary>
    internal class DiModule : IModule
    {
        /// <inheritdoc />
        public void Register(ITypeRegistry registry)
        {
            // The converter registration below takes this provider as its second constructor
            // argument.
            registry.RegisterSingleton<ID300TargetPathProvider, D300TargetPathProvider>();
            // A factory builds the converter from a logging channel factory and the path provider,
            // both supplied through Argument.Of.
            registry.RegisterSingleton<ID300LogConverter, D300LogConverter>(() => new D300LogConverter(Argument.Of<Garlario.MAP.Contracts.Services.Logging.ILoggingChannelFactory>(), Argument.Of<ID300TargetPathProvider>()));
        }
    }
}
