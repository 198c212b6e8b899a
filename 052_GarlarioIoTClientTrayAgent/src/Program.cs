/*
 * Starts the tray agent. It points the working directory at the executable's folder and resolves
 * services from the container. It builds the TrayContext and launches the EntryPoint process when
 * the instrument is registered and the process is not already running. It checks for pending
 * updates now and every four hours, starts the pipe-polling TrayRunner, and runs the message loop
 * on the TrayContext. The static fields let the helper methods share these services, so Main must
 * fill them before RunEntryPoint and ShowPendingUpdates read them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.ConfigurationManagement.Contracts;
using Garlario.IoT.Client.Common.Auth0.Repositories;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.DialogServiceProvider;
using Garlario.IoT.Client.ShutdownCaller;
using Garlario.MAP.Contracts.Services.Logging;

// ReSharper disable once CheckNamespace
namespace Garlario.IoT.Client.TrayAgent
{
    internal static class Program
    {
        /// <summary>
        /// Tab index handed to the configuration tool when an update notification opens it.
        /// </summary>
        private const int SOFTWARE_UPDATE_TAB_INDEX = 4;

        private static TrayContext _trayContext;
        private static ILoggingChannelFactory _loggingFactory;
        private static IUpdateManager _updateManager;
        private static IConnectionSettingsRepository _connectionSettingsRepository;
        private static ILoggingChannel _loggingChannel;
        private static IDialogService _dialogService;
        private static ICleanupCallerClient _cleanupClient;
        private static IAuth0OptionsRepository _auth0OptionsRepository;

        [STAThread]
        private static void Main()
        {
            // Relative paths then resolve against the install folder instead of the folder the
            // agent was launched from.
            Environment.CurrentDirectory = Path.GetDirectoryName(Application.ExecutablePath);

            var instanceFactory = InstanceFactory.Instance();

            _loggingFactory = instanceFactory.Get<ILoggingChannelFactory>();
            _loggingChannel = _loggingFactory.CreateChannel(typeof(Program));

            _updateManager = instanceFactory.Get<IUpdateManager>();
            _connectionSettingsRepository = instanceFactory.Get<IConnectionSettingsRepository>();
            _cleanupClient = instanceFactory.Get<ICleanupCallerClient>();
            _auth0OptionsRepository = instanceFactory.Get<IAuth0OptionsRepository>();
           

            _dialogService = new DialogService();

            // The context exists before the update check, so ShowPendingUpdates normally finds it
            // non-null.
            _trayContext = new TrayContext(_loggingFactory, _connectionSettingsRepository, _dialogService, _cleanupClient);

            RunEntryPoint();

            // The Windows Forms timer created here only ticks once Application.Run below is
            // pumping messages.
            CheckForPendingUpdates();

           
            try
            {
                // The TrayContext constructor has already turned the icon red, so this call
                // normally returns early without logging.
                _trayContext.SetRed();
                // Polls the EntryPoint status every two seconds on thread-pool threads and
                // recolours the icon from the result.
                var trayRunner = new TrayRunner(_trayContext, _loggingFactory);
                trayRunner.InitializeTimer();
                _loggingChannel.Log(() => "Named pipe client is initialized.");
                Application.Run(_trayContext);

            }
            catch (Exception e)
            {
                // Catches exceptions that escape Application.Run or the runner setup; once logged,
                // Main returns and the agent ends.
                _loggingChannel.LogException(() => "Execution failed", e);
            }
        }

        private static void RunEntryPoint()
        {
            if (!IsRegistered())
            {
                return;
            }

            // Matches any process whose name ends with this text, so a running EntryPoint is never
            // started a second time.
            if (!Process.GetProcesses().Any(p => p.ProcessName.EndsWith("Garlario.IoT.Client.EntryPoint")))
            {
                var entryPointProcess = new Process();

                var startInfo = entryPointProcess.StartInfo;

                var workingDirectory = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                    "Garlario", "IoT Client", "ClientApp");

                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                _loggingChannel.Log(() => $"Try to start 'Garlario.IoT.Client.EntryPoint.exe' in folder '{workingDirectory}'");

                startInfo.FileName = Path.Combine(workingDirectory, "Garlario.IoT.Client.EntryPoint.exe");
                startInfo.WorkingDirectory = workingDirectory;
                startInfo.UseShellExecute = true;

                entryPointProcess.StartInfo = startInfo;
                entryPointProcess.Start();
            }
        }

        private static bool IsRegistered()
        {
            // Loads the connection settings and checks the auth options. If the load fails or the
            // options are null, it waits one second and tries again. A second failure is only
            // logged, and the check below still reads whatever Data holds.
            if (!_connectionSettingsRepository.TrySetDataFromDataStore(1) || _auth0OptionsRepository.Data == null)
            {
                Thread.Sleep(1000);

                if (!_connectionSettingsRepository.TrySetDataFromDataStore(1) || _auth0OptionsRepository.Data == null)
                {
                    _loggingChannel.Log(() => "Unable to determine if instrument is registered. Assuming it is not", Severity.Error);
                }
            }

            // Registered means an app key is present or the org-management connection string is
            // non-empty.
            return _connectionSettingsRepository.Data.AppKey != null ||
                   !string.IsNullOrEmpty(_connectionSettingsRepository.Data.OrgManagementInstrumentConnectionString);
        }

        private static void CheckForPendingUpdates()
        {
            ShowPendingUpdates();

            // Four hours is 14,400,000 ms, which fits in the int Interval.
            var updateCheckTimer = new System.Windows.Forms.Timer
            {
                Interval = (int)TimeSpan.FromHours(4).TotalMilliseconds
            };

            updateCheckTimer.Tick += (sender, args) =>
            {
                ShowPendingUpdates();
            };

            updateCheckTimer.Start();
        }

        private static void ShowPendingUpdates()
        {
            // show "Configuration Tool"
            if (_updateManager.ShowNotification())
            {
                // Covers being called before Main has built the context.
                if (_trayContext == null)
                {
                    _trayContext = new TrayContext(_loggingFactory, _connectionSettingsRepository, _dialogService, _cleanupClient);
                }

                // Opens the tool on the software-update tab. This does nothing if a configuration
                // tool process is already running.
                _trayContext.OpenConfigurationToolWindow(SOFTWARE_UPDATE_TAB_INDEX);
            }
        }
    }
}
