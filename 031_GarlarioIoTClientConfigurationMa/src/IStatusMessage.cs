namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    /// <summary>
    /// Defines the <see cref="IStatusMessage" />.
    /// </summary>
    public interface IStatusMessage
    {
        /// <summary>
        /// Gets or sets the Status.
        /// </summary>
        string Status { get; set; }

        /// <summary>
        /// Gets or sets the UpdateTime.
        /// </summary>
        string UpdateTime { get; set; }

        /// <summary>
        /// Gets or sets the Message.
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// Gets or sets the ErrorCode.
        /// </summary>
        int ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the ErrorDetails.
        /// </summary>
        string ErrorDetails { get; set; }

        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// Gets or sets the MessageType.
        /// </summary>
        MessageType MessageType { get; set; }

        /// <summary>
        /// Gets or sets the InternalId used in software when there is no cloud message id as reference.
        /// </summary>
        string InternalId { get; set; }
    }
}
