using System;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    ///     Message which is send via cloud
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        ///     Gets or sets the instrument identifier.
        /// </summary>
        /// <value>
        ///     The instrument identifier.
        /// </value>
        string InstrumentId { get; set; }

        /// <summary>
        ///     Gets or sets the message type.
        /// </summary>
        /// <value>
        ///     The message type.
        /// </value>
        string MessageType { get; set; }

        /// <summary>
        /// The payload of the message
        /// </summary>
        object Payload { get; set; }

        /// <summary>
        ///     Gets or sets the send time.
        /// </summary>
        /// <value>
        ///     The send time.
        /// </value>
        DateTime SendTime { get; set; }

        /// <summary>
        ///     Gets or sets the version.
        /// </summary>
        /// <value>
        ///     The version.
        /// </value>
        int Version { get; set; }
    }
}
