using System;
using Newtonsoft.Json;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Message sent between local modules within CloudConnection and DeviceSoftware
    /// </summary>
    public class InternalMessage
    {
           #region Properties
        /// <summary>
        ///     Gets or sets the message type.
        /// </summary>
        /// <value>
        ///     The message type.
        /// </value>
        public string MessageType { get; set; }

        /// <summary>
        ///     Gets or sets the send time.
        /// </summary>
        /// <value>
        ///     The send time.
        /// </value>
        public DateTime SendTime { get; set; }

        /// <summary>
        ///     Gets or sets the version.
        /// </summary>
        /// <value>
        ///     The version.
        /// </value>
        public int Version { get; set; }

        /// <summary>
        /// Custom converter is needed to correctly parse the payload
        /// </summary>
        [JsonConverter(typeof(InternalMessagePayloadJsonConverter))]
        public InternalMessagePayloadBase Payload { get; set; }

        /// <summary>
        ///     Gets or sets the instrument identifier.
        /// </summary>
        /// <value>
        ///     The instrument identifier.
        /// </value>
        public string InstrumentId { get; set; }

        /// <summary>
        /// Related to Remote Deployment. <see cref="InternalRemoteDeploymentDownloadHandler"/>
        /// </summary>
        public long CountOfAllChunks { get; set; }
        /// <summary>
        /// Related to Remote Deployment. <see cref="InternalRemoteDeploymentDownloadHandler"/>
        /// </summary>
        public int CountOfDownloadedChunks { get; set; }

        /// <summary>
        /// Compared against DateTime.UtcNow, so this must be set as a UTC time or the expiry check
        /// shifts by the local offset.
        /// </summary>
        public DateTime TokenExpireTime { get; set; }

        /// <summary>
        /// Computed on every read and has no setter; a default TokenExpireTime of DateTime.MinValue
        /// always counts as expired.
        /// </summary>
        public bool IsTokenExpired
        {
            get { return TokenExpireTime < DateTime.UtcNow; }
        }

        /// <summary>
        /// Defaults to Pending (0) when absent from serialized data.
        /// </summary>
        public InternalMessageStatus MessageStatus { get; set; }

        /// <summary>
        /// Decides whether the message has been persisted after its last update. If it has NOT been updated 
        /// after persisting the persist mechanism does NOT overwrite the file. This flag only has meaning in
        /// the context of updatable messages. 
        /// </summary>
        public bool MessagePersisted { get; set; }

        /// <summary>
        /// Decides whether an ack was send for the message in the current session. If it has NOT been sent 
        /// after the application is restarted, the message will be sent as ack (if the message
        /// itself tells that an ack should be send).
        /// </summary>
        public bool AckWasSend { get; set; }

        #endregion
    }
}
