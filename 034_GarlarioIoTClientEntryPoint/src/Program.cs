/*
 * Starts the client on Windows. If it runs elevated with UAC enabled and no update is pending, it
 * relaunches itself through explorer and exits. Otherwise it hides the console, hooks exit and
 * Ctrl+C handlers, ends other copies of the client's processes and warns about live-data
 * preconditions. It exits if the stored connection settings show no registration. If not, it
 * creates the shared _bootstrapper, applies a pending platform update, starts the bootstrapper and
 * blocks on CloseEvent until Ctrl+C sets it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows;

using log4net;

using Microsoft.Win32;

using Garlario.IoT.Client.Bootstrapper;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.DialogServiceProvider;
using Garlario.IoT.Client.LiveData.WcfPreconditionCheck;
using Garlario.IoT.Client.PlatformSetup;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.EntryPoint {
	using Bootstrapper = Garlario.IoT.Client.Bootstrapper.Bootstrapper;

	/// <summary>
	/// A central lifetime mechanism is provided that will stop all components when the console is stopped without using a "try finally" block.
	/// </summary>
	static class Program {
		#region variables

		/// <summary>
		/// Null until Main creates it after the registration check, so the ProcessExit handler must
		/// tolerate null.
		/// </summary>
		private static Bootstrapper _bootstrapper;
		/// <summary>
		/// Starts unsignaled; only CancelApplication sets it, releasing the wait at the end of
		/// Main.
		/// </summary>
		private static readonly ManualResetEvent CloseEvent = new ManualResetEvent(false);

		#endregion
		#region unmanaged methods

		/// <summary>
		/// Used with ShowWindow to hide this process's console window.
		/// </summary>
		[DllImport("kernel32.dll")]
		static extern IntPtr GetConsoleWindow();

		[DllImport("user32.dll")]
		static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		#endregion

		/// <summary>
		/// Main method
		/// </summary>
		internal static void Main() {
			// An elevated start may continue only while an update is pending, so that
			// SetupPlatform can apply it; otherwise it relaunches unelevated. IsRunningAsAdmin
			// returns false when UAC is off, so no relaunch happens then.
			if (IsRunningAsAdmin() && !HasPendingUpdates()) {
				Console.WriteLine("IoT Client is running with elevated privileges, restarting. ");
				Thread.Sleep(2000);
				Restart();
				return;
			}

			// nCmdShow 0 is the Win32 hide command; hiding comes after the elevation check, so
			// that console message stays visible.
			ShowWindow(GetConsoleWindow(), 0);

			// Registered before the bootstrapper exists, so an early Environment.Exit reaches a
			// handler with a null _bootstrapper.
			AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
			Console.CancelKeyPress += CancelApplication;

			// Runs before the registration check, so even an unregistered start ends previous
			// client processes.
			StopPreviousIoTClients();
			CheckWCFPreConditions();

			// check if instrument was registered
			if (!IsRegistered()) {
				Environment.Exit(0);
			}

			var logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
			_bootstrapper = new Bootstrapper();

			SetupPlatform();

			_bootstrapper.Start();
			// Blocks the main thread; Ctrl+C sets the event instead of terminating, and disposal
			// happens in the ProcessExit handler.
			CloseEvent.WaitOne(); //Wait till Strg+C in Console is pressed.
		}

		private static void CheckWCFPreConditions() {
			// Both flags start false, so a failed check only logs a warning and shows no dialog.
			var teldaraDriverMissing = false;
			var teldaraIsRunning = false;
			try {
				var wcfPreconditionChecker = new WcfPreconditionCheck();
				teldaraDriverMissing = wcfPreconditionChecker.TeldaraDriverForEvoIsMissing();
				teldaraIsRunning = wcfPreconditionChecker.CommonNotificationServiceIsRunning();
			}
			catch (Exception ex) {
				EventLog.WriteEntry("Garlario IoT Client", $"Can not execute the WCF precondition check: {ex.Message} ", EventLogEntryType.Warning);
			}

			// Each warning goes to the event log and a message box; startup continues in both
			// cases.
			if (teldaraDriverMissing) {
				EventLog.WriteEntry("Garlario IoT Client", "The TELDARA Driver for Evoware is missing. To process live data this driver must be available.", EventLogEntryType.Warning);
				new DialogService().ShowMessageBox("The TELDARA Driver for Evoware is missing. To process live data this driver must be available.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
			}

			if (teldaraIsRunning) {
				EventLog.WriteEntry("Garlario IoT Client", "The Garlario Common Notification Service is running. To process live data this service must be stopped.", EventLogEntryType.Warning);
				new DialogService().ShowMessageBox("The Garlario Common Notification Service is running. To process live data this service must be stopped.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}

		private static bool HasPendingUpdates() {
			// Either the marker file or the module temp folder counts as a pending update;
			// SetupPlatform checks the same folder.
			var updateFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client", "Updates", "Updater_ReadyForUpdate.txt");
			var updateTempDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client", "Modules", "ModuleTemp");
			return File.Exists(updateFilePath) || Directory.Exists(updateTempDirectory);
		}

		/// <summary>
		/// Restarts the module not as an Administrator (via explorer)
		/// </summary>
		private static void Restart() {
			var proc = new Process();
			// The relaunched path is fixed under Program Files (x86), not taken from the running
			// executable.
			proc.StartInfo = new ProcessStartInfo {
				FileName = @"C:\Windows\explorer.exe",
				Arguments = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Garlario", @"IoT Client", @"ClientApp", "Garlario.IoT.Client.EntryPoint.exe"),
				WindowStyle = ProcessWindowStyle.Hidden,
				UseShellExecute = false,
			};
			proc.Start();
			// Exits right after starting the new instance; any copy still running would be killed
			// by the new instance's StopPreviousIoTClients.
			Environment.Exit(0);
		}

		/// <summary>
		/// Executes the setup for the platform
		/// </summary>
		private static void SetupPlatform() {
			var moduleTempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client", "Modules", "ModuleTemp");
			// The module temp folder is the only sign of an update here.
			if (!Directory.Exists(moduleTempPath)) { //This is not an update.
				return;
			}

			// Runs before the setup services so the files they update are present.
			_bootstrapper.IntegrityCheckForPlatformSetup(); //Replace missing/corrupt files
			var instanceFactory = InstanceFactory.Instance();
			var loggingChannelFactory = instanceFactory.Get<ILoggingChannelFactory>();
			var setupServices = instanceFactory.GetAll<ISetupService>();
			// The handler and its FileManager share one logging factory and receive every
			// registered ISetupService.
			var setupServiceHandler = new SetupServiceHandler(loggingChannelFactory, new FileManager(loggingChannelFactory), setupServices);

			setupServiceHandler.Update();
			var loggingChannel = loggingChannelFactory.CreateChannel(typeof(ISetupService));
			loggingChannel.Log(() => "Platform setup completed");
			// With UAC on, the process stayed elevated only to apply the update, so it relaunches
			// unelevated; with UAC off, Main goes on to Start.
			if (!IsUacDisabled()) {
				loggingChannel.Log(() => "EntryPoint has been restarted");
				Restart();
			}
		}


		/// <summary>
		/// Returns true if the instrument is registered
		/// </summary>
		/// <returns>true if the instrument is registered</returns>
		private static bool IsRegistered() {
			var connectionSettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario\\DataStore\\IoT-Client\\IoT.Client.CloudConnection.Contracts\\IConnectionSettings\\IConnectionSettings");
			if (!File.Exists(connectionSettingsPath)) {
				return false;
			}

			var connectionSettings = File.ReadAllText(connectionSettingsPath);
			// A text search, not a JSON parse: registered if "AppKey": null is absent, or if the
			// connection-string key is present and not null. Example: "AppKey": null plus
			// "OrgManagementInstrumentConnectionString": "x" gives false || (true && true), so
			// registered. Spacing matters: "AppKey":null without the space does not match and
			// counts as registered.
			return connectionSettings.IndexOf("\"AppKey\": null", StringComparison.OrdinalIgnoreCase) < 0 || (connectionSettings.IndexOf("\"OrgManagementInstrumentConnectionString\"", StringComparison.OrdinalIgnoreCase) >= 0 && connectionSettings.IndexOf("\"OrgManagementInstrumentConnectionString\": null", StringComparison.OrdinalIgnoreCase) < 0);
		}

		private static void CurrentDomain_ProcessExit(object sender, EventArgs e) {
			_bootstrapper?.Dispose();
		}

		private static void CancelApplication(object sender, ConsoleCancelEventArgs cancelEventArgs) {
			CloseEvent.Set();
			// Cancelling stops the runtime from terminating the process at once, leaving shutdown
			// to Main's wait on CloseEvent.
			cancelEventArgs.Cancel = true;
		}

		#region Stop IoTClients

		/// <summary>
		/// Names are given without ".exe", as Process.GetProcessesByName expects.
		/// </summary>
		private static string ENTRYPOINT_PROCESSNAME = "Garlario.IoT.Client.EntryPoint";
		private static string ICSERVER_PROCESSNAME = "Garlario.IoT.Client.IC.Server";
		private static string WCFPROXY_PROCESSNAME = "Garlario.IoT.Client.LiveData.WcfProxy";

		private static void StopPreviousIoTClients() {
			try {
				var currentProcess = Process.GetCurrentProcess();
				if (!IoTClientProcessesRunning(currentProcess)) {
					return;
				}

				// The wait happens only when another client process was found.
				Thread.Sleep(10000); //previous client might be in an update.
				KillAllProcessesWithNameButSelf(ENTRYPOINT_PROCESSNAME, currentProcess);
				KillAllProcessesWithNameButSelf(ICSERVER_PROCESSNAME, currentProcess);
				KillAllProcessesWithNameButSelf(WCFPROXY_PROCESSNAME, currentProcess);
			}
			catch (Exception e) {
				// Any failure, including a throwing Kill, logs an error and ends this instance
				// rather than running alongside old ones.
				EventLog.WriteEntry("Garlario IoT Client", $"Cannot kill IoT Client, Shutting down. Exception: {e}", EventLogEntryType.Error);
				Environment.Exit(0);
			}
		}

		private static bool IoTClientProcessesRunning(Process currentProcess) {
			// The current process Id is excluded so this instance never counts itself.
			var iotClientEntryPoints = Process.GetProcessesByName(ENTRYPOINT_PROCESSNAME).Any(d => d.Id != currentProcess.Id);
			var iotClientIc = Process.GetProcessesByName(ICSERVER_PROCESSNAME).Any(d => d.Id != currentProcess.Id);
			var iotClientProxy = Process.GetProcessesByName(WCFPROXY_PROCESSNAME).Any(d => d.Id != currentProcess.Id);
			return iotClientEntryPoints || iotClientIc || iotClientProxy;
		}

		private static void KillAllProcessesWithNameButSelf(string processNameToKill, Process currentProcess) {
			var processes = Process.GetProcessesByName(processNameToKill);
			foreach (var process in processes.Where(d => d.Id != currentProcess.Id)) {
				// A throwing Kill propagates to StopPreviousIoTClients, while event log failures
				// are ignored so the loop carries on.
				process.Kill();
				try {
					EventLog.WriteEntry("Garlario IoT Client", $"Current IoT Client (PId: {currentProcess.Id}) killed running {process.ProcessName} (PId: {process.Id})", EventLogEntryType.Information);
				}
				catch (Exception) { 
					//ignore
				}
			}
		}
		#endregion

		#region Elevated Rights

		/// <summary>
		/// Returns true if the instrument client is running as admin
		/// </summary>
		/// <returns>true if the instrument client is running as admin</returns>
		private static bool IsRunningAsAdmin() {
			// With UAC off, an elevated process is reported as not elevated, so Main never
			// relaunches it.
			if (IsUacDisabled()) {
				return false; //Start anyway because UAC is disabled.
			}
			var isElevated = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
			return isElevated;
		}

		/// <summary>
		/// Verifies the admin privileges are allowed on the current system.
		/// There is no User Access Control (UAC) running.
		/// Returns true if UAC is disabled.
		/// The method fails safe. Any error weither UAC is disabled or not, returns false.
		/// </summary>
		/// <returns>true if UAC is disabled</returns>
		private static bool IsUacDisabled() {
			using var subKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\System");
			// A missing key or value gives null and so false; only an EnableLUA value whose text
			// is "0" means UAC is off.
			var lua = subKey?.GetValue("EnableLUA")?.ToString();
			return lua != null && lua == "0";
		}

		#endregion
	}
}
