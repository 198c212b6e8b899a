/*
 * Moves RemoteUpdate messages from the cloud message store into the notification message
 * repository as soon as the service is built. It also lets callers look up, read and remove the
 * stored messages. The repository's Messages list is shared state: lookups read it directly, and
 * Remove edits it and then saves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using CloudMessageType = Garlario.IoT.Client.CloudConnection.Contracts.MessageType;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    /// <summary>
    /// Reads notification messages from the repository; it needs a cloud module named
    /// "RemoteUpdateModule" to exist. The RemoteUpdate messages that module keeps become
    /// notification messages: Id from the resource id, Type from the payload type (e.g.
    /// UPDATE_SOFTWARE) and the payload value as the URL field.
    /// </summary>
    public class NotificationMessagingService : INotificationMessagingService
    {
        private readonly INotificationMessageRepository _notificationMessageRepository;
        private readonly ICloudModule _remoteUpdateModule;
        private readonly ICloudMessageDataStore _cloudMessageDataStore;
        private readonly ILoggingChannel _loggingChannel;
        
        public NotificationMessagingService(INotificationMessageRepository notificationMessageRepository, ILoggingChannelFactory channelFactory, IEnumerable<ICloudModule> allCloudModules, ICloudMessageDataStore cloudMessageDataStore)
        {
            _notificationMessageRepository = notificationMessageRepository;
            _cloudMessageDataStore = cloudMessageDataStore;
            // First throws InvalidOperationException when no module has that exact name.
            _remoteUpdateModule = allCloudModules.First(x => x.NameOfModule.Equals("RemoteUpdateModule", StringComparison.InvariantCulture));
            _loggingChannel = channelFactory.CreateChannel(typeof(NotificationMessagingService));

            // Runs in the constructor, so pending remote updates are stored before any lookup.
            GetAndSaveMessagesFromCloud();
        }

        public void GetAndSaveMessagesFromCloud()
        {
            // The property updater and remote deployment modules keep their messages in the same
            // store, so only the RemoteUpdate messages are taken.
            var remoteUpdates = _remoteUpdateModule.GetMessagesForModule
                .Where(m => m.MessageType == CloudMessageType.RemoteUpdate.ToString()).ToList();
            // With nothing to move, the repository is neither changed nor saved.
            if (!remoteUpdates.Any())
            {
                return;
            }

            // AddMessages saves the repository. Only then are the cloud copies deleted, so a
            // message leaves the cloud store after being written locally.
            _notificationMessageRepository.AddMessages(remoteUpdates.Select(m => (INotificationMessage)new NotificationMessage
            {
                // Ids come from ResourceId, so the repository drops a resource it already holds.
                Id = m.Payload.ResourceId,
                Type = m.Payload.Type,
                Payload = new Dictionary<string, string> { ["URL"] = m.Payload.Value }
            }).ToList());

            // Every taken message is deleted from the cloud store, including ones the repository
            // skipped as duplicates.
            foreach (var remoteUpdate in remoteUpdates)
            {
                // Deleted under the ICloudModule type scope.
                _cloudMessageDataStore.DeleteMessageFromDataStore(remoteUpdate, typeof(ICloudModule));
                _loggingChannel.Log(() => $"Remote update {remoteUpdate.Payload.ResourceId} ({remoteUpdate.Payload.Type}) saved as notification message", Severity.Informational);
            }
        }

        /// <summary>
        /// Unlike the repository method of the same name, this takes the first match in list order,
        /// which is the oldest stored. It does not sort by id.
        /// </summary>
        public string GetMessageByTypeAndField(string type, string field)
        {
            var message = _notificationMessageRepository.Messages.FirstOrDefault(d => d.Type == type && d.Payload.ContainsKey(field));

            return message?.Payload.FirstOrDefault(f => f.Key == field).Value;
        }

        /// <summary>
        /// Takes the last match in list order, which is the most recently added of that type, not
        /// the highest id. Returns null if none.
        /// </summary>
        public INotificationMessage GetLastMessage(string type)
        {
            var message = _notificationMessageRepository.Messages.LastOrDefault(d => d.Type == type);
            return message;
        }

        /// <summary>
        /// The list is changed and saved at once. A message not in the list still causes a save.
        /// </summary>
        public void Remove(INotificationMessage message)
        {
            if (message == null)
            {
                return;
            }

            _notificationMessageRepository.Messages.Remove(message);
            _notificationMessageRepository.SaveChanges();
        }
    }
}
