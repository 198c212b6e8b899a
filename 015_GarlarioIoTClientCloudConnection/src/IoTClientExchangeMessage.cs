using System;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Reports the state of an exchange for one instrument and resource.
    /// </summary>
    public class IoTClientExchangeMessage
    {
        public string InstrumentId { get; set; }

        public string ResourceId { get; set; }

        public ExchangeStateGroup StateGroup { get; set; }
        /// <summary>
        /// Defaults to the UTC creation time unless overwritten.
        /// </summary>
        public DateTime SentDateTime { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Free-form text read together with StateGroup.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Combination of state group and state as string
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// This is the placeholder to add logs related to the
        /// current state group and state.
        /// </summary>
        public string AdditionalData { get; set; }

    }
}
