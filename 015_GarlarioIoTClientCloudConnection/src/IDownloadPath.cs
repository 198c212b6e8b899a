/*
 * Supplies a single folder path for downloads.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public interface IDownloadPath
    {
        string FolderPath { get; }
    }
}
