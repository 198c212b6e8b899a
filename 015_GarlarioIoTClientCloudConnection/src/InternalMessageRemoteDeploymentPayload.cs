namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Payload describing a remotely deployed package: where to fetch it, its size, manifest and
    /// access token.
    /// </summary>
    public class InternalMessageRemoteDeploymentPayload : InternalMessagePayloadBase
    {
        /// <summary>
        /// Literal matches the class name; keep the two in step if the class is renamed.
        /// </summary>
        public override string UniqueClassName => "InternalMessageRemoteDeploymentPayload";
        public override string ResourceId { get; set; }

        /// <summary>
        /// Travels with the payload so the download can use it; paired with TokenExpireTime on the
        /// enclosing message.
        /// </summary>
        public override string AccessToken { get; set; }

        /// <summary>
        ///     Gets or sets the resource metadata.
        /// </summary>
        /// <value>
        ///     The resource metadata.
        /// </value>
        public override InternalRemoteDeploymentResourceMetadata ResourceMetadata { get; set; }

        /// <summary>
        ///     Gets or sets the download URI.
        /// </summary>
        /// <value>
        ///     The download URI.
        /// </value>
        public override string DownloadUri { get; set; }

        /// <summary>
        ///     Gets or sets the size of the file in bytes.
        /// </summary>
        /// <value>
        ///     The size of the file in bytes.
        /// </value>
        public override long FileSizeInBytes { get; set; }

        /// <summary>
        ///     Gets or sets the manifest.
        /// </summary>
        /// <value>
        ///     The manifest.
        /// </value>
        public override ManifestModel Manifest { get; set; }

        /// <summary>
        /// CurrentMessage and NumberOfMessages give this payload's position within a sequence of
        /// messages, for example 2 of 5.
        /// </summary>
        public override int CurrentMessage { get; set; }

        public override int NumberOfMessages { get; set; }

    }
}
