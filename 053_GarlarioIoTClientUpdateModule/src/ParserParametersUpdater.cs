/*
 * Applies a parser-parameters update announced by the most recent UPDATE_CONFIGURATION
 * notification. An archive is downloaded from the message's URL into the Pending folder and
 * extracted with ratio and entry limits. The RuleSet folder is zipped as a backup, and the update
 * is refused if rule-set files are locked. The extracted files are verified against the signed
 * definition file, then the rule-set files are replaced and the definition file is moved into the
 * configuration folder. If replacing fails, RuleSet is rebuilt from the backup zip. Each outcome
 * is sent as an UPDATE_FEEDBACK status, and the notification is removed on every exit except when
 * there is no message or the backup fails.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.Common.IntegrityCheckService;
using Garlario.MAP.Contracts.Services.Logging;
using MessageType = Garlario.IoT.Client.ConfigurationManagement.Contracts.MessageType;
using FileProcessor = Garlario.IoT.Client.Updater.FileProcessor;

namespace Garlario.IoT.Client.UpdateModule
{
    [SuppressMessage("Usage", "VSTHRD200:Use \"Async\" suffix for async methods",
        Justification = "Async void methods are used by MqttApplicationMessageReceivedHandlerDelegate")]
    internal class ParserParametersUpdater : IParserParametersUpdater
    {
        /// <summary>
        /// Target folder for ParserParametersDefinition.xml; UpdateDefinitionFile creates it on
        /// demand.
        /// </summary>
        internal string ConfigurationFolder { get; set; } =
              Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Garlario\IoT Client\Configurations");

        /// <summary>
        /// Base for RuleSet, Pending, Backup.zip and the temporary Restore folder. The derived
        /// paths are recomputed on each access, so assigning RootFolder moves all of them.
        /// </summary>
        internal string RootFolder { get; set; } = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"Garlario\DataStore\IoT-Client\IoT.Client.Parser.GenericParser");

        private string RuleSetFolder => Path.Combine(RootFolder, "RuleSet");
        /// <summary>
        /// RSA public key in XML form, passed to IntegrityChecker to verify the files extracted
        /// into Pending.
        /// </summary>
        private const string PUBLIC_KEY =
            "<RSAKeyValue><Modulus>3faRH+JjyTEgdY/PpSy3/iTVmYEz0Us7Ic67FcaYLR/wde61CO0idS+S3+PV6UPvG3QJY05JTLdOhTMRkKP9kPJt" +
            "rD+zcC7NdA2hG/nib+glmC/df0m+/O2gnQf0OjeEtDyU5efVDuf8eaPD41p5fwDjWWRIpp2t1uqtyIcUua0=</Modulus><Exponent" +
            ">AQAB</Exponent></RSAKeyValue>";
        /// <summary>
        /// Lives in RootFolder. TryBackup creates it, Restore reads it on the failure path, and
        /// DeleteBackup removes it.
        /// </summary>
        private const string BACKUP_ZIP_FILE_NAME = "Backup.zip";
        /// <summary>
        /// Download and extraction target. It is cleared before each download, so no earlier files
        /// remain to be treated as part of the new set.
        /// </summary>
        private string PendingFolder => Path.Combine(RootFolder, "Pending");
        /// <summary>
        /// Used here only to test whether rule-set files are locked before they are deleted.
        /// </summary>
        private readonly FileProcessor _fileProcessor;
        private readonly IZipFileUtility _zipFileUtility;
        private readonly IDownloader _downloader;
        private readonly INotificationMessagingService _notificationMessagingService;
        private readonly IStatusMessagingService _messagingService;
        /// <summary>
        /// Passed to ExtractSafely for both the downloaded archive and the backup archive during
        /// restore.
        /// </summary>
        private const int MAX_ALLOWED_COMPRESSION_RATIO = 10;
        private const int MAX_ALLOWED_ARCHIVE_ENTRIES = 1000;

        private readonly ILoggingChannel _loggingChannel;

        public ParserParametersUpdater(ILoggingChannelFactory loggingChannelFactory, IDownloader downloader,
            INotificationMessagingService notificationMessagingService,
            IStatusMessagingService messagingService, FileProcessor fileProcessor, IZipFileUtility zipFileUtility)
        {
            _downloader = downloader;
            _notificationMessagingService = notificationMessagingService;
            _messagingService = messagingService;
            _fileProcessor = fileProcessor;
            _zipFileUtility = zipFileUtility;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ParserParametersUpdater));
        }

        /// <inheritdoc />
        public async void Update()
        {
            // Only the newest UPDATE_CONFIGURATION message is handled. A null result is turned
            // into an empty list by DownloadAndExtractMessageAsync.
            var message = _notificationMessagingService.GetLastMessage(nameof(MessageType.UPDATE_CONFIGURATION));

            // The list excludes the definition file, which stays in Pending for the integrity
            // check and UpdateDefinitionFile.
            var downloadedFiles = await DownloadAndExtractMessageAsync(message);
            // An empty list means either no message or a failed download. In the failed case the
            // message has already been removed.
            if (!downloadedFiles.Any()) return;

            // The backup is taken before anything is checked or deleted. A failure exits without
            // removing the message, so it stays stored.
            if (!TryBackup())
            {
                SendMessageToConfigurationManagement(UpdateStatus.UPDATE_FAILED, "Cannot backup the RuleSet folder");
                _loggingChannel.Log(() =>  "Cannot backup the RuleSet folder" , Severity.Informational);
                return;
            }

            // Locked rule-set files would make clearing the folder fail partway, so the update is
            // refused before anything is deleted. Without a rule-set folder nothing is locked.
            if (Directory.Exists(this.RuleSetFolder) && _fileProcessor.HasLockedFile(Directory.GetFiles(this.RuleSetFolder)))
            {
                SendMessageToConfigurationManagement(UpdateStatus.UPDATE_FAILED,
                    "Cannot update the rule sets, some files are in use");
                _loggingChannel.Log(() => "Cannot update there are some locked files", Severity.Informational);
                _notificationMessagingService.Remove(message);
                return;
            }

            try
            {
                // Verifies Pending against the signed definition file before RuleSet is touched.
                // Only IntegrityCheckFailedException is handled here.
                IntegrityChecker.CheckIntegrity(Path.Combine(PendingFolder, "ParserParametersDefinition.xml"),
                    PUBLIC_KEY,
                    PendingFolder,
                    new[] { PendingFolder });
            }
            catch (IntegrityCheckFailedException integrityCheckFailedException)
            {
                SendMessageToConfigurationManagement(UpdateStatus.UPDATE_FAILED, "Integrity check failed");
                _loggingChannel.LogException(() =>  "Integrity check failed" , integrityCheckFailedException );
                _notificationMessagingService.Remove(message);
                return;
            }

            // On failure, UpdateFilesUndoIfFails has already restored, reported and removed the
            // message.
            if (!UpdateFilesUndoIfFails(downloadedFiles, message)) return;

            // The backup is kept until this point because Restore needs it on the failure path.
            DeleteBackup();
            SendMessageToConfigurationManagement(UpdateStatus.UPDATE_COMPLETED, "Update Completed");
            _loggingChannel.Log(() =>  "ParserParameters updated successfully" , Severity.Informational);
            _notificationMessagingService.Remove(message);
        }

        private void SendMessageToConfigurationManagement(UpdateStatus status, string message)
        {
            _messagingService.SendMessage(new StatusMessage
            {
                MessageType = MessageType.UPDATE_FEEDBACK,
                Status = status.ToString(),
                Message = message
            });
        }

        /// <summary>
        /// Same as the overload above, but it also fills ErrorDetails, which callers pass as
        /// serialized JSON.
        /// </summary>
        private void SendMessageToConfigurationManagement(UpdateStatus status, string message, string errorDetail)
        {
            _messagingService.SendMessage(new StatusMessage
            {
                ErrorDetails = errorDetail,
                MessageType = MessageType.UPDATE_FEEDBACK,
                Status = status.ToString(),
                Message = message
            });
        }

        /// <summary>
        /// Succeeds only if every downloaded file was moved and the definition file was installed.
        /// With 5 files and 4 moved, 4 != 5 leads to a restore. Because &amp;&amp; short-circuits,
        /// the configuration folder is left untouched when a move fails. Restore sends its own
        /// UPDATE_FAILED statuses, so a failure produces several feedback messages.
        /// </summary>
        private bool UpdateFilesUndoIfFails(List<string> downloadedFiles, INotificationMessage message)
        {
            if (UpdateFiles(downloadedFiles) == downloadedFiles.Count && UpdateDefinitionFile()) return true;

            Restore();
            DeleteBackup();
            this.SendMessageToConfigurationManagement(UpdateStatus.UPDATE_FAILED, "Cannot update rule sets");
            _loggingChannel.Log(() => "Cannot update rule sets" , Severity.Informational);
            _notificationMessagingService.Remove(message);
            return false;
        }

        private async Task<List<string>> DownloadAndExtractMessageAsync(INotificationMessage message)
        {
            if (message is null)
            {
                return new List<string>();
            }

            // First throws if the payload has no "URL" entry; this method does not catch it.
            var uri = message.Payload.First(d => d.Key == "URL").Value;
            if (string.IsNullOrWhiteSpace(uri))
            {
                _notificationMessagingService.Remove(message);
                return new List<string>();
            }

            // Any download or extraction error comes back as an empty list, so the message is
            // removed and not processed again.
            var downloadedFiles = await DownloadAndExtractFilesAsync(new Uri(uri));
            if (!downloadedFiles.Any())
            {
                _notificationMessagingService.Remove(message);
                return new List<string>();
            }

            return downloadedFiles;
        }

        /// <summary>
        /// File.Move does not overwrite, so the current definition is first moved aside under a
        /// unique suffix. On failure it is moved back; on success it is deleted.
        /// </summary>
        private bool UpdateDefinitionFile()
        {
            if (!Directory.Exists(this.ConfigurationFolder))
            {
                Directory.CreateDirectory(this.ConfigurationFolder);
            }

            var configurationFile = Path.Combine(this.ConfigurationFolder, "ParserParametersDefinition.xml");
            var success = false;
            // The "N" format gives 32 hex digits without hyphens, making the aside name unique per
            // call.
            var backupSuffix = $"-backup-{Guid.NewGuid():N}";

            try
            {
                if (File.Exists(configurationFile))
                {
                    File.Move(configurationFile, configurationFile + backupSuffix);
                }

                File.Move(Path.Combine(PendingFolder, "ParserParametersDefinition.xml"), configurationFile);
                success = true;
            }
            catch (Exception exception)
            {
                _loggingChannel.LogException(() =>  "Cannot update definition file" , exception );
            }

            // If no definition file existed before, there is no backup copy to move back.
            if (success == false && File.Exists(configurationFile + backupSuffix))
            {
                File.Move(configurationFile + backupSuffix, configurationFile);
            }
            else
            {
                // When nothing was moved aside, File.Delete finds no file and returns without
                // error, since the folder exists.
                File.Delete(configurationFile + backupSuffix);
            }

            return success;
        }

        /// <summary>
        /// Returns how many files reached RuleSet, or 0 if the old files could not all be deleted.
        /// Update only calls this with a non-empty list, so 0 always counts as failure in
        /// UpdateFilesUndoIfFails.
        /// </summary>
        private int UpdateFiles(IEnumerable<string> parserParameters)
        {
            // Old rule sets are removed first so only the new set remains and moved names cannot
            // collide with existing files.
            if (!TryToClearFolder(this.RuleSetFolder))
            {
                return 0;
            }

            var numberOfSuccessfulFiles = 0;
            foreach (var update in parserParameters)
            {
                try
                {
                    // MoveFile logs and returns false on its own errors; a false return is not
                    // counted.
                    if (MoveFile(update, this.RuleSetFolder))
                    {
                        numberOfSuccessfulFiles++;
                    }
                }
                catch
                {
                    _loggingChannel.Log(() => "Can not move to RuleSet folder " + update , Severity.Informational);
                }
            }

            return numberOfSuccessfulFiles;
        }

        /// <summary>
        /// Creates the folder if it is missing, then deletes only its top-level files. It stops at
        /// the first file that cannot be deleted and returns false, and files already deleted stay
        /// gone.
        /// </summary>
        private bool TryToClearFolder(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            var pendingFiles = Directory.GetFiles(path);

            foreach (var file in pendingFiles)
            {
                try
                {
                    File.Delete(file);
                }
                catch
                {
                    _loggingChannel.Log(() =>  "Can not delete " + file , Severity.Informational);
                    return false;
                }
            }

            return true;
        }

        private async Task<List<string>> DownloadAndExtractFilesAsync(Uri uri)
        {
            try
            {
                // A Pending folder that cannot be emptied aborts the download with an empty list.
                if (!TryToClearFolder(this.PendingFolder))
                {
                    return new List<string>();
                }

                var filename = Path.GetFileName(uri.LocalPath);
                var downloadedFilePath = Path.Combine(this.PendingFolder, filename);

                var state = await _downloader.TryDownloadAsync(uri.AbsolutePath, downloadedFilePath);
                // The downloader's status is retagged as UPDATE_FEEDBACK before it is forwarded.
                state.StatusMessage.MessageType = MessageType.UPDATE_FEEDBACK;
                _messagingService.SendMessage(state.StatusMessage);

                if (!_zipFileUtility.ExtractSafely(downloadedFilePath, PendingFolder, MAX_ALLOWED_COMPRESSION_RATIO, MAX_ALLOWED_ARCHIVE_ENTRIES))
                {
                    this.SendMessageToConfigurationManagement(UpdateStatus.COULD_NOT_DOWNLOAD, "Cannot unzip file",
                        JsonConvert.SerializeObject("Extraction of downloaded file failed."));
                }

                // The archive is deleted so it is not returned as a rule-set file.
                File.Delete(downloadedFilePath);

                // Only top-level files are returned, and the definition file is left out because
                // it is handled separately.
                return Directory.GetFiles(this.PendingFolder).Where(d => !d.EndsWith("ParserParametersDefinition.xml")).ToList();
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Can not download file " + uri.AbsoluteUri , e );
                this.SendMessageToConfigurationManagement(UpdateStatus.UNKNOWN_ERROR, "Error " + uri.AbsoluteUri,
                    JsonConvert.SerializeObject(e));
            }

            return new List<string>();
        }

        /// <summary>
        /// Errors are logged only, because the update outcome has already been decided when this
        /// runs.
        /// </summary>
        private void DeleteBackup()
        {
            if (!File.Exists(Path.Combine(this.RootFolder, BACKUP_ZIP_FILE_NAME)))
            {
                return;
            }

            try
            {
                File.Delete(Path.Combine(this.RootFolder, BACKUP_ZIP_FILE_NAME));
            }
            catch (Exception exception)
            {
                _loggingChannel.LogException(() => "Can not delete backup file" , exception );
            }
        }

        /// <summary>
        /// Clears RuleSet as far as possible, extracts Backup.zip into a fresh Restore folder with
        /// the same limits, and copies it back. Each branch reports its own UPDATE_FAILED status.
        /// </summary>
        private void Restore()
        {
            _loggingChannel.Log(() =>  "Cannot update" , Severity.Informational);
            this.SendMessageToConfigurationManagement(UpdateStatus.UPDATE_FAILED, "Cannot update");

            this.CleanUpRuleSetFolder();
            try
            {
                // A leftover Restore folder is removed so the extraction starts empty.
                var restoreFolder = Path.Combine(this.RootFolder, "Restore");
                if (Directory.Exists(restoreFolder))
                {
                    Directory.Delete(restoreFolder, true);
                }

                if (_zipFileUtility.ExtractSafely(Path.Combine(this.RootFolder, BACKUP_ZIP_FILE_NAME), restoreFolder,
                    MAX_ALLOWED_COMPRESSION_RATIO, MAX_ALLOWED_ARCHIVE_ENTRIES))
                {
                    // CopyFiles overwrites and recurses, so subfolders stored in the backup are
                    // recreated under RuleSet.
                    this.CopyFiles(restoreFolder, this.RuleSetFolder);
                    Directory.Delete(restoreFolder, true);
                    this.SendMessageToConfigurationManagement(UpdateStatus.UPDATE_FAILED,
                        "Previous ParserParameter has been restored");
                }
                else
                {
                    this.SendMessageToConfigurationManagement(UpdateStatus.UPDATE_FAILED,
                        "Could not restore previous ParserParameter");
                    _loggingChannel.Log(() =>  "Backup file of ParserParameter could not be restored! IoTClient is probably not working anymore as expected!" ,
                        Severity.Alert );
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() =>  "Can not restore backups" , e );
                this.SendMessageToConfigurationManagement(UpdateStatus.UPDATE_FAILED,
                    "Cannot restore previous parser parameter", JsonConvert.SerializeObject(e));
            }
        }

        /// <summary>
        /// Unlike TryToClearFolder, this keeps going after a failed delete and only logs it,
        /// because it runs during restore, where stopping would leave more old files behind.
        /// </summary>
        private void CleanUpRuleSetFolder()
        {
            if (!Directory.Exists(this.RuleSetFolder))
            {
                Directory.CreateDirectory(this.RuleSetFolder);
                return;
            }

            var files = Directory.GetFiles(this.RuleSetFolder);
            foreach (var file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => "Can not delete file " + file , e );
                }
            }
        }

        /// <summary>
        /// Returns true without creating a zip when RuleSet does not exist yet, because then there
        /// is nothing to back up.
        /// </summary>
        private bool TryBackup()
        {
            if (!Directory.Exists(this.RootFolder))
            {
                Directory.CreateDirectory(this.RootFolder);
            }

            // CreateFromDirectory throws if the zip already exists, so a previous backup is
            // deleted first.
            if (File.Exists(Path.Combine(this.RootFolder, BACKUP_ZIP_FILE_NAME)))
            {
                File.Delete(Path.Combine(this.RootFolder, BACKUP_ZIP_FILE_NAME));
            }

            if (!Directory.Exists(this.RuleSetFolder))
            {
                return true;
            }

            try
            {
                // The zip includes the subfolders of RuleSet.
                System.IO.Compression.ZipFile.CreateFromDirectory(
                    this.RuleSetFolder,
                    Path.Combine(this.RootFolder, BACKUP_ZIP_FILE_NAME));
                return true;
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot backup", e);
                return false;
            }
        }

        /// <summary>
        ///     Attempts to move a file to a new folder.
        /// </summary>
        /// <param name="sourcePath">The actual file path.</param>
        /// <param name="destinationFolder">The folder path to move the file to.</param>
        /// <returns>True if successful.</returns>
        /// <remarks>If the destination folder does not exist, it will be created automatically.</remarks>
        private bool MoveFile(string sourcePath, string destinationFolder)
        {
            if (!Directory.Exists(destinationFolder))
            {
                Directory.CreateDirectory(destinationFolder);
            }

            var fileName = Path.GetFileName(sourcePath);

            // A missing source returns false, which UpdateFiles counts as a failed file.
            if (!File.Exists(sourcePath) || fileName == null)
            {
                return false;
            }

            var newPath = Path.Combine(destinationFolder, fileName);

            try
            {
                File.Move(sourcePath, newPath);
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Can not move file " + sourcePath + " to " + newPath, e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies files and then recurses into subdirectories. A per-file copy error is logged and
        /// skipped, and the method returns true in every case.
        /// </summary>
        private bool CopyFiles(string sourcePath, string targetPath, bool overwrite = true)
        {
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            var files = Directory.GetFiles(sourcePath).Select(e => new FileInfo(e));

            foreach (var fileInfo in files)
            {
                try
                {
                    File.Copy(fileInfo.FullName, Path.Combine(targetPath, fileInfo.Name), overwrite);
                }
                catch (Exception exception)
                {
                    _loggingChannel.LogException(() =>  "Cannot copy file", exception );
                }
            }

            foreach (var directoryInfo in Directory.GetDirectories(sourcePath).Select(d => new DirectoryInfo(d)))
            {
                this.CopyFiles(directoryInfo.FullName, Path.Combine(targetPath, directoryInfo.Name));
            }

            return true;
        }
    }
}
