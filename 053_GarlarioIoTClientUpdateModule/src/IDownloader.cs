namespace Garlario.IoT.Client.UpdateModule
{
    /// <summary>
    /// Downloads one file of the cloud service, given by the path of its URI, into a local file.
    /// </summary>
    public interface IDownloader
    {
        Task<UpdateState> TryDownloadAsync(string relativeUri, string targetFile);
    }
}
