namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Severity of message on live view
    /// </summary>
    public enum MessageSeverity
    {
        /// <summary>
        /// Ordered from Other (0) to Error (4).
        /// </summary>
        Other,
        Comment,
        Info,
        Warning,
        Error
    }
}
