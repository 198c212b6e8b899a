/*
 * Remote-deployment payload holding the resource id, metadata, download link, token, size,
 * manifest, and CurrentMessage and NumberOfMessages counters.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class MessagePayload
    {
        public string ResourceId { get; set; }
        public ResourceMetadata ResourceMetadata { get; set; }
        public string DownloadUri { get; set; }
        public string AccessToken { get; set; }
        public long FileSizeInBytes { get; set; }
        public ManifestModel Manifest { get; set; }
        public int CurrentMessage { get; set; }
        public int NumberOfMessages { get; set; }
    }
}
