/*
 * Moves the QcDataRepository file in the IConfigurationManagementRepository data-store folder
 * aside as Backup_QcDataRepository, and can move it back. Execute and Undo both copy first and
 * delete second. Once Execute succeeds, IsMatch no longer holds. After Undo,
 * SetPermissionAfterUndo grants access on the restored path through the base helper.
 */
using System;
using System.IO;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Updater.Versions
{
    internal class QcDataPathFix : VersionFixBase, IVersionFix
    {
        private readonly ILoggingChannel _loggingChannel;
        private static string QcDataPath => Path.Combine(
            Environment.GetFolderPath(
                Environment.SpecialFolder.CommonApplicationData),
            "Garlario",
            "DataStore",
            "IoT-Client",
            "IoT.Client.ConfigurationManagement.Contracts",
            "IConfigurationManagementRepository");

        private const string BACKUP_QCDATA_REPOSITORY = "Backup_QcDataRepository";
        private const string QCDATA_REPOSITORY = "QcDataRepository";

        public QcDataPathFix(ILoggingChannelFactory channelFactory)
        {
            _loggingChannel = channelFactory.CreateChannel(typeof(QcDataPathFix));
        }

        public override Version FixForVersion { get; } = new Version(2, 0, 0, 0);

        public override bool IsMatch()
        {
            return File.Exists(Path.Combine(QcDataPath, QCDATA_REPOSITORY));
        }

        public override bool Execute()
        {
            try
            {
                // If the copy fails, the original stays in place and false is returned. If the
                // delete fails, false is also returned, but both files are left on disk.
                File.Copy(Path.Combine(QcDataPath, QCDATA_REPOSITORY), Path.Combine(QcDataPath, BACKUP_QCDATA_REPOSITORY), true);
                File.Delete(Path.Combine(QcDataPath, QCDATA_REPOSITORY));
                return true;
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot execute version fix", e);
                return false;
            }
        }

        public override void Undo()
        {
            try
            {
                // Undo returns nothing, so a failed copy or delete shows up only in the log.
                File.Copy(Path.Combine(QcDataPath, BACKUP_QCDATA_REPOSITORY), Path.Combine(QcDataPath, QCDATA_REPOSITORY), true);
                File.Delete(Path.Combine(QcDataPath, BACKUP_QCDATA_REPOSITORY));
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot undo version fix", e);
            }
        }

        public override void SetPermissionAfterUndo()
        {
            try
            {
                // A failure here is only logged, so the caller carries on.
                SetAccessControl(Path.Combine(QcDataPath, QCDATA_REPOSITORY));
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Cannot set file access control: " + Path.Combine(QcDataPath, QCDATA_REPOSITORY),
                    e);
            }
        }
    }
}
