/*
 * Provides a base for EVOware drivers whose default members answer every host request, so a driver
 * overrides only what it supports. CreateDriver stores the INI path, and Attach starts an
 * MCSToInstrument bound to this object. LoadINIVars opens the report file and fills allMacros,
 * which GetAllMacros and GetExpectedMacroRuntime serve afterwards. Values from the INI file are
 * read through IniFile on each access rather than kept. Errors go both to the report file and,
 * while attached, to the protocol through mcs; DestroyDriver ends that connection.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Garlario.ErrorHandling;
using Garlario.EVOware.Configuration;
using Garlario.Utils.CheckSums;

namespace EvoInstrument
{
	/// <summary>
	/// Base class of an EVOware instrument driver. EVOware creates the driver object and calls
	/// CreateDriver(ini), Attach and DestroyDriver; the driver then answers the FACTS messages
	/// that MCSToInstrument receives. Drivers override the virtual members they support.
	/// </summary>
	public abstract class Instrument : IInstrument, IReporter
	{
		/// <summary>
		/// Static and shared by every driver instance; OnErrorHandler looks up error texts here by
		/// error id.
		/// </summary>
		public static ResourceManager resManager = new ResourceManager(CultureInfo.CurrentUICulture, typeof(Instrument));

		/// <summary>
		/// Set by CreateDriver; if still null on first use, GetIniFileName fills it from
		/// Utility.GetIniName.
		/// </summary>
		protected string iniFileName;
		/// <summary>
		/// Null before Attach and after DestroyDriver; SendProtocol drops content while it is null.
		/// </summary>
		protected MCSToInstrument mcs;
		protected Reporter reporter = new Reporter();
		/// <summary>
		/// Starts empty and is replaced as a whole by each LoadINIVars call.
		/// </summary>
		protected ConfAllMacros allMacros = new ConfAllMacros();
		/// <summary>
		/// InitializeModule and ShutdownModule always set initialized and shutdown to opposite
		/// values; both start false.
		/// </summary>
		protected bool initialized;
		protected bool shutdown;
		/// <summary>
		/// Created by the first GetFACTSSystem call and reused after that.
		/// </summary>
		private FACTSDatabase.System factsSystem;
		private string currentUserName = "";

		#region IInstrument
		public void CreateDriver(string iniFileName)
		{
			this.iniFileName = iniFileName;
		}

		/// <summary>Logs on to the MCS under the call name of the INI file and starts the message queue.</summary>
		public void Attach()
		{
			// Instr and CallName are assigned before Connect, so the connection is made under the
			// [Module] CallName of the INI file with this driver as its target.
			mcs = new MCSToInstrument();
			mcs.Instr = this;
			mcs.CallName = IniFile.IniReadValue("Module", "CallName", GetIniFileName());
			mcs.Connect();
		}

		public void DestroyDriver()
		{
			// A second call does nothing, because mcs is cleared after the disconnect.
			if (mcs != null)
			{
				mcs.Disconnect();
				mcs = null;
			}
		}
		#endregion

		public string ModuleName
		{
			// Read from the INI file on every access, so edits to [Module] Module show up without
			// reloading.
			get { return IniFile.IniReadValue("Module", "Module", GetIniFileName()); }
		}

		public string CurrentUserName
		{
			get { return currentUserName; }
		}

		public string GetIniFileName()
		{
			if (iniFileName == null)
			{
				iniFileName = Utility.GetIniName();
			}
			return iniFileName;
		}

		public FACTSDatabase.System GetFACTSSystem()
		{
			if (factsSystem == null)
			{
				factsSystem = new FACTSDatabase.System();
			}
			return factsSystem;
		}

		/// <summary>The macros of the [Macros] section, in INI order.</summary>
		public ConfAllMacros GetAllMacros()
		{
			return allMacros;
		}

		#region Life cycle
		public virtual InstrumentType GetInstrumentType()
		{
			return InstrumentType.Module;
		}

		/// <summary>Opens the report file and reads the macros "macroN" of section [Macros] with their declarations from [Parameter].</summary>
		public virtual bool LoadINIVars()
		{
			// The report file is opened before the macros are read; Disconnect closes it.
			string ini = GetIniFileName();
			reporter.Open(ini);
			ConfAllMacros macros = new ConfAllMacros();
			// Reads macro1, macro2 and so on, and stops at the first empty name, so a gap ends the
			// list: with only macro1 and macro3 set, just macro1 is loaded.
			for (int n = 1; ; n++)
			{
				string name = IniFile.IniReadValue("Macros", "macro" + n, ini);
				if (name.Length == 0)
				{
					break;
				}
				ConfOneMacro macro = new ConfOneMacro();
				macro.Name = name;
				// The [Parameter] entry named after the macro holds both its duration and its
				// parameter list, which the Utility helpers extract.
				string declaration = IniFile.IniReadValue("Parameter", name, ini);
				macro.Duration = Utility.GetDauer(declaration);
				string parameters = Utility.GetAllParameter(declaration);
				for (int i = 1; i <= Utility.GetParameterCount(declaration); i++)
				{
					// Each parameter is split at its first blank: Volume double gives the parts
					// Volume and double, and a parameter without a blank gets an empty second
					// part.
					string p = Utility.GetStringParameter(parameters, i).Trim();
					int blank = p.IndexOf(' ');
					macro.Parameters.Add(blank < 0 ? new ConfParameter(p, "") : new ConfParameter(p.Substring(0, blank), p.Substring(blank + 1)));
				}
				macros.Add(macro);
			}
			// allMacros changes only after every macro has been read, so readers never see a
			// half-filled list.
			allMacros = macros;
			return true;
		}

		public virtual bool IsIniValid()
		{
			// && skips building the checksum object when the file is missing.
			return File.Exists(GetIniFileName()) && new CheckSumFacts(GetIniFileName()).CheckSumOk();
		}

		public virtual void InitializeModule()
		{
			initialized = true;
			shutdown = false;
		}

		public virtual bool IsInitialized()
		{
			return initialized;
		}

		public virtual void ShutdownModule()
		{
			initialized = false;
			shutdown = true;
		}

		public virtual bool IsShutdown()
		{
			return shutdown;
		}

		public virtual void EmergencyStop()
		{
			WriteToReportFile("EmergencyStop");
		}

		public virtual void Timeout()
		{
			WriteToReportFile("Timeout");
		}

		public virtual bool Create()
		{
			return true;
		}

		/// <summary>Registers the classes, variables, module and macros of the INI file in the FACTS database.</summary>
		public virtual bool RegisterResources()
		{
			new DatabaseRegister(GetIniFileName(), GetFACTSSystem(), this).DoRegistration();
			return true;
		}

		public virtual void Disconnect()
		{
			// Closes only the report file; mcs is left for DestroyDriver.
			reporter.Close();
		}

		public virtual void UserLogon(string userName, string password)
		{
			currentUserName = userName;
		}
		#endregion

		#region Message execution
		/// <summary>Runs a message on the queue thread.</summary>
		public virtual void PreExecute(FACTSMsg msg)
		{
			// The default runs the message's own Execute; every tool Pre* method below also ends
			// up here.
			msg.Execute();
		}

		/// <summary>Messages without their own Execute are accepted as done.</summary>
		public virtual bool Execute(FACTSMsg msg)
		{
			return true;
		}

		/// <summary>Offers a message type MCSToInstrument does not know; false gets an UnknownMessage reply.</summary>
		public virtual bool OnMsg(ref FACTSMsg factsMsg, int msgId, string msgType, string msgValue, string msgGroup, string sender, string senderGroup, string receiver, DateTime timestamp)
		{
			return false;
		}

		public virtual int ExecuteMacro(FACTSMsg msg, ExecutionData exeData, int duration, string processName, int processId, string macroId)
		{
			// Without an override, every macro is answered with FB_Not_Implemented feedback for
			// the process id in exeData, and 0 is returned.
			SendFeedback(msg, exeData.PID, FBState.FB_Not_Implemented);
			return 0;
		}

		public virtual void DFExecute(FACTSMsg msg, string exeString)
		{
		}

		public virtual bool SendStringCommand(string command, ref string response)
		{
			return false;
		}
		#endregion

		#region Macro parameters
		public virtual bool NeedParamWnd(string macroName, int idx)
		{
			return false;
		}

		public virtual bool IsScriptMacro(string macroName, int idx)
		{
			return false;
		}

		/// <summary>Returns false with duration -1, so the generic MacroParameterDialog built from GetDialogFormat is shown.</summary>
		public virtual bool OpenParameterWindow(IWin32Window parent, ref string macroName, int idx, ref string parameter, ref long duration)
		{
			duration = -1;
			return false;
		}

		public virtual ArrayList GetDialogFormat(string macroName, int idx, string parameter)
		{
			return null;
		}

		public virtual long GetExpectedMacroRuntime(string macroName, int idx, string parameter)
		{
			// idx and parameter are ignored; a macro not loaded by LoadINIVars gives 0.
			ConfOneMacro macro = allMacros.GetMacro(macroName);
			return macro == null ? 0 : macro.Duration;
		}

		public virtual bool CheckDialogParam(string macroName, string parameter, ref string message)
		{
			return true;
		}

		public virtual bool Configure(IWin32Window parent, ProductType product, bool needSignature, bool isConfig)
		{
			return false;
		}

		public virtual bool AboutBox(ref string about)
		{
			about = ModuleName;
			return true;
		}

		public virtual bool GetLFAction(ref LFAction action)
		{
			return false;
		}
		#endregion

		#region Worktable notifications
		public virtual bool DuplicateNode(string macroName, int idx, ref string parameter, ref string message)
		{
			return true;
		}

		public virtual bool DeleteNode(string macroName, int idx, string parameter, ref string message)
		{
			return true;
		}

		public virtual bool CarrierHasBeenMoved(int srcGrid, int destGrid, ref string macroName, int idx, ref string parameter, ref string message)
		{
			return true;
		}

		public virtual bool LabwareHasBeenMoved(int srcGrid, int srcSite, int destGrid, int destSite, ref string macroName, int idx, ref string parameter, string carrierType, int carrierCode, int numberOfSites, ref string message)
		{
			return true;
		}

		public virtual bool LabwareHasBeenLabelled(int grid, int site, string label, ref string macroName, int idx, ref string parameter, ref string message)
		{
			return true;
		}

		public virtual bool CanObjectBeDeleted(int grid, int site, string macroName, int idx, string parameter)
		{
			return true;
		}
		#endregion

		#region Tool interface
		/// <summary>
		/// Each tool message goes to PreExecute; the matching handlers below do nothing unless a
		/// driver overrides them.
		/// </summary>
		public virtual void PreToolWork(FACTSMsg msg) { PreExecute(msg); }
		public virtual void PreToolExecute(FACTSMsg msg) { PreExecute(msg); }
		public virtual void PreToolRequest(FACTSMsg msg) { PreExecute(msg); }
		public virtual void PrePrepareSource(FACTSMsg msg) { PreExecute(msg); }
		public virtual void PrePrepareDest(FACTSMsg msg) { PreExecute(msg); }
		public virtual void PreFinishSource(FACTSMsg msg) { PreExecute(msg); }
		public virtual void PreFinishDest(FACTSMsg msg) { PreExecute(msg); }
		public virtual void PreWaitForReady(FACTSMsg msg) { PreExecute(msg); }

		public virtual void ToolWork(ToolWorkItem item) { }
		public virtual void ToolExecute(ToolWorkItem item) { }
		public virtual void ToolRequest(ToolWorkItem item) { }
		public virtual void PrepareSource(ToolWorkItem item) { }
		public virtual void PrepareDest(ToolWorkItem item) { }
		public virtual void FinishSource(ToolWorkItem item) { }
		public virtual void FinishDest(ToolWorkItem item) { }
		public virtual void WaitForReady(ToolWorkItem item) { }
		#endregion

		#region Profile strings
		public virtual void GetProfileString(string section, string key, string defaultValue, ref string value)
		{
			// An empty value counts as missing, so a key set to an empty string also yields
			// defaultValue.
			value = IniFile.IniReadValue(section, key, GetIniFileName());
			if (value.Length == 0)
			{
				value = defaultValue;
			}
		}

		public virtual bool WriteProfileString(string section, string key, string value)
		{
			// Returns true whatever IniWriteValue does, unless it throws.
			IniFile.IniWriteValue(section, key, value, GetIniFileName());
			return true;
		}
		#endregion

		#region Feedback and protocol
		/// <summary>Tells the sender of an execute message how the macro of process pid ended.</summary>
		public void SendFeedback(FACTSMsg msg, int pid, FBState state)
		{
			// The feedback carries the id and sender of msg, so it is addressed back to the sender
			// of the execute message.
			msg.PostXMLMessage(new XmlMsgFeedback(msg.MsgId, msg.Sender, pid, state));
		}

		public void SendProtocol(string module, string macro, string obj, string message, ErrorState status, string processName, int processId, string macroId)
		{
			// Packs the arguments into a ProtocolContent and posts it through the overload below.
			ProtocolContent content = new ProtocolContent();
			content.Module = module;
			content.Macro = macro;
			content.Object = obj;
			content.Message = message;
			content.Status = status;
			content.ProcessName = processName;
			content.ProcessId = processId;
			content.MacroId = macroId;
			SendProtocol(content);
		}

		/// <summary>Posts a FACTS_Protocol message to the FACTSProtocol group.</summary>
		public void SendProtocol(ProtocolContent content)
		{
			if (mcs != null)
			{
				XmlMsgProtocol msg = new XmlMsgProtocol(content);
				mcs.PostXMLMessage("", msg.DocType, msg.Content);
			}
		}

		/// <summary>Sends an error with its texts from the resources (or the given default) as a protocol entry.</summary>
		public void OnErrorHandler(string errorId, string description, object[] descriptionParams, object[] reasonParams, object[] solutionParams,
			ErrorState status, string macro, string obj, string processName, int processId, string macroId, uint helpId,
			string linkLabel1, string linkDestination1, LinkType linkType1, string linkLabel2, string linkDestination2, LinkType linkType2)
		{
			// If the resource lookup throws, description becomes the text, and reason and solution
			// stay null.
			string text = "", reason = null, solution = null;
			try
			{
				resManager.GetErrorTexts(errorId, description, ref text, ref reason, ref solution);
			}
			catch (Exception)
			{
				text = description;
			}
			// Each text is formatted only when its parameter array is given, and a null reason or
			// solution stays null. With text Tip {0} lost and descriptionParams {3}, the message
			// reads Tip 3 lost.
			ProtocolContent content = new ProtocolContent(ModuleName, macro, obj,
				descriptionParams == null ? text : string.Format(text, descriptionParams), status, processName, processId, macroId,
				reason == null || reasonParams == null ? reason : string.Format(reason, reasonParams),
				solution == null || solutionParams == null ? solution : string.Format(solution, solutionParams),
				"", errorId, helpId, linkLabel1, linkType1, linkDestination1, linkLabel2, linkType2, linkDestination2);
			// The message is written to the report file first, then sent as a protocol entry,
			// which is skipped while the driver is not attached.
			WriteToReportFile(content.Message);
			SendProtocol(content);
		}
		#endregion

		#region Reporting
		public void WriteToReportFile(string text)
		{
			reporter.WriteToReportFile(text);
		}

		public void WriteToReportFile(string description, object value)
		{
			reporter.WriteToReportFile(description, value);
		}

		public void WriteToEventLog(string text, Exception e)
		{
			// The report file gets the entry before the event log is tried. Event log failures are
			// swallowed, so this step never throws.
			WriteToReportFile(text, e);
			try
			{
				EventLog.WriteEntry("EVOware", text + ": " + e, EventLogEntryType.Error);
			}
			catch (Exception)
			{
			}
		}
		#endregion
	}

	/// <summary>Macro call of an execute message: "Macro(p1,p2,...)".</summary>
	public class ExecutionData
	{
		/// <summary>
		/// All fields start as empty values, never null, so an instance that was never filled still
		/// reads as an empty call.
		/// </summary>
		public int PID;
		public string Macro = "";
		public string[] Parameters = new string[0];
		public string ParameterString = "";
	}
}
