/*
 * Downloads a message's digital content and returns an outcome code.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public interface IDownloader
    {
        DownloadDigitalContentResult DownloadDigitalContentOfMessage(InternalMessage messageToDownload);
    }
}
