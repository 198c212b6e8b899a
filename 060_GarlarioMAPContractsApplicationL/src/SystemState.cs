namespace Garlario.MAP.Contracts.Application.LiveData
{
    /// <summary>
    /// Explicit values 0–9; NotConnected is the default value (0).
    /// </summary>
    public enum SystemState
    {
        NotConnected = 0,

        Idle = 1,

        Running = 2,

        Paused = 3,

        Error = 4,

        RestartRequired = 5,

        Stopped = 6,

        UserInteractionRequired = 7,

        SoftwareNotRunning = 8,

        Unknown = 9,
    }
}
