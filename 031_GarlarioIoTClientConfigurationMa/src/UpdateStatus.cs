namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    /// <summary>
    /// Stages and failure states of an update, from New through Downloaded, Extracted and
    /// ReadyForUpdate to Completed.
    /// </summary>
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
        UpdatingUpdaterAppFailed
    }
}
