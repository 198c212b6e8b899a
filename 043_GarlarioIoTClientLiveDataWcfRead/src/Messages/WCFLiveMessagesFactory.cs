/*
 * Creates each IWCFLiveMessage with the feeds and a logging channel held by the factory, so
 * callers pass only the data. The constructor makes one logging channel per message class, keyed
 * by that class's type. Every message of a kind shares that channel, and all messages share the
 * two feeds. PublishTELDARA alone receives the message feed; every other message gets the system
 * status feed.
 */
using Garlario.IoT.Client.LiveData.WcfReader.SystemAdapter;
using Garlario.MAP.Contracts.Application.LiveData;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.LiveData.WcfReader.Messages
{
    internal class WCFLiveMessagesFactory : IWCFLiveMessagesFactory
    {
        private readonly ISystemStatusFeed _systemStatusFeed;
        private readonly IMessageFeed _messageFeed;
        private readonly ILoggingChannel _publishTELDARAMessageLoggingChannel;
        private readonly ILoggingChannel _publishJobMessageLoggingChannel;
        private readonly ILoggingChannel _publishMessageMessageLoggingChannel;
        private readonly ILoggingChannel _publishUserMessageLoggingChannel;
        private readonly ILoggingChannel _publishRunMessageLoggingChannel;
        private readonly ILoggingChannel _publishSystemStateLoggingChannel;

        public WCFLiveMessagesFactory(ISystemStatusFeed systemStatusFeed, IMessageFeed messageFeed, ILoggingChannelFactory loggingChannelFactory)
        {
            ILoggingChannelFactory factory = loggingChannelFactory;
            _systemStatusFeed = systemStatusFeed;
            _messageFeed = messageFeed;

            // All six channels are created once, here, so creating messages later makes no further
            // calls to the logging factory.
            _publishTELDARAMessageLoggingChannel = factory.CreateChannel(typeof(PublishTELDARA));
            _publishJobMessageLoggingChannel = factory.CreateChannel(typeof(PublishJob));
            _publishMessageMessageLoggingChannel = factory.CreateChannel(typeof(PublishMessage));
            _publishUserMessageLoggingChannel = factory.CreateChannel(typeof(PublishUser));
            _publishRunMessageLoggingChannel = factory.CreateChannel(typeof(PublishRun));
            _publishSystemStateLoggingChannel = factory.CreateChannel(typeof(PublishSystemState));
        }

        /// <summary>
        /// Each Create method only builds a new object; nothing is published until the caller
        /// invokes Send on it.
        /// </summary>
        public IWCFLiveMessage CreatePublishTELDARA(TELDARAMessage newMessage)
        {
            return new PublishTELDARA(newMessage, _messageFeed, _publishTELDARAMessageLoggingChannel);
        }

        public IWCFLiveMessage CreatePublishJob(Job changedJob)
        {
            return new PublishJob(changedJob, _systemStatusFeed, _publishJobMessageLoggingChannel);
        }

        public IWCFLiveMessage CreatePublishMessage(Message newMessage)
        {
            return new PublishMessage(newMessage, _systemStatusFeed, _publishMessageMessageLoggingChannel);
        }

        public IWCFLiveMessage CreatePublishRun(Run changedRun, string deviceType)
        {
            // deviceType is stored, not checked; PublishRun compares it with "EVO" only when Send
            // runs.
            return new PublishRun(changedRun, deviceType, _systemStatusFeed, _publishRunMessageLoggingChannel);
        }

        public IWCFLiveMessage CreatePublishUser(string newUserName)
        {
            return new PublishUser(newUserName, _systemStatusFeed, _publishUserMessageLoggingChannel);
        }

        public IWCFLiveMessage CreateSystemState(Garlario.MAP.Contracts.Application.LiveData.SystemState systemState)
        {
            return new PublishSystemState(systemState, _systemStatusFeed, _publishSystemStateLoggingChannel);
        }
    }
}
