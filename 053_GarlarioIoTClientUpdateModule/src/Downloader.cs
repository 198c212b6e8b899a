/*
 * Turns a download URI into a pending update. The file is fetched through IDownloader into the
 * updates folder and extracted there, with limits on compression ratio and entry count. It is then
 * checked against UpdateInfo.json, where each listed package must have a matching folder. On
 * success the update info is written to PendingUpdates.json under the common application data
 * folder, and the notificator is called. Each step reports its UpdateStatus through the status
 * messaging service; a failing step returns false and leaves what was already written in the
 * folder for RemoveDownloadedFiles.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.Updater.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using Newtonsoft.Json;
using MessageType = Garlario.IoT.Client.ConfigurationManagement.Contracts.MessageType;

namespace Garlario.IoT.Client.UpdateModule
{
    /// <summary>
    /// Downloads a software update package into the updates folder, extracts it there and, when
    /// its update info lists only packages it carries, leaves it as the pending update for the
    /// Updater and notifies the user.
    /// </summary>
    internal class Downloader
    {
        /// <summary>
        /// Relative path that ProcessDownloadAsync combines with the CommonApplicationData folder.
        /// </summary>
        private const string PENDING_UPDATES_FILE = "Garlario\\DataStore\\IoT-Client\\IoT.Client.ConfigurationManagement.Contracts\\IUpdateManager\\PendingUpdates.json";
        private const string UPDATE_INFO_FILE = "UpdateInfo.json";
        /// <summary>
        /// Limits passed to ExtractSafely when the package archive is extracted; a false result
        /// from it counts as a corrupted file.
        /// </summary>
        private const int MAX_ALLOWED_COMPRESSION_RATIO = 10;
        private const int MAX_ALLOWED_ARCHIVE_ENTRIES = 1000;
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// The updates folder: the package is downloaded and extracted into it, and
        /// RemoveDownloadedFiles deletes it whole.
        /// </summary>
        private readonly string _folder;
        private readonly IStatusMessagingService _statusMessagingService;
        private readonly IDownloader _downloader;
        private readonly IUpdateNotificator _updateNotificator;
        private readonly IZipFileUtility _zipFileUtility;

        public Downloader(ILoggingChannelFactory loggingChannelFactory, string folder, IStatusMessagingService statusMessagingService,
            IDownloader downloader, IUpdateNotificator updateNotificator, IZipFileUtility zipFileUtility)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(Downloader));
            _folder = folder;
            _statusMessagingService = statusMessagingService;
            _downloader = downloader;
            _updateNotificator = updateNotificator;
            _zipFileUtility = zipFileUtility;
        }

        public async Task<bool> ProcessDownloadAsync(string uri)
        {
            var source = new Uri(uri);
            var downloadedFile = Path.Combine(_folder, Path.GetFileName(source.LocalPath));

            var state = await _downloader.TryDownloadAsync(source.AbsolutePath, downloadedFile);
            // The downloader's status is relabelled as a software update message and sent whether
            // the download succeeded or not.
            state.StatusMessage.MessageType = MessageType.UPDATE_SOFTWARE;
            _statusMessagingService.SendMessage(state.StatusMessage);
            if (!state.Successful)
            {
                return false;
            }

            if (!_zipFileUtility.ExtractSafely(downloadedFile, _folder, MAX_ALLOWED_COMPRESSION_RATIO, MAX_ALLOWED_ARCHIVE_ENTRIES))
            {
                SendMessage(UpdateStatus.CorruptedFile, "Cannot extract " + downloadedFile);
                return false;
            }

            // The archive is deleted only after a successful extraction.
            File.Delete(downloadedFile);
            SendMessage(UpdateStatus.Extracted, "Update package extracted");

            var updateInfoFile = Path.Combine(_folder, UPDATE_INFO_FILE);
            if (!File.Exists(updateInfoFile))
            {
                SendMessage(UpdateStatus.UpdateInfoNoExist, UPDATE_INFO_FILE + " is missing in the update package");
                return false;
            }

            var updateInfo = JsonConvert.DeserializeObject<UpdateInfo>(File.ReadAllText(updateInfoFile));
            // Each listed package must exist as a folder named after it directly in _folder. For
            // example, packages A and B with only folder A extracted give a missing list of [B].
            var missingPackages = (updateInfo?.Packages ?? Enumerable.Empty<Package>())
                .Where(p => !Directory.Exists(Path.Combine(_folder, p.Name))).Select(p => p.Name).ToList();
            // Update info that deserializes to null, or that has no package list, fails here too,
            // with an empty list of names in the message.
            if (updateInfo?.Packages == null || missingPackages.Any())
            {
                SendMessage(UpdateStatus.PackagesValidationFailed, "Packages missing in the update package: " + string.Join(", ", missingPackages));
                return false;
            }

            var pendingUpdatesFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), PENDING_UPDATES_FILE);
            // Creates the data store folders on first use; folders that already exist are kept.
            Directory.CreateDirectory(Path.GetDirectoryName(pendingUpdatesFile));
            File.WriteAllText(pendingUpdatesFile, JsonConvert.SerializeObject(updateInfo, Formatting.Indented));
            // UpdateInfo.json is removed only after its content has been written to
            // PendingUpdates.json.
            File.Delete(updateInfoFile);

            SendMessage(UpdateStatus.ReadyForUpdate, updateInfo.Name + " " + updateInfo.Version + " is ready for update");
            // The user is notified only after the ReadyForUpdate status has been sent.
            _updateNotificator.Notify();
            return true;
        }

        /// <summary>
        /// Removes the updates folder with everything a failed download left in it.
        /// </summary>
        public void RemoveDownloadedFiles()
        {
            // A failure while deleting is logged and not rethrown, so this can be called on
            // cleanup paths without its own error handling.
            try
            {
                if (Directory.Exists(_folder))
                {
                    // A recursive delete removes the extracted packages and any leftover archive
                    // along with the folder.
                    Directory.Delete(_folder, true);
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot remove downloaded files in " + _folder, e);
            }
        }

        private void SendMessage(UpdateStatus status, string message)
        {
            // Every step's status goes both to the log at Informational severity and to the status
            // messaging service, with the same text.
            _loggingChannel.Log(() => message, Severity.Informational);
            _statusMessagingService.SendMessage(new StatusMessage
            {
                Status = status.ToString(),
                MessageType = MessageType.UPDATE_SOFTWARE,
                Message = message
            });
        }
    }
}
