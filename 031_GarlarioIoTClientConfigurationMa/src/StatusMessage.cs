namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    using Newtonsoft.Json;

    /// <summary>
    /// Defines the <see cref="StatusMessage" />.
    /// </summary>
    public class StatusMessage : IStatusMessage
    {
        /// <summary>
        /// Gets or sets the Status.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the UpdateTime.
        /// </summary>
        public string UpdateTime { get; set; }

        /// <summary>
        /// Gets or sets the Message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the ErrorCode.
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the ErrorDetails.
        /// </summary>
        public string ErrorDetails { get; set; }

        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the InternalId used in software when there is no cloud message id as reference.
        /// </summary>
        public string InternalId { get; set; }

        /// <summary>
        /// Gets or sets the MessageType.
        /// </summary>
        [JsonIgnore] //This property should not be present in the DB object
        public MessageType MessageType { get; set; }
    }
}
