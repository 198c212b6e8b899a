namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Used to mark progress within the IoT client lifecycle
    /// </summary>
    public enum InternalMessageStatus
    {
        /// <summary>
        /// Values are set explicitly; persisted numbers depend on them, so keep them unchanged.
        /// </summary>
        Pending = 0,
        PendingDeletion = 1,
        Downloaded = 2,
        TokenRequest = 3,
        InvalidToken = 4,
        PendingDownload = 5,
        ProcessingInProgress = 6,
        ProcessingFailed = 7,
        // Names the remote deployment module uses for the states above.
        FailedDeleted = PendingDeletion,
        ProcessingFinished = Downloaded,
        TokenExpired = InvalidToken,
        DownloadAndInstallationStartWasRequested = PendingDownload
    }
}
