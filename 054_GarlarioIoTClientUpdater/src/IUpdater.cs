namespace Garlario.IoT.Client.Updater
{
    /// <summary>
    /// Applies the pending packages, with the readiness check, backup and restore around it.
    /// </summary>
    public interface IUpdater
    {
        bool Update();

        bool IsReadyForUpdate();

        bool Backup();

        bool Restore();
    }
}
