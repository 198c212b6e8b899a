/*
 * Kinds of live-view messages, covering online state, initialization, the run lifecycle, recovery
 * and instrument details.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    /// <summary>
    /// Type of message to display on live view
    /// </summary>
    public enum LiveMessageType
    {
        /// <summary>
        /// None is 0, which is also the default for an uninitialized field.
        /// </summary>
        None,

        InstrumentIsOffline,

        InstrumentIsOnline,

        InitializationCompletedSuccessfully,

        InitializationCompletedWithErrors,

        RunStarted,

        RunIsPaused,

        RunIsResumed,

        RunCompletedSuccessfully,

        RunCompletedWithWarnings,

        RunCompletedWithErrors,

        RunWasStopped,

        UserInteractionRequired,

        RecoveryStarted,

        RecoveryCompleted,

        System,

        InstrumentName,

        Webcam,

        InstrumentState,

        SoftwareVersion,

        ControlApplicationName,

        LoggedInUser,

        /// <summary>
        /// Custom is last at 22, counting up from None at 0.
        /// </summary>
        Custom
    }
}
