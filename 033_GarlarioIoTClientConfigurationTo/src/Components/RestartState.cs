namespace Garlario.IoT.Client.Common.Components
{
    /// <summary>
    /// Set while the IoT client is being stopped and started again; the main window stays open
    /// until it is cleared.
    /// </summary>
    public static class RestartState
    {
        public static bool IsRestarting { get; set; }
    }
}
