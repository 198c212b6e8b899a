/*
 * Moves the SystemInfo file in the FluentEvo data-store folder aside as Backup_SystemInfo, and can
 * put it back. IsMatch requires SystemInfo to exist, so once Execute succeeds the fix no longer
 * matches. Undo copies the backup over SystemInfo and removes the backup. SetPermissionAfterUndo
 * then grants access on the restored file through the base class helper.
 */
using System;
using System.IO;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Updater.Versions
{
    internal class FluentHardwarePathFix : VersionFixBase, IVersionFix
    {
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// Rebuilt from the common application data folder on every read; no path is cached.
        /// </summary>
        private static string HardwareInfoFile => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Garlario",
            "DataStore",
            "IoT-Client",
            "IoT.Client.ConfigurationManagement.FluentEvo");

        private const string SYSTEM_INFO_FILE = "SystemInfo";
        private const string BACKUP_SYSTEM_INFO_FILE = "Backup_SystemInfo";

        public FluentHardwarePathFix(ILoggingChannelFactory channelFactory)
        {
            _loggingChannel = channelFactory.CreateChannel(typeof(FluentHardwarePathFix));
        }

        public override Version FixForVersion { get; } = new Version(2, 0, 0, 0);

        public override bool IsMatch()
        {
            return File.Exists(Path.Combine(HardwareInfoFile, SYSTEM_INFO_FILE));
        }

        public override bool Execute()
        {
            try
            {
                // Copy comes before delete, so if the copy throws, the original stays in place and
                // false is returned. The overwrite flag lets a backup left by an earlier run be
                // replaced.
                File.Copy(Path.Combine(HardwareInfoFile, SYSTEM_INFO_FILE), Path.Combine(HardwareInfoFile, BACKUP_SYSTEM_INFO_FILE), true);
                File.Delete(Path.Combine(HardwareInfoFile, SYSTEM_INFO_FILE));
                return true;
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Execution filed",
                    e);
                return false;
            }
        }

        public override void Undo()
        {
            try
            {
                // If the backup is missing, the copy throws and the exception is only logged,
                // leaving SystemInfo absent.
                File.Copy(Path.Combine(HardwareInfoFile, BACKUP_SYSTEM_INFO_FILE), Path.Combine(HardwareInfoFile, SYSTEM_INFO_FILE), true);
                File.Delete(Path.Combine(HardwareInfoFile, BACKUP_SYSTEM_INFO_FILE));
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Execution of undo filed",
                    e);
            }
        }

        public override void SetPermissionAfterUndo()
        {
            try
            {
                SetAccessControl(Path.Combine(HardwareInfoFile, SYSTEM_INFO_FILE));
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot set file access control: " + Path.Combine(HardwareInfoFile, SYSTEM_INFO_FILE),
                    e);
            }
        }
    }
}
