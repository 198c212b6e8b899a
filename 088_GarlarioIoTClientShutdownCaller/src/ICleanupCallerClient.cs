namespace Garlario.IoT.Client.ShutdownCaller
{
    /// <summary>
    /// Asks the running IoT client to clean up and shut down.
    /// </summary>
    public interface ICleanupCallerClient
    {
        /// <summary>
        /// Returns once the IoT client has accepted the request; throws a TimeoutException when no
        /// IoT client answers.
        /// </summary>
        void ShutdownIoTClient();
    }
}
