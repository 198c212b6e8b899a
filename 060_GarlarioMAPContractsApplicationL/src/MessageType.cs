/*
 * Message categories carry explicit values from 0 to 54, so stored or transmitted numbers map to
 * members by value.
 */
namespace Garlario.MAP.Contracts.Application.LiveData
{
    public enum MessageType
    {
        /// <summary>
        /// None is 0, the value that a default or uninitialized MessageType field holds.
        /// </summary>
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

        InstrumentError = 15,

        LabwareError = 16,

        LabwareCollision = 17,

        LiquidError = 18,

        UserAborted = 19,

        UserError = 20,

        InstrumentState = 21,

        InstrumentStatus = 22,

        LabwareMovement = 23,

        LiquidHandlingInstruction = 24,

        UserAction = 25,

        LabwareInfo = 26,

        LoggedOnUser = 27,

        LogoUri = 28,

        NewLot = 29,

        CustomInfo = 30,

        UserLogIn = 31,

        CarrierPositionUpdate = 32,

        MeasurementDataUpdate = 33,

        ResultsUpdate = 34,

        ErrorLog = 35,

        SupplyLevelsUpdate = 36,

        SafetyEvent = 37,

        HotelStatus = 38,

        InstrumentStatusUpdate = 39,

        CustomError = 40,

        ProtocolEvent = 41,

        SystemEvent = 42,

        /// <summary>
        /// Undefined (43) and Unknown (53) are separate members, and casting 43 yields Undefined,
        /// not Unknown.
        /// </summary>
        Undefined = 43,

        ApplicationError = 44,

        ApplicationStopped = 45,

        ErrorRecovery = 46,

        Message = 47,

        /// <summary>
        /// RunStart (48) and RunStarted (5) are distinct values that compare unequal, so a switch
        /// case on one does not match the other.
        /// </summary>
        RunStart = 48,

        RunStop = 49,

        RunSuccess = 50,

        RunWarning = 51,

        SevereError = 52,

        Unknown = 53,

        /// <summary>
        /// UserInputRequired (54) is the highest value and is separate from UserInteractionRequired
        /// (12).
        /// </summary>
        UserInputRequired = 54,
    }
}
