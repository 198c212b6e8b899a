using System;
using System.Collections.Generic;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    /// <summary>
    /// Reads notification messages from the repository; it needs a cloud module named
    /// "RemoteUpdateModule" to exist.
    /// </summary>
    public class NotificationMessagingService : INotificationMessagingService
    {
        private readonly INotificationMessageRepository _notificationMessageRepository;
        private readonly ICloudModule _remoteUpdateModule;
        private readonly ILoggingChannel _loginChannel;
        
        public NotificationMessagingService(INotificationMessageRepository notificationMessageRepository, ILoggingChannelFactory channelFactory, IEnumerable<ICloudModule> allCloudModules)
        {
            _notificationMessageRepository = notificationMessageRepository;
            // First throws here if no module has exactly that name, so construction fails.
            _remoteUpdateModule = allCloudModules.First(x => x.NameOfModule.Equals("RemoteUpdateModule", StringComparison.InvariantCulture));
            _loginChannel = channelFactory.CreateChannel(typeof(NotificationMessagingService));

            GetAndSaveMessagesFromCloud();
        }

        public void GetAndSaveMessagesFromCloud()
        {
        }

        public string GetMessageByTypeAndField(string type, string field)
        {
            // Unlike the repository's version, this takes the first match in list order, not the
            // highest Id.
            var message = _notificationMessageRepository.Messages.FirstOrDefault(d => d.Type == type && d.Payload.ContainsKey(field));

            return message?.Payload.FirstOrDefault(f => f.Key == field).Value;
        }

        public INotificationMessage GetLastMessage(string type)
        {
            // Picks the last match by list position, which follows insertion order rather than Id.
            var message = _notificationMessageRepository.Messages.LastOrDefault(d => d.Type == type);
            return message;
        }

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
