/*
 * Deletes downloaded remote deployment packages and their stored cloud messages. Each package
 * lives in the download folder as a folder named after its ResourceId plus a "<ResourceId>.ddp"
 * archive. Delete removes both from disk and only then drops the message from the ICloudModule
 * data store. Cleanup scans that store and runs Delete on messages marked FailedDeleted or older
 * than the store's lifetime.
 */
using System;
using System.IO;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal class CleanupService : ICleanupService
    {
        private readonly ICloudMessageDataStore _cloudMessageDataStore;
        private readonly ILoggingChannel _logging;
        private readonly string _downloadPath;

        public CleanupService(ILoggingChannelFactory loggingChannelFactory, ICloudMessageDataStore cloudMessageDataStore, IDownloadPath downloadPath)
        {
            _cloudMessageDataStore = cloudMessageDataStore;
            _logging = loggingChannelFactory.CreateChannel(typeof(CleanupService));
            _downloadPath = downloadPath.FolderPath;
        }

        /// <summary>
        /// Returns true when nothing is on disk, so a package that was never extracted counts as
        /// already cleaned up; in that case the archive and stored message are still removed.
        /// </summary>
        public bool Delete(InternalMessage internalMessage)
        {
            // The folder and archive names are both derived from ResourceId, matching the layout
            // that DdpFileExtractor extracts into.
            var packageFolderPath = Path.Combine(_downloadPath, internalMessage.Payload.ResourceId);
            try
            {
                if (Directory.Exists(packageFolderPath))
                    Directory.Delete(packageFolderPath, true);
                var archivePath = Path.Combine(_downloadPath, internalMessage.Payload.ResourceId + ".ddp");
                if (File.Exists(archivePath))
                    File.Delete(archivePath);
                _logging.Log(() => $"Downloaded package folder has been deleted {packageFolderPath}",
                    Severity.Debug);
                // This runs only after both disk deletions succeed. If either throws, the message
                // stays in the store and a later Cleanup call retries it.
                _cloudMessageDataStore.DeleteMessageFromDataStore(internalMessage, typeof(ICloudModule));
                return true;
            }
            catch (Exception ex)
            {
                _logging.LogException(() => $"Cannot delete downloaded package folder {packageFolderPath}", ex);
                return false;
            }
        }

        public void Cleanup()
        {
            // Today is midnight, so the age counts from the start of the current day. Example:
            // SendTime is day 2 at 15:00 and Today is day 10, giving an age of 7.375 days, which
            // is removed when MessageLifeTimeInDays is 7.
            var orphanedMessages = _cloudMessageDataStore.GetMessagesFromDataStore(typeof(ICloudModule))
                .Where(d =>
                    d.MessageStatus.Equals(InternalMessageStatus.FailedDeleted) ||
                    DateTime.Today.Subtract(d.SendTime).TotalDays > _cloudMessageDataStore.MessageLifeTimeInDays
                );

            // Delete's result is ignored, so one failed package does not stop the others from
            // being processed.
            foreach (var orphanedMessage in orphanedMessages)
                Delete(orphanedMessage);
        }
    }
}
