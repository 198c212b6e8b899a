/*
 * Sends status messages to the IoT hub as RemoteUpdate messages and keeps unsent ones in the
 * status message repository. Before enqueueing, SendMessage fills a missing Id from the
 * notification repository, a missing InternalId with a new GUID and a missing UpdateTime with the
 * current UTC time. If the hub throws, the message is saved unless the caller opts out.
 * SendPendingMessages is the retry path: TrySend resends every stored message and deletes those
 * that went out, and while any remain, a timer repeats TrySend. A cancelled update also clears
 * pending update files and folders under the common application data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using MessageType = Garlario.IoT.Client.ConfigurationManagement.Contracts.MessageType;

namespace Garlario.IoT.Client.ConfigurationManagement
{
    /// <summary>
    /// Sends update status messages to the cloud as RemoteUpdate messages, keeps those that cannot
    /// be sent, and retries them on a timer.
    /// </summary>
    public class StatusMessagingService : IStatusMessagingService
    {
        private readonly INotificationMessageRepository _notificationMessageRepository;
        private readonly IStatusMessageRepository _statusMessageRepository;
        private readonly IIoTHub _ioTHub;
        private readonly ILoggingChannel _loggingChannel;

        public StatusMessagingService(INotificationMessageRepository notificationMessageRepository, IStatusMessageRepository statusMessageRepository, ILoggingChannelFactory channelFactory, IIoTHub ioTHub)
        {
            _notificationMessageRepository = notificationMessageRepository;
            _ioTHub = ioTHub;
            _statusMessageRepository = statusMessageRepository;
            _loggingChannel = channelFactory.CreateChannel(typeof(StatusMessagingService));
        }

        /// <summary>
        /// A status without Id answers the latest cloud message of its type (UPDATE_FEEDBACK answers
        /// UPDATE_CONFIGURATION). Returns whether the message was handed to the IoT hub.
        /// </summary>
        public bool SendMessage(IStatusMessage statusMessage, bool cancelUpdate = false, bool saveMessageIfFailsToSend = true)
        {
            if (string.IsNullOrEmpty(statusMessage.Id))
            {
                statusMessage.Id = _notificationMessageRepository.GetLastMessageIdForType(
                    statusMessage.MessageType == MessageType.UPDATE_FEEDBACK ? MessageType.UPDATE_CONFIGURATION : statusMessage.MessageType);
            }

            // Existing values are kept, so a retried message keeps its identity; DeleteMessages
            // and the duplicate check below both match on InternalId.
            statusMessage.InternalId = statusMessage.InternalId ?? Guid.NewGuid().ToString();
            // "o" is the round-trip ISO 8601 format, ending in Z for UTC; a retried message keeps
            // its first timestamp.
            statusMessage.UpdateTime = statusMessage.UpdateTime ?? DateTime.UtcNow.ToString("o");

            var sent = false;
            try
            {
                // Success here only means the hub accepted the message into its queue.
                _ioTHub.EnqueueMessageToSend(statusMessage, CloudConnection.Contracts.MessageType.RemoteUpdate);
                sent = true;
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot send status message " + statusMessage.Status, e);
                // A retried message is already in the repository.
                if (saveMessageIfFailsToSend && _statusMessageRepository.Messages.All(m => m.InternalId != statusMessage.InternalId))
                {
                    _statusMessageRepository.AddMessage(statusMessage);
                }
            }

            // Cleanup runs whether or not the send succeeded.
            if (cancelUpdate)
            {
                CancelUpdate();
            }

            return sent;
        }

        private static void CancelUpdate()
        {
            CleanupPendingUpdates();
        }

        /// <summary>
        /// Empties each folder but keeps the folder itself. Every file and subfolder delete is
        /// tried on its own, so one locked item does not stop the rest.
        /// </summary>
        private static void CleanupPendingUpdates()
        {
            // On a typical Windows install this is the ProgramData folder.
            var programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var dataStorePath = Path.Combine(programData, "Garlario\\DataStore");
            var iotInstallPath = Path.Combine(programData, "Garlario\\IoT Client");

            var pendingIotServiceUpdateFolders = new List<string>
            {
                Path.Combine(iotInstallPath, "Downloads"),
                Path.Combine(iotInstallPath, "Updates"),
                Path.Combine(iotInstallPath, @"Modules\Pending"),
                Path.Combine(dataStorePath, @"IoT-Client\IoT.Client.ConfigurationManagement.Contracts\IUpdateManager")
            };

            foreach (var updatesFolder in pendingIotServiceUpdateFolders)
            {
                if (Directory.Exists(updatesFolder))
                {
                    foreach (var file in Directory.GetFiles(updatesFolder))
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch
                        {
                            // ignored
                        }
                    }

                    foreach (var directory in Directory.GetDirectories(updatesFolder))
                    {
                        try
                        {
                            Directory.Delete(directory, true);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Send all pending messages. If it fails the messages remain in the pending list.
        /// </summary>
        public void SendPendingMessages()
        {
            // Nothing pending means no send and no timer.
            if (!_statusMessageRepository.Messages.Any())
            {
                return;
            }

            // The first attempt runs at once, on the caller's thread.
            if (TrySend())
            {
                return;
            }

            // Each call that still has messages left after the first attempt creates its own
            // timer.
            System.Timers.Timer retrySendTimer = new System.Timers.Timer();
            // AutoReset is left at its default of true, so the timer keeps firing until TrySend
            // reports the list is empty. Setting Enabled to false then stops it.
            retrySendTimer.Elapsed += (sender, args) => retrySendTimer.Enabled = !TrySend();
            // 8 hours is 28,800,000 milliseconds.
            retrySendTimer.Interval = TimeSpan.FromHours(8).TotalMilliseconds; // = 8h
            retrySendTimer.Enabled = true;
        }

        private bool TrySend()
        {
            if (!_statusMessageRepository.Messages.Any())
            {
                return true;
            }

            var sentItems = new System.Collections.Generic.List<IStatusMessage>();
            // Iterates a copy so the repository list can change during the loop without breaking
            // enumeration. Each call uses the default saveMessageIfFailsToSend, and the duplicate
            // check keeps already stored messages from being added twice.
            foreach (var statusMessage in _statusMessageRepository.Messages.ToList())
            {
                if (SendMessage(statusMessage))
                {
                    sentItems.Add(statusMessage);
                }
            }

            // Removes only the messages the hub accepted; failed ones stay for the next tick.
            _statusMessageRepository.DeleteMessages(sentItems);
            // True only when no messages remain.
            return !_statusMessageRepository.Messages.Any();
        }
    }
}
