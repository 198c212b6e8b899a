using System;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    ///     Contains all settings needed for connecting and providing service infos
    /// </summary>
    public interface IConnectionSettings : IProxySettings, IServiceInfo
    {
        /// <summary>
        /// Connection and identity values are all strings, so port and timeout text is parsed by
        /// the caller.
        /// </summary>
        string AppKey { get; set; }
        string Alias { get; set; }
        string Guid { get; set; }
        string ControllingApplication { get; set; }
        string UrlPostGet { get; set; }
        string SoftwareVersion { get; set; }
        string SerialNumber { get; set; }
        string Location { get; set; }
        string WebcamUrl { get; set; }

        /// <summary>
        /// Get-only, unlike the settable settings around it.
        /// </summary>
        string GetAlternateHostname { get; }

        /// <summary>
        /// Held as text.
        /// </summary>
        string CustomSsl { get; set; }

        /// <summary>
        /// The value will be empty if not connected.
        /// </summary>
        string IoTHubUri { get; }

        /// <summary>
        /// Text, so it must be parsed before use.
        /// </summary>
        string ConnectionTimeoutInSeconds { get; set; }

        string FileUploadHostName { get; set; }

        /// <summary>
        ///     This value represents the last time the <see cref="Alias" />
        /// </summary>
        DateTime AliasLastUpdatedOn { get; set; }

        /// <summary>
        /// The connection string for ORG management of the instrument, used to communicate with the
        /// IoT hub
        /// </summary>
        string OrgManagementInstrumentConnectionString { get; set; }
        }
}
