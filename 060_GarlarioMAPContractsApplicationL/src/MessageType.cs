namespace Garlario.MAP.Contracts.Application.LiveData
{
    /// <summary>
    /// Values are pinned explicitly, so members can be reordered without changing their numbers.
    /// Never reuse a number.
    /// </summary>
    public enum MessageType
    {
        None = 0,

        InstrumentIsOffline = 1,

        InstrumentIsOnline = 2,

        InitializationCompletedSuccessfully = 3,

        InitializationCompletedWithErrors = 4,

        RunStarted = 5,

        RunIsPaused = 6,

        RunIsResumed = 7,

        RunCompletedSuccessfully = 8,

        RunCompletedWithWarnings = 9,

        RunCompletedWithErrors = 10,

        RunWasStopped = 11,

        UserInteractionRequired = 12,

        RecoveryStarted = 13,

        RecoveryCompleted = 14,
    }
}
