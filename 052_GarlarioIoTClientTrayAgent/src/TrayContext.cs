/*
 * Runs the tray icon. It owns the NotifyIcon, its red/green status icon and a context menu for
 * status, settings, start/stop service and registration. Menu actions start the EntryPoint
 * executable, or the setup program when the instrument is unregistered. They also stop the client
 * through the cleanup caller client, falling back to taskkill, or launch the configuration tool
 * with a tab index and an admin flag. The start/stop text is worked out on a background task and
 * applied on the UI thread through the Dispatcher captured at construction. The _shuttingDown flag
 * is shared by UI handlers and the background stop task, and it blocks starting while a stop is
 * running. TrayRunner calls SetRed and SetGreen from timer threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Threading;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.DialogServiceProvider;
using Garlario.IoT.Client.ShutdownCaller;
using Garlario.MAP.Contracts.Services.Logging;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;

// ReSharper disable once CheckNamespace
namespace Garlario.IoT.Client.TrayAgent
{
    public class TrayContext : ApplicationContext
    {
        private readonly IConnectionSettingsRepository _connectionSettingsRepository;
        private readonly IDialogService _dialogService;
        private readonly ICleanupCallerClient _cleanupCallerClient;

        private const string SET_RED_MESSAGE = "Tray set to red.";
        private const string SET_GREEN_MESSAGE = "Tray set to green.";

        /// <summary>
        /// Guards the setting of _shuttingDown when a stop begins.
        /// </summary>
        private readonly object _lockObjectShuttingDown = new();

        /// <summary>
        /// True means green. It starts true so the SetRed call in InitializeComponent actually
        /// swaps the icon and logs.
        /// </summary>
        private bool _status = true;
        private NotifyIcon _trayIcon;
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// Captured in the constructor, so the context must be built on the UI thread for menu
        /// updates to be marshalled there.
        /// </summary>
        private readonly Dispatcher _mainThreadDispatcher;
        private bool _shuttingDown;
        /// <summary>
        /// Worked out once at construction; menu enabling and the configuration tool arguments both
        /// read it.
        /// </summary>
        private readonly bool _isAdministrator;
        private const string STOP_SERVICE = "Stop Service";
        private const string START_SERVICE = "Start Service";

        /// <summary>
        /// Process names carry no .exe, matching what Process.ProcessName and GetProcessesByName
        /// use.
        /// </summary>
        private const string ENTRYPOINT_PROCESSNAME = "Garlario.IoT.Client.EntryPoint";
        private const string IC_SERVER_PROCESSNAME = "Garlario.IoT.Client.IC.Server";
        private const string WCF_PROXY_PROCESSNAME = "Garlario.IoT.Client.LiveData.WcfProxy";
        /// <summary>
        /// Shown as the start/stop text while a stop runs; SetMenu also disables the item for as
        /// long as this text is shown.
        /// </summary>
        private const string SERVICE_IS_STOPPING = "Service is stopping";

        public TrayContext(ILoggingChannelFactory loggingFactory, IConnectionSettingsRepository connectionSettingsRepository, IDialogService dialogService, ICleanupCallerClient cleanupCallerClient)
        {
            _connectionSettingsRepository = connectionSettingsRepository;
            _dialogService = dialogService;
            _cleanupCallerClient = cleanupCallerClient;

            _loggingChannel = loggingFactory.CreateChannel(typeof(TrayContext));
            _mainThreadDispatcher = Dispatcher.CurrentDispatcher;

            // Hides the icon at exit so it does not linger in the notification area.
            Application.ApplicationExit += OnApplicationExit;

            // Initialize Tray Icon and Menu
            InitializeComponent();
            // InitializeComponent must run first because it creates _trayIcon.
            _trayIcon.Visible = true;

            // May show an error dialog if the registration data cannot be read.
            var isRegistered = IsRegistered();

            // Must be set before CreateContextMenu, which reads it to enable items.
            _isAdministrator = IsAdministrator(_loggingChannel);

            var trayContextMenu = CreateContextMenu(isRegistered);

            _trayIcon.Click += TrayIconOnClick;
            _trayIcon.ContextMenuStrip = trayContextMenu;
            // The menu starts with START_SERVICE text; this corrects it once the process check
            // finishes in the background.
            Async_SetContextMenuStartStopText();
        }

        /// <summary>
        /// Builds the menu. Items are later found by their Name resource strings. Status needs
        /// registration only, while settings and start/stop also need admin rights. The Register
        /// item is added only when unregistered.
        /// </summary>
        private ContextMenuStrip CreateContextMenu(bool isRegistered)
        {

            var systemStatusItem = new ToolStripMenuItem("System Status", Properties.Resources.info.ToBitmap())
            {
                Name = Properties.Resources.statusInformation,
                Enabled = isRegistered

            };
            var settingsItem = new ToolStripMenuItem("Settings", Properties.Resources.settings.ToBitmap())
            {
                Name = Properties.Resources.changeDefaultSettings,
                Enabled = isRegistered && _isAdministrator
            };

            var startStopServiceItem = new ToolStripMenuItem(START_SERVICE, Properties.Resources.service.ToBitmap())
            {
                Name = Properties.Resources.startStopService,
                Enabled = isRegistered && _isAdministrator
            };

            var contextMenuStripForRegisteredInstrument = new ContextMenuStrip();
            contextMenuStripForRegisteredInstrument.Items.Add(systemStatusItem);
            contextMenuStripForRegisteredInstrument.Items.Add(settingsItem);

            // The string "-" adds a separator rather than a clickable item.
            contextMenuStripForRegisteredInstrument.Items.Add("-");
            contextMenuStripForRegisteredInstrument.Items.Add(startStopServiceItem);
            contextMenuStripForRegisteredInstrument.ItemClicked += ContextMenu_ItemClicked;

            // Add "Registration" menu item
            if (!isRegistered)
            {
                contextMenuStripForRegisteredInstrument.Items.Add(new ToolStripMenuItem("Register", Properties.Resources.register_icon.ToBitmap()) { Name = Properties.Resources.register });
            }

            return contextMenuStripForRegisteredInstrument;
        }

        /// <summary>
        /// Does nothing if already green, so repeated successful polls log only on a change of
        /// state. For example, "Received message that last run was successful." is logged as "Tray
        /// set to green: Received message that last run was successful."
        /// </summary>
        public void SetGreen(string message = "")
        {
            if (_status)
            {
                return;
            }

            _trayIcon.Icon = Properties.Resources.introspect_green;
            _status = true;

            var localMessage = string.IsNullOrWhiteSpace(message) ? SET_GREEN_MESSAGE : $"{SET_GREEN_MESSAGE.TrimEnd('.')}: {message}";
            _loggingChannel.Log(() => localMessage);
        }

        /// <summary>
        /// Mirror of SetGreen. It returns early when already red, so only a green-to-red change
        /// swaps the icon and logs.
        /// </summary>
        public void SetRed(string message = "")
        {
            if (!_status)
            {
                return;
            }

            _trayIcon.Icon = Properties.Resources.introspect_red;
            _status = false;

            var localMessage = string.IsNullOrWhiteSpace(message) ? SET_RED_MESSAGE : $"{SET_RED_MESSAGE.TrimEnd('.')}: {message}";
            _loggingChannel.Log(() => localMessage);
        }

        /// <summary>
        /// Each click re-checks the process list, so the start/stop text follows changes made
        /// outside the agent.
        /// </summary>
        private void TrayIconOnClick(object sender, EventArgs e)
        {
            Async_SetContextMenuStartStopText();
        }

        private void ContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Separators are not ToolStripMenuItems and are ignored.
            if (!(e.ClickedItem is ToolStripMenuItem item))
            {
                return;
            }


            // StartService launches the setup program here, because the Register item only exists
            // while unregistered.
            if (item.Name == Properties.Resources.register)
            {
                StartService();
                return;
            }
            if (item.Name == Properties.Resources.startStopService)
            {
                // The action is chosen by the current item text. While it reads
                // SERVICE_IS_STOPPING, neither branch runs.
                if (item.Text == START_SERVICE)
                {
                    try
                    {
                        if (_shuttingDown)
                        {
                            _dialogService.ShowMessageBox("please wait the service is shutting down", "please wait", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            StartService();
                            // The text flips to Stop straight away, because the process is only
                            // started later on a background task.
                            SetStartStopContextMenuText(STOP_SERVICE);
                        }
                    }
                    catch 
                    {
                        _loggingChannel.Log(() => "TryAgent could not start service");
                    }
                }
                else if (item.Text == STOP_SERVICE)
                {
                    try
                    {
                        // StopIoTClient returns before the shutdown has finished, so the text
                        // switches before the processes are gone.
                        StopIoTClient();
                        SetStartStopContextMenuText(START_SERVICE);
                    }
                    catch 
                    {
                        _loggingChannel.Log(() => "TryAgent could not stop service");
                    }
                }
                return;
            }
            
            // Any other named item opens the tool: System Status on tab 0, anything else
            // (Settings) on tab 1.
            var tabIndex = item.Name == Properties.Resources.statusInformation ? 0 : 1;
            OpenConfigurationToolWindow(tabIndex);

        }

        internal void OpenConfigurationToolWindow(int tabIndex)
        {
            // Skips launching if any process name contains the tool's name; the requested tab is
            // then not applied.
            if (!Process.GetProcesses().Any(d => d.ProcessName.Contains("Garlario.IoT.Client.ConfigurationTool")))
            {
                // The tool is looked for beside this assembly.
                var currentFolder = Path.GetDirectoryName(typeof(TrayContext).Assembly.Location);

                if (string.IsNullOrWhiteSpace(currentFolder))
                {
                    _loggingChannel.Log(() => "Could not find folder of current process", Severity.Error);

                    return;
                }

                var fileName = Path.Combine(currentFolder, "Garlario.IoT.Client.ConfigurationTool.exe");
                var configurationTool = new Process();

                configurationTool.StartInfo.FileName = fileName;
                // Passes the tab and admin flag, for example "1 True", since a bool formats as
                // True or False.
                configurationTool.StartInfo.Arguments = $"{tabIndex} {_isAdministrator}";
                configurationTool.StartInfo.UseShellExecute = false;

                try
                {
                    configurationTool.Start();
                }
                catch (Exception e1)
                {
                    _loggingChannel.LogException(() => "Could not start Configuration Tool", e1);
                }
            }
        }

        private void OnApplicationExit(object sender, EventArgs e)
        {
            _trayIcon.Visible = false;
        }

        private static bool IsAdministrator(ILoggingChannel loggingChannel)
        {
            try
            {
                // Looks for the well-known Builtin Administrators SID among the current Windows
                // user's claims. Any exception counts as non-admin.
                var userClaims = new List<Claim>(new WindowsPrincipal(WindowsIdentity.GetCurrent()).UserClaims);
                var buildInAdministratorsSecurityIdentifier = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
                return userClaims.Any(p => p.Value.Equals(buildInAdministratorsSecurityIdentifier.Value));
            }
            catch (Exception e)
            {
                loggingChannel.LogException(() => "Tray could not check if current user is administrator.", e);
                return false;
            }
        }

        public static bool IsServiceRunning()
        {
            // Static and suffix-matched. TrayRunner also uses it to decide whether the service is
            // stopped.
            return Process.GetProcesses().Any(p => p.ProcessName.EndsWith(ENTRYPOINT_PROCESSNAME));

        }

        private  void InitializeComponent()
        {
            _trayIcon = new NotifyIcon
            {
                Text = Properties.Resources.serviceName
            };
            SetRed();

        }

        /// <summary>
        /// Enumerating processes runs off the UI thread. A stop in progress overrides the result
        /// with SERVICE_IS_STOPPING.
        /// </summary>
        private void Async_SetContextMenuStartStopText()
        {
            Task.Run(() =>
            {
                var startStopService = IsServiceRunning() ? STOP_SERVICE : START_SERVICE;
                if (_shuttingDown)
                {
                    startStopService = SERVICE_IS_STOPPING;
                }
                SetStartStopContextMenuText(startStopService);
            }
            );
        }

        /// <summary>
        /// Called from background tasks and UI handlers alike. Invoke blocks the caller until
        /// SetMenu finishes on the UI thread.
        /// </summary>
        private void SetStartStopContextMenuText(string startStopService)
        {
            if (_mainThreadDispatcher.CheckAccess())
            {
                SetMenu(startStopService);
                return;
            }
            _mainThreadDispatcher.Invoke(() => SetMenu(startStopService));
        }

        /// <summary>
        /// Leaves the menu as built while unregistered. Otherwise every item, separators included,
        /// is enabled first; settings then depends on admin rights, Register is disabled, and the
        /// start/stop item gets the text and is enabled only for admins when no stop is running.
        /// </summary>
        private void SetMenu(string startStopService)
        {
            if (!IsRegistered())
                return;

            foreach (ToolStripItem menuItem in _trayIcon.ContextMenuStrip.Items)
            {
                menuItem.Enabled = true;
                if (menuItem.Name == Properties.Resources.changeDefaultSettings)
                {
                    menuItem.Enabled = _isAdministrator;
                    continue;
                }
                if (menuItem.Name == Properties.Resources.register)
                {
                    menuItem.Enabled = false;
                    continue;
                }
                if (menuItem.Name == Properties.Resources.startStopService)
                {
                    menuItem.Text = startStopService;
                    menuItem.Enabled = startStopService != SERVICE_IS_STOPPING && _isAdministrator;
                }
                

            }
        }

        /// <summary>
        /// Picks the program by registration: the EntryPoint in the 32-bit Program Files install
        /// folder, or the setup program in a Setup folder beside the startup folder.
        /// </summary>
        private void StartService()
        {
            var startingProcess = new Process();
            var startInfo = startingProcess.StartInfo;

            if (IsRegistered())
            {
                _loggingChannel.Log(() => "Start EntryPoint");
                var dir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                    "Garlario", "IoT Client", "ClientApp");

                startInfo.WorkingDirectory = dir;
                startInfo.FileName = Path.Combine(dir, "Garlario.IoT.Client.EntryPoint.exe");
            }
            else
            {
                _loggingChannel.Log(() => "Cannot start EntryPoint because instrument is not registered");
                var dir = Path.Combine(Application.StartupPath, "..\\Setup");

                startInfo.WorkingDirectory = dir;
                startInfo.FileName = Path.Combine(dir, "Garlario.IoT.Client.Setup.exe");
            }

            // Starts the process on the thread pool so the menu handler returns at once; failures
            // are only logged.
            Task.Run(() =>
            {
                startInfo.UseShellExecute = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;

                startingProcess.StartInfo = startInfo;
                try
                {
                    startingProcess.Start();
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => "Cannot start EntryPoint", e);
                }
            });
        }

        private bool IsRegistered()
        {
            // On a failed load the user is told, but Data is still read below to decide.
            if (!_connectionSettingsRepository.TrySetDataFromDataStore(10))
            {
                _loggingChannel.Log(() => "Unable to determine if instrument is registered. Assuming it is not", Severity.Error);
                _dialogService.ShowMessageBox("Unable to determine if the instrument has already been registered. Please restart your system and try again.", "Unable to determine registration status", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return _connectionSettingsRepository.Data.AppKey != null ||
                   !string.IsNullOrEmpty(_connectionSettingsRepository.Data.OrgManagementInstrumentConnectionString);
        }

        private void StopIoTClient()
        {
            _loggingChannel.Log(() => "Stopping IoT Client");
            // Returns early if a stop is already running, so double clicks cannot start two
            // shutdowns.
            if (_shuttingDown)
            {
                _loggingChannel.Log(() => "IoT Client already shutting down. Don't do anything");
                return;
            }
            lock (_lockObjectShuttingDown)
            {
                _shuttingDown = true;
            }
            var processes = Process.GetProcessesByName(ENTRYPOINT_PROCESSNAME);
            if (!processes.Any())
            {
                _loggingChannel.Log(() => $"No process with name {ENTRYPOINT_PROCESSNAME} found");
                // Cleared so that a later stop attempt can proceed when nothing was running.
                _shuttingDown = false;
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    // Tries a graceful shutdown first. If it throws, three processes are killed in
                    // turn, each after a three-second wait.
                    _cleanupCallerClient.ShutdownIoTClient();
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(
                        () => "An error occurred when trying to shutdown IoT Client. Forcing shutdown.", e);
                    KillProcess(ENTRYPOINT_PROCESSNAME);
                    KillProcess(IC_SERVER_PROCESSNAME);
                    KillProcess(WCF_PROXY_PROCESSNAME);
                }
                // Cleared on either path, which lets Start work again and ends the stopping menu
                // state.
                _shuttingDown = false;
            });
        }

        private void KillProcess(string processName)
        {
            // This delay runs before every kill, so the forced fallback takes at least nine
            // seconds for the three names.
            System.Threading.Thread.Sleep(3000);
            var processes = Process.GetProcessesByName(processName);
            if (!processes.Any())
            {
                _loggingChannel.Log(() => $"Process {processName} not running.");
                return;
            }

            foreach (var process in processes)
            {
                try
                {
                    var cmd = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            WindowStyle = ProcessWindowStyle.Hidden,
                            FileName = "C:\\Windows\\System32\\cmd.exe",
                            Verb = @"runas",
                            Arguments = @"/C taskkill /F /IM " + process.ProcessName + ".exe"
                        }
                    };
                    cmd.Start();
                    // Logged once cmd has started, not once the kill is confirmed.
                    _loggingChannel.Log(() => $"Process {processName} killed", Severity.Warning);
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(() => $"Cannot kill process {processName}", e);
                }
            }
        }
    }
}
