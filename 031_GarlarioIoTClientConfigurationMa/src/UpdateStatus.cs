/*
 * States an update can reach, covering progress and failure kinds; numeric values follow
 * declaration order from 0.
 */
namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public enum UpdateStatus
    {
        New,
        Downloaded,
        DownloadFailed,
        Completed,
        Failed,
        ReadyForUpdate,
        CorruptedFile,
        UpdateInfoNoExist,
        IntegrityCheckFailed,
        Extracted,
        PackagesValidationFailed,
        UpdatingUpdaterAppFailed,
        /// <summary>
        /// From here the names switch to upper snake case, but the numbers still run on in order,
        /// so inserting a member shifts every later value.
        /// </summary>
        UPDATER_STOP_FAILED,
        UPDATE_FAILED,
        UPDATE_COMPLETED,
        COULD_NOT_DOWNLOAD,
        UNKNOWN_ERROR
    }
}
