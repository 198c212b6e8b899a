using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Updater
{
    /// <summary>
    /// For managing the processes of the IoT Client
    /// </summary>
    internal class ProcessService
    {
        #region Privates

        private readonly ILoggingChannel _loggingChannel;

        #endregion

        #region Constructors

        internal ProcessService(ILoggingChannelFactory channelFactory)
        {
            _loggingChannel = channelFactory.CreateChannel(typeof(ProcessService));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts an application process
        /// </summary>
        /// <remarks>
        /// Does nothing if the process is already running.
        /// </remarks>
        /// <param name="path">Folder of the application</param>
        /// <param name="appName">application name (.exe)</param>
        /// <param name="processWindowIsAllowedToHide">If true the application window is hidden</param>
        internal void Start(string path, string appName, bool processWindowIsAllowedToHide)
        {
            var processes = Process.GetProcesses();
            // Matches by name suffix, so any running process whose name ends with appName counts
            // as already running.
            if (processes.Any(p => NameOf(p).EndsWith(appName)))
            {
                return;
            }

            var processClient = new Process();
            var clientInfo = processClient.StartInfo;
            // Path joined with a backslash, so this only forms a valid path on Windows.
            clientInfo.FileName = path + "\\" + appName + ".exe";
            // Shell execute is needed for WindowStyle to take effect.
            clientInfo.UseShellExecute = true;
            clientInfo.WorkingDirectory = path;

            if (processWindowIsAllowedToHide)
            {
                clientInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }

            processClient.StartInfo = clientInfo;
            processClient.Start();
            _loggingChannel.Log(() => $"{appName} started", Severity.Info);
        }

        /// <summary>
        /// Stops all Garlario.IoT.Client.* processes
        /// </summary>
        internal void StopAllIoTClientApps()
        {
            // Matches any process name containing the client prefix, while the updater itself is
            // left out so it does not kill itself.
            var processes = Process
                .GetProcesses().Where(p => NameOf(p).Contains("Garlario.IoT.Client.")
                    && !NameOf(p).Contains("Garlario.IoT.Client.Updater"));
            foreach (var process in processes)
            {
                try
                {
                    Console.WriteLine($"{process.ProcessName} is closing");

                    var processStopApp = new Process();
                    var stopInfo = new ProcessStartInfo
                    {
                        WindowStyle = ProcessWindowStyle.Hidden, FileName = "C:\\Windows\\System32\\taskkill.exe",
                        Verb = "runas",
                        Arguments = "/F /IM \"" + process.ProcessName + ".exe\"",
                    };
                    processStopApp.StartInfo = stopInfo;
                    processStopApp.Start();

                    _loggingChannel.Log(() => $"{process.ProcessName} stopped", Severity.Info);
                    // taskkill runs without waiting for it to finish; the pause gives it time
                    // before the next process or file access.
                    Thread.Sleep(3000);
                }
                catch
                {
                    Console.WriteLine($"{process.ProcessName} cannot stop");
                    _loggingChannel.Log(() => $"cannot stop {process.ProcessName}", Severity.Error);
                }
            }
        }

        /// <summary>
        /// Mono reads a process name only when asked, and throws for a process that has ended since
        /// the list was taken; such a process has no name to match.
        /// </summary>
        private static string NameOf(Process process)
        {
            try
            {
                return process.ProcessName;
            }
            catch (InvalidOperationException)
            {
                return string.Empty;
            }
        }

        #endregion
    }
}
