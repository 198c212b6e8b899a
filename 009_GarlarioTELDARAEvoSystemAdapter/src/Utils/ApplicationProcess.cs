using System;
using System.Diagnostics;
using Garlario.LoggerWrapper;
using Garlario.MCS.Messages;
using Garlario.MCS.Messages.Standard.EVOware;

namespace Garlario.TELDARA.EvoSystemAdapter.Utils
{
	/// <summary>
	/// Summary description for ApplicationProcess.
	/// </summary>
	public class ApplicationProcess
	{
		Process _process = null;
		ProcessStartInfo _startInfo = null;
		public ProcessStartInfo StartInfo
		{
			get { return _startInfo; }
			set { _startInfo = value; }
		}

		public ApplicationProcess()
		{
		}

		/// <summary>
		/// KillPredecessor() -> look for processes with same name and kill them (e.g. if TELDARA login breaks down).
		/// </summary>
		private void KillPredecessor() {
			// Init leaves FileName as the bare file name, so this yields the module name compared
			// against Process.ProcessName.
			string modName = System.IO.Path.GetFileNameWithoutExtension(_startInfo.FileName);

			try {
				Garlario.LoggerWrapper.Log.LogInfo("KillPredecessor(): trying to kill antecessor " + _startInfo.FileName);
				Process process = null;
				Process[] processes = Process.GetProcesses();
				for (int i = 0; i < processes.Length; i++) {
					process = processes[i];
					// Each process is checked in its own try so that one failing entry does not
					// stop the scan.
					try {
						// The comparison ignores case, and only the first match is killed because
						// of the break.
						if (process.ProcessName.ToLower().Equals(modName.ToLower())) {
							LoggerWrapper.Log.LogInfo("Killing antecessor process.");
							process.Kill();
							break;
						}
					}
					catch (Exception e) {
						LoggerWrapper.Log.LogWarn("KillPredecessor(): got Exception for " + process.ProcessName, e);
					}
				} // for processes
			}
			catch (Exception ex) {
				LoggerWrapper.Log.LogWarn("KillPredecessor(): got "+ex.GetType().Name, ex);
			}
		}

		/// <summary>
		/// Initialize the process info from the information provided
		/// </summary>
		/// <param name="inDirectory"></param>
		/// <param name="inFile"></param>
		/// <param name="inArguments"></param>
		public void Init(string inDirectory, string inFile, string inArguments)
		{

			// An empty file name leaves _startInfo unchanged, so it stays null if Init has never
			// built it and Start then does nothing.
			if (inFile == string.Empty)
			{
				return;
			}

			string directory = inDirectory;

			// A separator is appended so that "C:\Evo" plus "app.exe" becomes "C:\Evo\app.exe".
			if (!((inDirectory.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) || (inDirectory.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))))
			{
				directory += System.IO.Path.DirectorySeparatorChar;
			}

			_startInfo = new ProcessStartInfo(directory + inFile);
			_startInfo.WorkingDirectory = inDirectory;
			// This replaces the full path set by the constructor with the bare name, which the
			// name-based lookups depend on.
			_startInfo.FileName         = inFile ;
			_startInfo.Arguments        = inArguments ;
		}

		/// <summary>
		/// Test wether the process is still running
		/// </summary>
		/// <returns>true if running, false otherwise</returns>
		public bool ProcessRunning() {
			// Without a held handle, this falls back to a name search that does not acquire one.
			// It needs Init to have built _startInfo first.
			return (_process == null)? ProcessRunning(_startInfo.FileName) : !_process.HasExited;
		}

		/// <summary>
		/// test whether a specific process is running and sets _process (modName without .exe likeEvoware)
		/// </summary>
		/// <param name="moduleName"></param>
		/// <param name="acquireProcess"></param>
		/// <returns></returns>
		public bool ProcessRunning(string moduleName, bool acquireProcess) {
			bool isRunning = false;

			if ((moduleName == null) || (moduleName.Length == 0)) {
				return isRunning;
			}

			string modName = string.Empty;
			// Process.ProcessName carries no extension, so ".exe" is stripped before comparing.
			// For example, "EVOware.exe" becomes "EVOware".
			modName = (moduleName.ToLower().EndsWith(".exe")) ? moduleName.Substring(0, moduleName.Length - 4) : moduleName;

			string processName = "";
			try {
				Process[] processes = Process.GetProcesses();
				for (int i = 0; i < processes.Length; i++) {
					Process process = processes[i];
					processName = process.ProcessName;
					if (process.ProcessName.ToLower().Equals(modName.ToLower())) {
						if (acquireProcess) {
							_process = process;
						}

						isRunning = true;
						break;
					}
				}
			}
			catch (Exception e) {
				LoggerWrapper.Log.LogWarn("ProcessRunning(): got "+e.GetType().Name+ " at process "+processName, e);
			}

			return isRunning;
		}

		/// <summary>
		/// Check whether the process (handle) is still alive.
		/// </summary>
		/// <returns></returns>
		public bool ProcessStillAlive(){

			return (_process == null)? false: !_process.HasExited;
		}

		/// <summary>
		/// ProcessRunning (full qualifying process name instead onlny modName)
		/// </summary>
		/// <param name="fullQualifyingProcessName"></param>
		/// <returns></returns>
		private bool ProcessRunning(string fullQualifyingProcessName) {
			return ProcessRunning(fullQualifyingProcessName, false);
		}

		/// <summary>
		/// Start the process
		/// </summary>
		public void Start() {
			Log.LogInfo("Start(): trying to start");
			if (StartInfo != null) {
				// Any instance with the same name is killed first, so only the newly started
				// process remains.
				this.KillPredecessor();

				Log.LogInfo("Starting : " + _startInfo.WorkingDirectory + _startInfo.FileName + " " + _startInfo.Arguments);

				try {
					// On failure the exception is not rethrown and _process keeps its previous
					// value. The error is logged and reported through a FACTS message instead.
					_process = Process.Start(_startInfo);
				} catch (Exception e) {
					string errorText = string.Format((string)LanguageDependantStrings_Posix.EVO_ESA_002_001, "Start()", StartInfo.FileName);
					Log.LogError(errorText, e);

					// send FACTS protocol message to ask for error handling
					try {
						new FactsProtocol("TELDARA", "", errorText, FactsProtocol.T_FACTSPROTOCOL_STATUS.ERROR, "", "", "", LanguageDependantStrings_Posix.EVO_ESA_002_001.Key,
							new FactsProtocol.TimeLong(), new FactsProtocol.TimeLong()).Send();
					} catch {
					}
				}
			}
		}

		/// <summary>
		/// Stop the process
		/// </summary>
		public void Stop() {
			try {
				// With no live handle, the process is killed by name instead, which also covers an
				// instance this object did not start.
				if ((_process == null) || (_process.HasExited)) {
					this.KillPredecessor();
				} else {
					_process.Kill();
					// The handle is cleared, so later ProcessRunning calls search by name again.
					_process = null;
				}
			} catch (Exception e) {
				LoggerWrapper.Log.LogWarn("", e);
			}
		}
	}
}
