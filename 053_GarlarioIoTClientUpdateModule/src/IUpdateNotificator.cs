namespace Garlario.IoT.Client.UpdateModule
{
    /// <summary>
    /// Tells the user that an update is ready.
    /// </summary>
    public interface IUpdateNotificator
    {
        void Notify();
    }
}
