/*
 * Entry point that creates the installer and runs its prerequisite checks once.
 */
namespace IoT.Client.PreRequisitesInstaller
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            var installer = new InstallPrerequisites();
            installer.ExecuteInstall();
        }
    }
}
