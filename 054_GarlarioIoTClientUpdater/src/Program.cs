/*
 * Entry point of the updater. Main builds the container, keeps the logging factory and zip utility
 * in static fields, and runs a version fix if asked; that run always exits the process. It then
 * relaunches itself elevated when not an administrator, and runs one of two update paths. With
 * "updateupdaterappfolder" it stops the apps, refreshes the updater folder and restarts them.
 * Otherwise it checks for pending updates, backs up, applies and completes the update, and
 * restores the apps on any failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Updater
{
    /// <summary>
    /// Platform handling updates
    /// </summary>
    internal static class Program
    {
        #region privates

        /// <summary>
        /// All three are set once in Main; the channel is created only after the version fixes, so
        /// code on that path cannot use it.
        /// </summary>
        private static ILoggingChannel _loggingChannel;
        private static ILoggingChannelFactory _loggingFactory;
        private static IZipFileUtility _zipFileUtility;

        /// <summary>
        /// Handling Updates including the IoT Client Updater it self
        /// </summary>
        /// <param name="args">Possible console arguments</param>
        private static void Main(string[] args)
        {
            var instanceFactory = InstanceFactory.Instance();
            _loggingFactory = instanceFactory.Get<ILoggingChannelFactory>();
            _zipFileUtility = instanceFactory.Get<IZipFileUtility>();

            // With "versionfix" the process exits inside this call, before the admin check, so
            // that run is never relaunched elevated.
            ExecuteVersionFixes(args);

            _loggingChannel = _loggingFactory.CreateChannel(typeof(Program));

            // May end this process after starting an elevated copy; if already admin or the
            // relaunch fails, the update goes on here.
            ForceForAdminRights(args);

            ProcessUpdates(args);

            // Every path that gets this far ends with exit code 0.
            Environment.Exit(0);
        }

        private static void ProcessUpdates(string[] args)
        {
            var updateManager = new UpdateManager(_loggingFactory, _zipFileUtility, new FileProcessor(_loggingFactory), "");

            // Only the first argument is checked; this branch skips the pending-update check,
            // backup, release note and cleanup.
            if (IsArgumentForUpdateAppUpdaterFolder(args))
            {
                UpdateUpdaterAppFolder(updateManager);
                return;
            }

            RunUpdates(updateManager);
        }

        private static void UpdateUpdaterAppFolder(UpdateManager updateManager)
        {
            updateManager.StopApps();
            updateManager.UpdateUpdaterAppFolder();

            // Status messages are saved only when the folder update produced any; the apps restart
            // either way.
            if (updateManager.StatusMessages.Count > 0)
            {
                updateManager.SaveStatusMessages();
            }

            updateManager.StartApps();
        }

        private static bool IsArgumentForUpdateAppUpdaterFolder(string[] args)
        {
            return args != null && args.Any() && args[0] == "updateupdaterappfolder";
        }

        private static void RunUpdates(UpdateManager updateManager)
        {
            // With nothing pending, no app is stopped and the message stays up for three seconds.
            if (!updateManager.AreTherePendingUpdates())
            {
                Console.WriteLine("Your system is up to date...");
                Thread.Sleep(3000);

                return;
            }

            Console.WriteLine("Update started, please wait...");
            _loggingChannel.Log(() => "Update started", Severity.Debug);

            updateManager.StopApps();

            // Each step runs only if the one before succeeded: readiness, then backup, then the
            // update; the first false goes to the failure path.
            if (!updateManager.IsReadyForUpdate() || !updateManager.Backup() || !ApplyUpdate(updateManager))
            {
                Console.WriteLine("Cannot update IoT-Client, please try again later");
                Console.WriteLine("IoT-Client is starting...");
                Thread.Sleep(3000);
                updateManager.ShowUpdateFailedNotification();
                updateManager.StartApps();
                // Exiting here keeps the success steps below from running after a failed update.
                Environment.Exit(0);
            }

            // Success order: status messages saved, update completed, release note copied, then
            // "Updater" cleaned up before the apps restart.
            updateManager.SaveStatusMessages();
            updateManager.CompleteUpdate();
            updateManager.CopyReleaseNote();
            updateManager.Cleanup("Updater");

            Console.WriteLine("IoT-Client is starting...");
            Thread.Sleep(3000);
            updateManager.StartApps();
        }

        private static void ExecuteVersionFixes(string[] args)
        {
            // Only an exact first argument "versionfix" goes on; null or empty args return at
            // once.
            if (args == null || !args.Any() || args[0] != "versionfix")
            {
                return;
            }

            var versionFixer = new Updater();
            if (versionFixer.ApplyVersionFixes())
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client_Backup");
                // File.WriteAllText needs the backup folder to exist already; it does not create
                // it.
                File.WriteAllText(Path.Combine(path, "VersionFixed.txt"), "Successful");
            }

            Environment.Exit(0);
        }

        /// <summary>
        /// Tries to apply the update
        /// </summary>
        /// <param name="updateManager">UpdateManager to use</param>
        /// <returns>true if applying the update was successful</returns>
        private static bool ApplyUpdate(UpdateManager updateManager)
        {
            // Integrity-check files are removed first; an exception from either call becomes
            // false, so RunUpdates takes its failure path.
            try
            {
                updateManager.RemoveBackwardCompatibilityIntegrityCheckFiles();
                return updateManager.ApplyUpdate();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Forces to restart updater with admin rights if user is administrator.</summary>
        private static void ForceForAdminRights(string[] args)
        {
            if (IsAdministrator())
            {
                return;
            }

            // With no entry assembly there is nothing to relaunch, and the run goes on without
            // elevation.
            var assembly = Assembly.GetEntryAssembly();
            if (assembly == null)
            {
                return;
            }

            // Example: C:\App\tool.dll becomes C:\App\tool.exe; the match ignores case, and a path
            // ending in .exe stays as it is.
            var dllPath = assembly.Location;
            // Where the entry assembly is a .dll, the .exe host beside it is what gets relaunched
            // with runas.
            var exePath = System.Text.RegularExpressions.Regex.Replace(dllPath, @"\.dll", ".exe", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            var exeStartInfo = new ProcessStartInfo
            {
                UseShellExecute = true,
                WorkingDirectory = Environment.CurrentDirectory,
                FileName = exePath,
                Verb = "runas"
            };

            try
            {
                // Only the updater-folder argument is passed on, in quotes; any other arguments
                // are dropped.
                if (IsArgumentForUpdateAppUpdaterFolder(args))
                {
                    exeStartInfo.Arguments = $"\"{args[0]}\"";
                }

                Process.Start(exeStartInfo);
                // This process ends once the elevated copy has started; if the prompt is declined,
                // Process.Start throws and the catch lets this run go on.
                Environment.Exit(0);
            }
            catch
            {
                Console.WriteLine("This program must be run as an administrator!");
            }
        }

        private static bool IsAdministrator()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        #endregion
    }
}
