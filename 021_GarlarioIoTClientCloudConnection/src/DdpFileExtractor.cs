/*
 * Extracts downloaded .ddp archives into per-package folders and handles dependency failures.
 * ExtractFiles first clears old extraction folders, dropping any message whose folder cannot be
 * removed. It then unzips each remaining archive through IZipFileUtility with fixed limits. Every
 * failure follows the same steps: report the error to the IoT hub, mark the message FailedDeleted,
 * store the change, and call Cleanup. Messages whose manifests depend on the failed one, directly
 * or through other messages, are failed the same way. Dependencies are matched by UpgradeCode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal class DdpFileExtractor : IDdpFileExtractor
    {
        /// <summary>
        /// Both limits are passed unchanged to ExtractSafely; how they are enforced is decided
        /// there.
        /// </summary>
        private const int ALLOWED_COMPRESSION_RATIO = 10;
        private const int MAX_ALLOWED_ARCHIVE_ENTRIES = 1000;

        private readonly IDownloadPath _downloadPath;
        private readonly IMessageSender _messageSender;
        private readonly ICleanupService _cleanupService;
        private readonly ICloudMessageDataStore _cloudMessageDataStore;
        private readonly IZipFileUtility _zipFileUtility;

        private readonly ILoggingChannel _loggingChannel;

        public DdpFileExtractor(
            IDownloadPath downloadPath,
            IMessageSender messageSender,
            ILoggingChannelFactory loggingChannelFactory,
            ICleanupService cleanupService,
            ICloudMessageDataStore cloudMessageDataStore,
            IZipFileUtility zipFileUtility)
        {
            _downloadPath = downloadPath;
            _messageSender = messageSender;
            _cleanupService = cleanupService;
            _cloudMessageDataStore = cloudMessageDataStore;
            _zipFileUtility = zipFileUtility;

            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(DdpFileExtractor));
        }

        public void ExtractFiles(List<InternalMessage> messagesToExtract)
        {
            // Messages that failed here, and their dependents, are already marked and cleaned up,
            // so they are left out of this loop.
            var messagesToExtractWithoutFailed = RemoveNonExtractionReadyMessages(messagesToExtract);

            foreach (var message in messagesToExtractWithoutFailed)
            {
                var resourceId = message.Payload.ResourceId;
                var targetDirectory = Path.Combine(_downloadPath.FolderPath, resourceId);

                // Reads "<ResourceId>.ddp" from the download folder and extracts it into a sibling
                // folder named ResourceId. CleanupService deletes that same pair of paths.
                var unzippingSuccess = _zipFileUtility.ExtractSafely(
                    Path.Combine(_downloadPath.FolderPath, resourceId + ".ddp"),
                    targetDirectory,
                    ALLOWED_COMPRESSION_RATIO,
                    MAX_ALLOWED_ARCHIVE_ENTRIES);

                if (!unzippingSuccess)
                {
                    _messageSender.SendErrorMessageStatusToIoTHub(resourceId, "Failed", "Unzipping failed.",
                        "File can not be extracted.");
                    // The status must be set and stored before Cleanup, because Cleanup picks
                    // messages by their FailedDeleted status.
                    message.MessageStatus = InternalMessageStatus.FailedDeleted;
                    _cloudMessageDataStore.UpdateMessageIfPossible(message, typeof(ICloudModule));
                    _loggingChannel.Log(() => $"File {resourceId} can not be extracted.", Severity.Warning);
                    _cleanupService.Cleanup();
                    // The returned dependents are not removed from the list being looped over
                    // here.
                    DeleteParents(message, messagesToExtractWithoutFailed);
                }
            }
        }

        /// <summary>
        /// On the first folder that cannot be deleted, this fails that message and its dependents,
        /// then restarts on the rest of the list. Each restart removes at least one message, so the
        /// recursion ends. Example: with [A, B, C] where A depends on B and B's folder is locked,
        /// failedMessages becomes [B, A] and the call repeats with [C].
        /// </summary>
        private List<InternalMessage> RemoveNonExtractionReadyMessages(List<InternalMessage> messagesToExtract)
        {
            var failedMessages = new List<InternalMessage>();

            foreach (var message in messagesToExtract)
            {
                var resourceId = message.Payload.ResourceId;

                try
                {
                    var unzipDirectory = Path.Combine(_downloadPath.FolderPath, resourceId);

                    // Removes output from an earlier extraction so that stale files do not mix
                    // with the new contents.
                    if (Directory.Exists(unzipDirectory))
                        Directory.Delete(unzipDirectory, true);
                }
                catch (Exception ex)
                {
                    _loggingChannel.LogException(() => "Delete of old ddp folder failed.", ex);

                    _messageSender.SendErrorMessageStatusToIoTHub(resourceId, "Failed",
                        $"Old ddp of {resourceId} can not be deleted", $"Old ddp of {resourceId} can not be deleted");

                    message.MessageStatus = InternalMessageStatus.FailedDeleted;
                    _cloudMessageDataStore.UpdateMessageIfPossible(message, typeof(ICloudModule));
                    _cleanupService.Cleanup();

                    failedMessages.Add(message);

                    failedMessages.AddRange(DeleteParents(message, messagesToExtract));

                    return RemoveNonExtractionReadyMessages(messagesToExtract.Except(failedMessages.Distinct())
                        .ToList());
                }
            }

            return messagesToExtract.Except(failedMessages.Distinct()).ToList();
        }

        /// <summary>
        /// Fails every message that depends on this one, directly or transitively, and returns
        /// those dependents. The list can hold duplicates when dependencies form a diamond, which
        /// is why callers apply Distinct.
        /// </summary>
        private List<InternalMessage> DeleteParents(InternalMessage message, List<InternalMessage> allMessages)
        {
            var dependenciesOfCurrentMessage = SearchParent(message, allMessages);

            // SearchParent appends the starting message last. Removing it leaves only its
            // dependents.
            dependenciesOfCurrentMessage.Remove(message);

            foreach (var dependencyOfCurrentMessage in dependenciesOfCurrentMessage)
            {
                _messageSender.SendErrorMessageStatusToIoTHub(
                    dependencyOfCurrentMessage.Payload.ResourceId, "Failed", "Unzipping failed.",
                    "File will not be extracted, because child file can not be extracted.");

                dependencyOfCurrentMessage.MessageStatus = InternalMessageStatus.FailedDeleted;
                _cloudMessageDataStore.UpdateMessageIfPossible(dependencyOfCurrentMessage, typeof(ICloudModule));

                _loggingChannel.Log(
                    () => $"File {dependencyOfCurrentMessage.Payload.ResourceId} will not be extracted, because child can not be extracted.",
                    Severity.Warning);

                _cleanupService.Cleanup();
            }

            return dependenciesOfCurrentMessage;
        }

        /// <summary>
        /// Walks upward from the current message through messages that list its UpgradeCode among
        /// their dependencies. Results are added depth first, with dependents before the message
        /// itself. Example: if A depends on B and B depends on C, searching from C gives [A, B, C].
        /// </summary>
        private static List<InternalMessage> SearchParent(InternalMessage currentMessage, List<InternalMessage> allMessages)
        {
            var currentMessageId = currentMessage.Payload.Manifest.UpgradeCode;

            var messagesToReturn = new List<InternalMessage>();

            foreach (var messageWithDependencyOfCurrentMessage in allMessages
                .Where(x => x.Payload.Manifest.Dependencies != null && x.Payload.Manifest.Dependencies.Any(x => x.UpgradeCode == currentMessageId)).ToList())
                messagesToReturn.AddRange(SearchParent(messageWithDependencyOfCurrentMessage, allMessages));

            messagesToReturn.Add(currentMessage);
            return messagesToReturn;
        }
    }
}
