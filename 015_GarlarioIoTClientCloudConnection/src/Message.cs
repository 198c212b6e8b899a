using System;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    ///     Continuous Monitoring Message
    ///     communication over cloud
    /// </summary>
    public class Message : IMessage
    {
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
        /// payload of the message
        /// </summary>
        public object Payload { get; set; }

        /// <summary>
        ///     Gets or sets the instrument identifier.
        /// </summary>
        /// <value>
        ///     The instrument identifier.
        /// </value>
        public string InstrumentId { get; set; }
    }
}
