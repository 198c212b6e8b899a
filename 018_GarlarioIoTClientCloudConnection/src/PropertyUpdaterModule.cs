/*
 * Filters incoming internal messages down to property updates, saves them in a shared cloud
 * message store and reads them back from it. Building the module also makes the injected handler
 * start listening for property update cloud messages. Every store call passes typeof(ICloudModule)
 * rather than this class's type, so persisting and reading use the same key.
 */
using System.Collections.Generic;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.PropertyUpdater
{
    public class PropertyUpdaterModule : ICloudModule, System.IDisposable
    {
        private bool _alreadyDisposed;
        private readonly ILoggingChannel _loggingChannel;
        private readonly ICloudMessageDataStore _cloudMessageDataStore;

        public PropertyUpdaterModule(ILoggingChannelFactory loggingChannelFactory,
            ICloudMessageDataStore cloudMessageDataStore,
            IPropertyUpdateMessageHandler propertyUpdateMessageHandler)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(PropertyUpdaterModule));
            _cloudMessageDataStore = cloudMessageDataStore;
            propertyUpdateMessageHandler.ListenPropertyUpdateCloudMessages();
        }

        public string NameOfModule => nameof(PropertyUpdaterModule);

        public bool ModuleIsActive => true;

        public bool PersistMessages(IEnumerable<InternalMessage> messages)
        {
            // Null or empty input returns false and leaves the store untouched.
            if (messages == null || !messages.Any())
            {
                _loggingChannel.Log(() => "No messages to persist.", Severity.Debug);
                return false;
            }

            foreach (var message in messages.ToList())
            {
                // The message is added only when the store reports it could not update it, so a
                // message the store can update is not added a second time.
                if (!_cloudMessageDataStore.UpdateMessageIfPossible(message, typeof(ICloudModule)))
                {
                    _cloudMessageDataStore.AddMessageToDataStore(message, typeof(ICloudModule));
                }
                _loggingChannel.Log(() => $"Successfully persisted property update message for {message.MessageType}", Severity.Debug);
            }

            return true;
        }

        public IEnumerable<InternalMessage> Validate(IEnumerable<InternalMessage> messages)
        {
            // Matching uses exact, case-sensitive string equality with the enum member's name.
            var foundMessages = messages.Where(x => x.MessageType == MessageType.PropertyUpdate.ToString()).ToList();

            if (foundMessages.Any())
            {
                return foundMessages;
            }

            _loggingChannel.Log(() => "No relevant messages for PropertyUpdater Module", Severity.Debug);
            // Returns an empty list rather than null when nothing matches.
            return new List<InternalMessage>();
        }

        /// <summary>
        /// Queries the store again on every access.
        /// </summary>
        public IList<InternalMessage> GetMessagesForModule => _cloudMessageDataStore.GetMessagesFromDataStore(typeof(ICloudModule));

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls and calls with disposing false do nothing; a first call only sets the
            // flag.
            if (_alreadyDisposed || !disposing) return;

            _alreadyDisposed = true;
        }
    }
}
