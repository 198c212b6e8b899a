/*
 * Kinds of live data, covering custom messages, run details, instrument identity and connection
 * changes.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Type of live data
    /// </summary>
    public enum LiveDataTypes
    {
        /// <summary>
        /// Values count up from 0 in declaration order, so reordering the members changes their
        /// numbers.
        /// </summary>
        CustomMessageText,
        
        CustomMessageType,

        CustomMessageRecipients,

        LoggedInUser,

        RunName,

        MessageType,

        MessageText,

        MessageSeverity,

        RunState,

        InstrumentState,

        InstrumentId,

        InstrumentName,

        ControlApplicationName,
        
        EstimatedEndTime,

        StartTime,

        WebcamUrl,

        ProgressBarPercentage,

        SoftwareVersion,

        IoTHubConnectionChanged
    }
}
