/*
 * Registers this reader's services as singletons. As a result, one message sender, with its single
 * delivery loop, and one message factory, with its logging channels, are shared by everything
 * resolved from that registry.
 */
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.IoT.Client.LiveData.Contracts;
using Garlario.IoT.Client.LiveData.WcfReader.Messages;
using Garlario.MAP.Contracts.Instrument;

namespace Garlario.IoT.Client.LiveData.WcfReader.Properties {
    class DiModule : IModule {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IWCFLiveMessageSender, WCFLiveMessageSender>();
            registry.RegisterSingleton<IWCFLiveMessagesFactory, WCFLiveMessagesFactory>();
            registry.RegisterSingleton<IInstrumentConnection, InstrumentConnection>();
            registry.RegisterSingleton<IFeedReader, WcfReader>();
        }
    }
}
