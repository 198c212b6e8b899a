using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using Newtonsoft.Json;

namespace Garlario.IoT.Client.Updater.Versions
{
    internal class CloudMessageOutBoxRepositoryFix : IVersionFix
    {
        private readonly ICloudMessageOutBoxRepository _cloudMessageOutBoxRepository;
        private readonly ILiveDataCloudMessageRepository _liveDataCloudMessageRepository;
        private readonly IRemainingCloudMessageRepository _remainingCloudMessageRepository;
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// Every folder path below is built from this value on each access, so setting it moves all
        /// of them.
        /// </summary>
        internal string ParentFolderForAllRepositories { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "DataStore", "IoT-Client", "IoT.Client.CloudConnection.Contracts");


        public CloudMessageOutBoxRepositoryFix(ICloudMessageOutBoxRepository cloudMessageOutBoxRepository, ILiveDataCloudMessageRepository liveDataCloudMessageRepository, IRemainingCloudMessageRepository remainingCloudMessageRepository, ILoggingChannelFactory loggingChannelFactory)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(CloudMessageOutBoxRepositoryFix));
            _cloudMessageOutBoxRepository = cloudMessageOutBoxRepository;
            _liveDataCloudMessageRepository = liveDataCloudMessageRepository;
            _remainingCloudMessageRepository = remainingCloudMessageRepository;
        }

        private string LiveDataCloudMessageRepositoryFolderPath => Path.Combine(ParentFolderForAllRepositories, "ILiveDataCloudMessageRepository");
        private string RemainingCloudMessageRepositoryFolderPath => Path.Combine(ParentFolderForAllRepositories, "IRemainingCloudMessageRepository");
        private string CloudMessageOutBoxRepositoryFolderPath => Path.Combine(ParentFolderForAllRepositories, "ICloudMessageOutBoxRepository");
        private string CloudMessageOutBoxRepositoryBackupFolderPath => Path.Combine(ParentFolderForAllRepositories, "ICloudMessageOutBoxRepository_Backup");
        private string CloudMessageOutBoxRepositoryFilePath => Path.Combine(CloudMessageOutBoxRepositoryFolderPath, "ICloudMessageOutBoxRepository");

        /// <summary>
        /// ApplyVersionFixes sorts fixes ascending by this value before running them.
        /// </summary>
        public Version FixForVersion => new Version(2, 5, 1, 0);

        public bool IsMatch()
        {
            // Both the outbox folder and the outbox file must exist; for example, a folder holding
            // no "ICloudMessageOutBoxRepository" file does not match.
            return Directory.Exists(CloudMessageOutBoxRepositoryFolderPath) && File.Exists(CloudMessageOutBoxRepositoryFilePath);
        }

        public bool Execute()
        {
            // 1.Create a local backup of the "..\ICloudMessageOutBoxRepository\" folder
            if (!BackupExistingInformation())
            {
                // A failed backup stops the fix before any message is moved, and the updater then
                // counts it as failed.
                return false;
            }
            var finished = false;
            // Each pass handles one queue; the loop ends only when ReadNextFileContent returns an
            // empty queue.
            while (!finished)
            {
                // 2.For each entry in the "data" and "archive" in "ICloudMessageOutBoxRepository" check if it is a liveData or not
                var fileContentAsQueue = ReadNextFileContent();
                if (!fileContentAsQueue.Any())
                {
                    _loggingChannel.Log(() => "CloudMessageOutBoxRepositoryFix, no files to convert left.");
                    finished = true;
                }
                // 3.Add them to the equivalent of the repositories
                ProcessCurrentQueue(fileContentAsQueue);
            }
            // 4.Delete old repository folder
            CleanupUnnecessaryFolders();
            return true;
        }

        private void CleanupUnnecessaryFolders()
        {
            if (Directory.Exists(CloudMessageOutBoxRepositoryFolderPath))
            {
                Directory.Delete(CloudMessageOutBoxRepositoryFolderPath, true);
            }
            if (Directory.Exists(CloudMessageOutBoxRepositoryBackupFolderPath))
            {
                Directory.Delete(CloudMessageOutBoxRepositoryBackupFolderPath, true);
            }
        }

        public void Undo()
        {
            // Without a backup there is nothing to put back, so nothing is deleted either.
            if (!Directory.Exists(CloudMessageOutBoxRepositoryBackupFolderPath))
            {
                _loggingChannel.Log(() => "CloudMessageOutBoxRepositoryFix, undo not possible, backup folder does not exist.");
                return;
            }

            //1. "Delete" "ILiveDataCloudMessageRepository" folder and "IRemainingCloudMessageRepository" folder
            if (Directory.Exists(LiveDataCloudMessageRepositoryFolderPath))
            {
                Directory.Delete(LiveDataCloudMessageRepositoryFolderPath, true);
                _loggingChannel.Log(() => "CloudMessageOutBoxRepositoryFix, delete ILiveDataCloudMessageRepository folder successful during undo.");
            }
            if (Directory.Exists(RemainingCloudMessageRepositoryFolderPath))
            {
                Directory.Delete(RemainingCloudMessageRepositoryFolderPath, true);
                _loggingChannel.Log(() => "CloudMessageOutBoxRepositoryFix, delete IRemainingCloudMessageRepository folder successful during undo.");
            }

            //2. "Delete" the new folder "ICloudMessageOutBoxRepository".
            if (Directory.Exists(CloudMessageOutBoxRepositoryFolderPath))
            {
                Directory.Delete(CloudMessageOutBoxRepositoryFolderPath, true);
                _loggingChannel.Log(() => "CloudMessageOutBoxRepositoryFix, delete ICloudMessageOutBoxRepository folder successful during undo.");
            }


            //3. We "recover" the old not transformed folder from the backup (the backup will no longer exists, but this is fine now because this is a backup for this version fix only)
            Directory.Move(CloudMessageOutBoxRepositoryBackupFolderPath, CloudMessageOutBoxRepositoryFolderPath);

            _loggingChannel.Log(() => "CloudMessageOutBoxRepositoryFix, recover original ICloudMessageOutBoxRepository");

        }

        public void SetPermissionAfterExecute()
        {
            // Do not need this one.
        }

        public void SetPermissionAfterUndo()
        {
            // Do not need this one.
        }

        private bool BackupExistingInformation()
        {
            try
            {
                // A missing outbox folder counts as a successful backup.
                if (!Directory.Exists(CloudMessageOutBoxRepositoryFolderPath))
                {
                    // We don't need to backup something that does not exists.
                    return true;
                }

                // An old backup is deleted first, because File.Copy without overwrite throws when
                // a target file already exists.
                if (Directory.Exists(CloudMessageOutBoxRepositoryBackupFolderPath))
                {
                    Directory.Delete(CloudMessageOutBoxRepositoryBackupFolderPath, true);
                }
                Directory.CreateDirectory(CloudMessageOutBoxRepositoryBackupFolderPath);
                // Only files directly in the outbox folder are copied, not subfolders.
                var cloudMessageOutboxRepositoryFiles = Directory.GetFiles(CloudMessageOutBoxRepositoryFolderPath);
                foreach (var filePath in cloudMessageOutboxRepositoryFiles)
                {
                    var fileInfo = new FileInfo(filePath);
                    File.Copy(fileInfo.FullName, Path.Combine(CloudMessageOutBoxRepositoryBackupFolderPath, fileInfo.Name));
                }
                
                _loggingChannel.Log(() => "CloudMessageOutBoxRepositoryFix, successful create backup.");
                return true;
            }
            catch
            {
                _loggingChannel.Log(() => "CloudMessageOutBoxRepositoryFix, creation of backup failed.");
                return false;
            }
        }

        private ConcurrentQueue<string> ReadNextFileContent()
        {
            var fileContentAsQueue = new ConcurrentQueue<string>();

            //That is why we should check next the archive and if everything is empty then the normal data.
            if (_cloudMessageOutBoxRepository.ArchiveData.Any())
            {
                fileContentAsQueue = _cloudMessageOutBoxRepository.ArchiveData;
            }
            else if (_cloudMessageOutBoxRepository.GetNextArchiveData().Any())
            {
                fileContentAsQueue = _cloudMessageOutBoxRepository.ArchiveData;
            }

            // Only when ArchiveData is still empty is the data queue returned, so every archived
            // message is handled before the data queue.
            if (!_cloudMessageOutBoxRepository.ArchiveData.Any())
            {
                fileContentAsQueue = _cloudMessageOutBoxRepository.Data;
            }

            return fileContentAsQueue;
        }

        private void ProcessCurrentQueue(ConcurrentQueue<string> fileContentAsQueue)
        {
            // The head is only peeked, then removed after it has been routed; if deserializing or
            // saving throws, that message stays at the head of the queue.
            while (fileContentAsQueue.TryPeek(out var workableMessage))
            {
                var message = JsonConvert.DeserializeObject<Message>(workableMessage);
                // A message that deserializes to null is dropped without being saved.
                if (message != null)
                {
                    var serializedMessage = JsonConvert.SerializeObject(message);
                    // The check is exact and case-sensitive; for example, "livedata" goes to the
                    // remaining-messages repository.
                    if (message.MessageType.Equals("LiveData", StringComparison.InvariantCulture))
                    {
                        _liveDataCloudMessageRepository.EnqueueSave(serializedMessage);
                    }
                    else
                    {
                        _remainingCloudMessageRepository.EnqueueSave(serializedMessage);
                    }
                }
                fileContentAsQueue.TryDequeue(out _);
            }
            _loggingChannel.Log(() => "CloudMessageOutBoxRepositoryFix, finished process of current file.");
        }

    }
}
