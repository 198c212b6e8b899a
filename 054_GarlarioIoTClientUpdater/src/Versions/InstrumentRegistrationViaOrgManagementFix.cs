/*
 * Points the stored cloud connection settings at an organization-management instrument
 * registration endpoint, with a file backup around the change. Execute copies the settings file
 * aside, edits the repository's in-memory Data and saves it, logs the configured Auth0 domain, and
 * drops the backup only after a successful save. Undo moves the backup back over the settings file
 * if one is still there, so it has an effect only after a failed save or an exception. Both
 * permission hooks are empty.
 */
using System;
using System.IO;
using Garlario.IoT.Client.Common.Auth0.Repositories;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Updater.Versions
{
    internal class InstrumentRegistrationViaOrgManagementFix : IVersionFix
    {
        private readonly ILoggingChannel _loggingChannel;
        private readonly IAuth0OptionsRepository _auth0OptionsRepository;
        private readonly IConnectionSettingsRepository _connectionSettingsRepository;

        /// <summary>
        /// Root of the client's data store under the common application data folder. The settings
        /// file and its backup share one directory, so making the backup needs no directory
        /// creation.
        /// </summary>
        private static string DataStoreFilesPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "DataStore", "IoT-Client");

        private static string ConnectionSettingsRepositoryFile => Path.Combine(
            DataStoreFilesPath, "IoT.Client.CloudConnection.Contracts", "IConnectionSettings", "IConnectionSettings");

        private static string ConnectionSettingsRepositoryBackupFile => Path.Combine(
            DataStoreFilesPath, "IoT.Client.CloudConnection.Contracts", "IConnectionSettings", "IConnectionSettings_Backup");

        public Version FixForVersion => new Version(2, 7, 5, 0);

        public InstrumentRegistrationViaOrgManagementFix(ILoggingChannelFactory channelFactory,
            IConnectionSettingsRepository connectionSettingsRepository,
            IAuth0OptionsRepository auth0OptionsRepository)
        {
            _auth0OptionsRepository = auth0OptionsRepository;
            _connectionSettingsRepository = connectionSettingsRepository;
            _loggingChannel = channelFactory.CreateChannel(typeof(InstrumentRegistrationViaOrgManagementFix));
        }

        public bool Execute()
        {
            try
            {
                // Runs before any change so that the save below can be rolled back. When the
                // settings file is absent it does nothing, and the update below then returns
                // false.
                BackupRepositoryFiles();

                var updateRepositoryPropertiesSucceed = UpdateRepositoryProperties();

                // Only writes the Auth0 domain to the log; nothing here checks or changes the
                // Auth0 options.
                CheckAuth0OptionsRepository();

                // The backup is removed only when saving succeeded, so Undo after a false
                // result can restore it.
                if (updateRepositoryPropertiesSucceed)
                {
                    RemoveBackupRepositoryFiles();
                }

                return updateRepositoryPropertiesSucceed;
            }
            catch (Exception e)
            {
                // Exceptions are logged and rethrown rather than turned into false, so the caller
                // sees the failure and any backup file stays in place for Undo.
                _loggingChannel.LogException(() => "Error executing instrument registration via Org Management fix", e);
                throw;
            }
        }

        public bool IsMatch()
        {
            return File.Exists(ConnectionSettingsRepositoryFile);
        }

        public void SetPermissionAfterExecute()
        {
        }

        public void SetPermissionAfterUndo()
        {
        }

        public void Undo()
        {
            // After a successful Execute the backup has already been deleted, so this finds
            // nothing and returns.
            RestoreBackupRepositoryFiles();
        }

        private void RemoveBackupRepositoryFiles()
        {
            if (!File.Exists(ConnectionSettingsRepositoryBackupFile))
            {
                return;
            }

            File.Delete(ConnectionSettingsRepositoryBackupFile);

            _loggingChannel.Log(() => $"Successful deleted {ConnectionSettingsRepositoryBackupFile}");
        }

        private void BackupRepositoryFiles()
        {
            if (!File.Exists(ConnectionSettingsRepositoryFile))
            {
                return;
            }

            // Overwrites a backup left by an earlier run, so the backup holds the file as it stood
            // right before this Execute.
            File.Copy(ConnectionSettingsRepositoryFile, ConnectionSettingsRepositoryBackupFile, true);

            _loggingChannel.Log(() => $"Backup of file {ConnectionSettingsRepositoryFile} is created successfully.");
        }

        private bool UpdateRepositoryProperties()
        {
            if (UpdateConnectionSettingsRepository())
            {
                _loggingChannel.Log(() => "Successfully updated connection settings repository properties");

                return true;
            }

            _loggingChannel.Log(() => "Failed updating connection settings repository properties");

            return false;
        }

        private bool UpdateConnectionSettingsRepository()
        {
            // The edits go through the injected repository's Data rather than the file. This check
            // only returns false early when the file is absent.
            if (!File.Exists(ConnectionSettingsRepositoryFile))
            {
                return false;
            }

            // Clears five endpoint settings and sets HostName and RegisterInstrumentServiceUri.
            // Nothing reaches disk until TrySaveChanges below, and its result decides whether
            // Execute keeps the backup.
            _connectionSettingsRepository.Data.UrlPostGet = null;
            _connectionSettingsRepository.Data.SignInService = null;
            _connectionSettingsRepository.Data.LabListServiceUrl = null;
            _connectionSettingsRepository.Data.UrlPostUpdate = null;
            _connectionSettingsRepository.Data.CheckAuthenticationServiceUri = null;
            _connectionSettingsRepository.Data.HostName = "digital.example";
            _connectionSettingsRepository.Data.RegisterInstrumentServiceUri = "organizationmanagement/api/instruments/register";

            return _connectionSettingsRepository.TrySaveChanges();
        }

        private void CheckAuth0OptionsRepository()
        {
            // The message is built inside a lambda, so Data.Domain is read only when the channel
            // evaluates it.
            _loggingChannel.Log(() =>
                $"Domain of Auth0 is {_auth0OptionsRepository.Data.Domain}, Ensure correct Auth0 options are configured " +
                "before initiating instrument registration process");
        }

        private void RestoreBackupRepositoryFiles()
        {
            if (!File.Exists(ConnectionSettingsRepositoryBackupFile))
            {
                return;
            }

            // The backup replaces the current settings file and is consumed; net48's File.Move
            // does not overwrite, so the current file is deleted first.
            File.Delete(ConnectionSettingsRepositoryFile);
            File.Move(ConnectionSettingsRepositoryBackupFile, ConnectionSettingsRepositoryFile);

            _loggingChannel.Log(() => $"Successfully restored {ConnectionSettingsRepositoryFile} file");
        }
    }
}
