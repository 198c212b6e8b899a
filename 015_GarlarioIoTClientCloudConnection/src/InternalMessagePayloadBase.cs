using System;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Base for the polymorphic Payload of InternalMessage; the virtual members let one type carry
    /// either property-update or deployment data.
    /// </summary>
    public abstract class InternalMessagePayloadBase
    {
        /// <summary>
        /// Every concrete payload must supply ResourceId.
        /// </summary>
        public abstract string ResourceId { get; set; }
        /// <summary>
        /// Kept as a constant string per subclass, so renaming the class does not change this
        /// value.
        /// </summary>
        public abstract string UniqueClassName { get; }

        /// <summary>
        ///     Gets or sets the access token.
        /// </summary>
        /// <value>
        ///     The access token.
        /// </value>
        public virtual string AccessToken { get; set; }

        /// <summary>
        ///     Gets or sets the resource metadata.
        /// </summary>
        /// <value>
        ///     The resource metadata.
        /// </value>
        public virtual InternalRemoteDeploymentResourceMetadata ResourceMetadata { get; set; }

        /// <summary>
        ///     Gets or sets the download URI.
        /// </summary>
        /// <value>
        ///     The download URI.
        /// </value>
        public virtual string DownloadUri { get; set; }

        /// <summary>
        ///     Gets or sets the size of the file in bytes.
        /// </summary>
        /// <value>
        ///     The size of the file in bytes.
        /// </value>
        public virtual long FileSizeInBytes { get; set; }

        /// <summary>
        ///     Gets or sets the manifest.
        /// </summary>
        /// <value>
        ///     The manifest.
        /// </value>
        public virtual ManifestModel Manifest { get; set; }

        /// <summary>
        /// Type, Value and LastUpdatedOn are overridden only by the property-update payload.
        /// </summary>
        public virtual string Type { get; set; }

        public virtual string Value { get; set; }

        public virtual DateTime LastUpdatedOn { get; set; }

        /// <summary>
        /// CurrentMessage and NumberOfMessages are overridden only by the remote deployment
        /// payload.
        /// </summary>
        public virtual int CurrentMessage { get; set; }

        public virtual int NumberOfMessages { get; set; }
    }
}
