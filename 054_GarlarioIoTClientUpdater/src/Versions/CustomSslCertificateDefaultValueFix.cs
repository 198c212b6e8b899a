using System;
using System.IO;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Updater.Versions
{
    internal class CustomSslCertificateDefaultValueFix : IVersionFix
    {
        private readonly ILoggingChannel _loggingChannel;
        private readonly IConnectionSettingsRepository _connectionSettingsRepository;
        private static readonly string ParentFolderOfConnectionsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "DataStore", "IoT-Client", "IoT.Client.CloudConnection.Contracts", "IConnectionSettings");
        private readonly string _connectionSettingsFilePath = Path.Combine(ParentFolderOfConnectionsFile, "IConnectionSettings");
        private readonly string _connectionSettingsBackupFilePath = Path.Combine(ParentFolderOfConnectionsFile, "IConnectionSettings_Backup");
        /// <summary>
        /// Passed to TrySaveChanges as the number of save attempts.
        /// </summary>
        private const int SaveAttempts = 5;

        public CustomSslCertificateDefaultValueFix(ILoggingChannelFactory loggingChannelFactory, IConnectionSettingsRepository connectionSettingsRepository)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(CustomSslCertificateDefaultValueFix));
            _connectionSettingsRepository = connectionSettingsRepository;
        }

        public Version FixForVersion => new Version(2, 5, 1, 0);

        public bool IsMatch()
        {
            // Applies only when the settings file exists and CustomSsl is null; an empty string
            // does not match, so the fix is not applied twice.
            return File.Exists(_connectionSettingsFilePath) && _connectionSettingsRepository.Data.CustomSsl == null;
        }

        public bool Execute()
        {
            // The backup is taken before the value is changed, so Undo can bring back the
            // unchanged file.
            BackupConfigFile();

            _connectionSettingsRepository.Data.CustomSsl = string.Empty;

            if (!_connectionSettingsRepository.TrySaveChanges(SaveAttempts))
            {
                _loggingChannel.Log(() => "Save of new value in ConnectionSettingsRepository failed!");
                // Throwing, like returning false, makes the updater undo the started fixes.
                throw new InvalidOperationException("Save of new value in ConnectionSettingsRepository failed!");
            }

            // The backup is removed only after a successful save; after that, Undo finds nothing
            // to restore.
            RemoveBackupFile();

            return true;
        }

        public void Undo()
        {
            RestoreConfigFile();
        }

        public void SetPermissionAfterExecute()
        {
            // Do not need this one.
        }

        public void SetPermissionAfterUndo()
        {
            // Do not need this one.
        }

        private void BackupConfigFile()
        {
            // File.Copy without overwrite throws when a backup file already exists; the exception
            // leaves Execute and is caught in ApplyVersionFixes.
            File.Copy(_connectionSettingsFilePath, _connectionSettingsBackupFilePath);
            _loggingChannel.Log(() => "Backup of file " + _connectionSettingsFilePath + " is created successfully.");
        }

        private void RemoveBackupFile()
        {
            if (File.Exists(_connectionSettingsBackupFilePath))
            {
                File.Delete(_connectionSettingsBackupFilePath);
                _loggingChannel.Log(() => "Successful deleted " + _connectionSettingsBackupFilePath);
            }
        }

        private void RestoreConfigFile()
        {
            // Both files must exist; if either is missing, only a log line is written.
            if (!File.Exists(_connectionSettingsFilePath) || !File.Exists(_connectionSettingsBackupFilePath))
            {
                _loggingChannel.Log(() => $"Nothing to restore {_connectionSettingsFilePath} or {_connectionSettingsBackupFilePath} does not exists.");
                return;
            }
            // The current file is deleted first because File.Move does not overwrite an existing
            // target.
            File.Delete(_connectionSettingsFilePath);
            File.Move(_connectionSettingsBackupFilePath, _connectionSettingsFilePath);
            _loggingChannel.Log(() => "Successful restored " + _connectionSettingsFilePath);
        }
    }
}
