using System;
using System.Collections.Generic;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteUpdate
{
    public sealed class RemoteUpdateModule: ICloudModule, IDisposable
    {
        #region Private Members

        /// <summary>
        /// The logging channel for logging to the IoT client.
        /// </summary>
        private readonly ILoggingChannel _loggingChannel;
        private readonly ICloudMessageDataStore _cloudMessageDataStore;

        #endregion

        #region .ctor

        /// <summary>
        /// Constructor for the <see cref="RemoteUpdateModule"/> class.
        /// </summary>
        /// <param name="loggingChannelFactory">The interface to be able to create the logging channel for the console application.</param>
        /// <param name="cloudMessageDataStore">Properties store with which the moudle should interact.</param>
        public RemoteUpdateModule(ILoggingChannelFactory loggingChannelFactory, ICloudMessageDataStore cloudMessageDataStore)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(RemoteUpdateModule));

            _cloudMessageDataStore = cloudMessageDataStore;
        }
        #endregion

        #region ICloudModule Implementation

        /// <summary>
        /// Gets the display name of the module.
        /// </summary>
        public string NameOfModule => nameof(RemoteUpdateModule);

        /// <summary>
        /// Gets a flag indicating whether the RemoteUpdate Module is active.
        /// </summary>
        public bool ModuleIsActive => true;
        
        public bool PersistMessages(IEnumerable<InternalMessage> messages)
        {
            // A null or empty sequence returns false before any store access; true means every
            // message was written.
            if (messages == null || !messages.Any())
            {
                _loggingChannel.Log(()=> "No messages to persist for RemoteUpdateModule", Severity.Debug);
                return false;
            }

            // Materialized once so the Any check above and the loop do not enumerate a lazy source
            // separately.
            var messagesToPersist = messages.ToList();
            foreach (var internalMessage in messagesToPersist)
            {
                // Try to update the newest message. If this fails, add a new message to datastore.
                if (!_cloudMessageDataStore.UpdateMessageIfPossible(internalMessage, typeof(ICloudModule)))
                {
                    _cloudMessageDataStore.AddMessageToDataStore(internalMessage, typeof(ICloudModule));
                }
                _loggingChannel.Log(() => $"Successfully persisted property update message for {internalMessage.MessageType}", Severity.Debug);
            }

            return true;
        }

        public IEnumerable<InternalMessage> Validate(IEnumerable<InternalMessage> messages)
        {
            // Matches on the enum's string name, so the MessageType text must equal it exactly,
            // case included; a null sequence throws here.
            var remoteUpdates = messages.Where(x => x.MessageType == MessageType.RemoteUpdate.ToString()).ToList();

            if (remoteUpdates.Any())
            {
                return remoteUpdates;
            }

            _loggingChannel.Log(() => "No relevant messages for RemoteUpdate Module", Severity.Debug);
            // Returns an empty list rather than null, so callers can enumerate the result without
            // a check.
            return new List<InternalMessage>();
        }

        /// <summary>
        /// Reads by typeof(ICloudModule), the same key used when persisting, so the stored messages
        /// come back here.
        /// </summary>
        public IList<InternalMessage> GetMessagesForModule => _cloudMessageDataStore.GetMessagesFromDataStore(typeof(ICloudModule));

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Performs no task. Just fulfills the IDisposable interface
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
