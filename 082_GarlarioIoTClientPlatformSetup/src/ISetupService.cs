namespace Garlario.IoT.Client.PlatformSetup
{
    /// <summary>
    /// A module's part of the platform setup; every registered one runs once after the new module
    /// files are in place, before the client starts them.
    /// </summary>
    public interface ISetupService
    {
        void Update();
    }
}
