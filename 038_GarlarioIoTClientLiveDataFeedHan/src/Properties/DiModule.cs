/*
 * Registers the three live-data feed handlers as singletons, so every consumer of a feed interface
 * shares one instance and the system-status handler's change-detection fields persist across
 * callers.
 */
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoT.Client.LiveData.FeedHandler.Properties
{
    internal class DiModule : IModule
    {
        #region Methods
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<ISystemStatusFeed, SystemStatusFeedHandler>();
            registry.RegisterSingleton<IInstrumentInfoFeed, InstrumentInfoFeedHandler>();
            registry.RegisterSingleton<IMessageFeed, MessageFeedHandler>();
        }
        #endregion
    }
}
