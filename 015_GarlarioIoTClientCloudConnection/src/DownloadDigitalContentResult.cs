/*
 * Outcome codes for downloading a message's digital content, including chunk and token results.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public enum DownloadDigitalContentResult
    {
        Default = 0,
        DownloadFailed,
        TokenExpired,
        ChunkDownloadFailed,
        ChunkDownloadSuccessful,
        PersistingChunkFailed,
        PersistingChunkSuccessful,
        DownloadSuccessful,
        PreparationOfDownloadFailed,
        ChunkAlreadyExist,
        /// <summary>
        /// Alias that shares DownloadSuccessful's value, so both names compare equal.
        /// </summary>
        Success = DownloadSuccessful,
    }
}
