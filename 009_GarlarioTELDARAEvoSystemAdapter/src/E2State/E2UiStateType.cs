namespace Garlario.TELDARA.EvoSystemAdapter.E2State
{
    /// <summary>
    /// Class for EVOware UI state types.
    /// </summary>
    public enum E2UiStateType
    {
        /// <summary>Unknown EVOware UI state type?</summary>
        Unknown = 0,

        /// <summary>User is in typing in login and password.</summary>
        Login = 1,

        /// <summary>User has to select one of two buttons for user input.</summary>
        StartupSelection = 2,

        /// <summary>User has to select a file to load</summary>
        FileSelection = 3,

        /// <summary>Device is doing nothing, waiting to be loaded up.</summary>
        RunIdle = 4,

        /// <summary>Device loads following sequence.</summary>
        RunInitialization = 5,

        /// <summary>Device is waiting for method to finish.</summary>
        RunRunning = 6,

        /// <summary>Device is waiting for running action to become paused.</summary>
        RunPausedRequested = 7,

        /// <summary>Device is currently paused by user.</summary>
        RunPaused = 8,

        /// <summary>Device has finished the given procedure.</summary>
        RunFinished = 9,

        /// <summary>Device has aborted by user request.</summary>
        RunAborted = 10,

        /// <summary>Device was requested to stop</summary>
        RunStopRequested = 11,   
        
        /// <summary>Device is stopped</summary>
        RunStopped = 12,

        /// <summary>Catch all state indicates an invalid state! Should never occur!!!</summary>
        CatchAllInvalid = 13,
        // Names used by 012 EVOAdapter.
        SYSTEM_IDLE = FileSelection,
        RUN_READY = RunIdle,
        RUN_FINISHED = RunFinished,
        RUN_PAUSED = RunPaused,
        RUN_RUNNING = RunRunning,
        RUN_ABORTED = RunAborted,
        INITIALIZE = RunInitialization,
        PAUSING = RunPausedRequested,
        RESUMING = 14
    }
}
