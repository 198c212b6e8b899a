#define USE_WAIT_MSG

using System;
using System.ComponentModel;
using System.Text.RegularExpressions;	// Regular expressions
using System.Resources;
using System.Reflection;
using System.Xml;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;
using Garlario.ErrorHandling;
using Garlario.Utilities;
using MCSLib;

namespace EvoInstrument
{
	#region Enums
	
	/// <summary>
	/// Specifies the type of browse functionality.
	/// </summary>
	public enum BrowseType
	{
        OpenFile = 1,
		SaveFile = 2,
		BrowseFolder = 3
	}

	/// <summary>
	/// Enum that is usable in the FACTS CLM
	/// </summary>
	public enum ErrorState
	{
		/// <summary>
		/// These numeric values must stay fixed, because they are exchanged with the CLM.
		/// </summary>
		ERROR_NONE = 0, 
		ERROR_TIMEOUT = 1, 
		ERROR_EXECUTION = 2, 
		ERROR_FATAL_EXECUTION = 3, 
		ERROR_PARAMETER = 4, 
		ERROR_WARNING = 5, 
		ERROR_MODULE_READY = 6, 
		ERROR_ANSWER = 7, 
		ERROR_MESSAGE = 8, 
		ERROR_MSGBOX = 9, 
		ERROR_MSGBOXBEEP = 10, 
		ERROR_FINSUCCESS = 11, 
		ERROR_FINERROR = 12, 
		ERROR_PAUSEREQUESTED = 13, 
		ERROR_INITSUCCESS = 14, 
		ERROR_INITERROR = 15, 
		ERROR_RESTARTREQUESTED = 16, 
		ERROR_RECOVERYPROCESS = 17,
		ERROR_INFORMATION = 18,
		EVA_INFO = ERROR_INFORMATION
	}

	/// <summary>
	/// Enum that returns special information about the action in FACTSDecide of the CLM.
	/// </summary>
	public enum FBState
	{
		// Ok
		FB_No_Error = 1,		// No error.

		// Errors
		FB_Timeout = -1,		// Response timeout.
		FB_Fatal_Error = -2,	// Error in executed macro.
		FB_Error = -3,			// Error message
		FB_Not_Implemented = -4,	// Not implemented.
		// Names of the newer EvoInstrument that 012 uses.
		FB_OK_AND_COMPLETED = FB_No_Error,
		FB_ERROR_AND_COMPLETED = FB_Error,
		FB_OK_WITH_ERROR = 2
	}

	/// <summary>
	/// Enum that is usable in the FACTS CLM
	/// </summary>
	public enum FieldType
	{
		FT_ALPHA = 1,
		FT_NUMERIC = 2,
		FT_LIST = 3,
		FT_BLANK = 4,
		FT_CHECK = 5,
		FT_PRINT = 6
	}

	/// <summary>
	/// This enumeration identifies the portion of the FACTS system model that the intrument instance belongs to.
	/// </summary>
	public enum InstrumentType
	{
		/// <summary>
		/// Instrument type is not identified at all.
		/// </summary>
		Unknown = 0,
		
		/// <summary>
		/// Instrument implements a module.
		/// </summary>
		Module = 0x0001,

		/// <summary>
		/// Instrument implements a datacheck tool.
		/// </summary>
		Tool = 0x0002,

		/// <summary>
		/// Instrument can perform datacheck tool work during a Pause.
		/// This means that it doesn't matter if the instrument is 'Tool' or not.
		/// Flags can be combined: Tool | WorkOnPause
		/// </summary>
		WorkDuringPause = 0x0020,

		/// <summary>
		/// This instrument provides all informations which are necessary to simulate its behavior inside the FACTS Simulation window.
		/// </summary>
		/// <remarks>
		/// All dataflow generating modules should implement this flag.
		/// </remarks>
		DataFlow = 0x0004,

		/// <summary>
		/// This instrument uses the position library to compute coordinates when simulating a FACTS process. No matter if this module also uses the '<see cref="DataFlow"/>' mode or not.
        /// This flag has nothing (directly) to do with an 'On-the-Fly control feature' control.
		/// </summary>
		Position = 0x0008, 

		/// <summary>
		/// This instrument can be on-the-fly controlled.
        /// Only the FACTS simulation can activate this flag, before the simulation starts.
        /// In any other case of activation, only the OnMsg function must be used to reactivate this feature.
        /// </summary>
		OnTheFly = 0x0010,

		/// <summary>
		/// This instrument is a robot or liquid handler which moves portions of liquid or objects inside its worktable area.
		/// </summary>
		Robot = 0x0040,

		/// <summary>
		/// This instrument is a movable object inside the FACTS worktable and can affects inside its worktable area.
		/// </summary>
		WorktableAffected = 0x0080,
		IT_OTHER = 0x0100
	}

	/// <summary>
	/// Structure of executed low level actions during execution of FACTS macro .
	/// </summary>
	public struct LFAction
	{
		/// <summary>
		/// Flag which is true, if the low level action was before instrument macro.
		/// </summary>
		public bool Before;

		/// <summary>
		/// Number of instrument that executed low level action during own macro.
		/// </summary>
		public int    Module;	

		/// <summary>
		/// Macro name of instrument that executed low level action.
		/// </summary>
		public string Macro;	

		/// <summary>
		/// Duration of low level action.
		/// </summary>
		public int    Duration;	

		/// <summary>
		/// Id of object position that executed low level action.
		/// </summary>
		public int    ObjectId;	

		/// <summary>
		/// Type of low level action.
		/// </summary>
		public string Type;		

		/// <summary>
		/// Number in process that is same as module variable.
		/// </summary>
		public int    Number;	

		/// <summary>
		/// Information about low level action from process file.
		/// </summary>
		public string LFActionFromProcess;	

		/// <summary>
		/// Current request to instrument that executed low level action.
		/// </summary>
		public string Request;	

	};

	/// <summary>
	/// Enum that is usable in the FACTS CLM
	/// </summary>
	public enum LastAction
	{
		/// <summary>
		/// The values are powers of two, so they can be combined as bit flags, for example
		/// PrepSource | FinDest = 9.
		/// </summary>
		None = 0,
		PrepSource = 1,
		FinSource = 2,
		PrepDest = 4,
		FinDest = 8,
	}

	/// <summary>
	/// Enum that defines the error type of a message.
	/// </summary>
	public enum MsgErrorType
	{
		/// <summary>
		/// Message has no error.
		/// </summary>
		[Description("No error")]
		None = 0,

		/// <summary>
		/// Message timeout.
		/// </summary>
		[Description("Response timeout")]
		ResponseTimeout = 1,

		/// <summary>
		/// Post message fail.
		/// </summary>
		[Description("Post message fail")]
		Failed = 2,

		/// <summary>
		/// Invalid message or response.
		/// </summary>
		[Description("Invalid message")]
		Invalid = 3,

		/// <summary>
		/// Invalid response.
		/// </summary>
		[Description("Invalid response")]
		ResponseInvalid = 4,

		/// <summary>
		/// Unknwon message.
		/// </summary>
		[Description("Unknown message")]
		UnknownType = 5
	}

	/// <summary>
	/// Product type of FACTS (older).
	/// </summary>
	public enum ProductType
	{
		/// <summary>
		/// FACTS product
		/// </summary>
		FACTS = 0,

		/// <summary>
		/// EvoWare Basic product
		/// </summary>
		EvoWareBasic = 1,

		/// <summary>
		/// EvoWare Plus product
		/// </summary>
		EvoWarePlus = 2,

		/// <summary>
		/// EvoWare Configuration project
		/// </summary>
		/// <remarks>
		/// Used for configuration settings since 2003-03-13.
		/// </remarks>
		EvoWareConfig = 3
	}

	/// <summary>
	/// Structure of a point inside 3 dimension.
	/// </summary>
	public struct SPoint
	{
		/// <summary>
		/// Value in x direction.
		/// </summary>
		public float x;	

		/// <summary>
		/// Value in y direction.
		/// </summary>
		public float y;	

		/// <summary>
		/// Value in z direction.
		/// </summary>
		public float z;	
	};

	/// <summary>
	/// Enum that defines the work status of the tool.
	/// </summary>
	/// <remarks>
	/// This property contains the current status of a tool, i.e. which task is currently performed.
	/// </remarks>
	public enum ToolWorkType
	{
		WT_Undefined = 0,
		WT_Work = 1,
		WT_Execute = 2,
		WT_Request = 3,
		WT_PrepareSource = 4,
		WT_PrepareDest = 5,
		WT_FinishSource = 6,
		WT_FinishDest = 7,
		WT_WaitForReady = 8,
	}

	#endregion

	#region Interface Definition

	// Defining interface for FACTSInstrument
	[ComVisible(true)]
	[Guid("DA3A6F4C-4D80-3F80-862C-439DA960DC90")]
	public interface IInstrument
	{
        /// <summary>
		/// Initializes all FACTS specific members and sets the INI file name.
		/// </summary>
		/// <param name="iniFileName">The name of the file where the profile section is stored.</param>
		[DispId(1)]
		void CreateDriver(string iniFileName);

		// Public methods
		[DispId(2)]
		void Attach();

		[DispId(3)]
		void DestroyDriver();
	}
	#endregion
	#region IReporter

	/// <summary>
	///	Interface for instrument internal reporting.
	/// </summary>
    public interface IReporter
	{
        void WriteToReportFile(string text);
		/// <summary>
		/// Writes a given description and value to the report.
		/// </summary>
		/// <param name="description">The description.</param>
		/// <param name="pValue">The value.</param>
        void WriteToReportFile(string description, object pValue);
	}
	#endregion

	#region MCSToInstrument class
	/// <summary>
	/// Interface between FACTS products and the controlled instrument.
	/// </summary>
	/// <remarks>
	/// This class contains the connection between FACTS Simulation and
	/// FACTS CLM and the instrument dll. On a MSG interrupt the receiver
	/// will parse the message and generate the same message as a structure.
	/// This structure and a pointer to this interface will be given to the
	/// instrument.
	/// </remarks>
	public class MCSToInstrument : MCSLib.IReceiveMsg
	{			
		/// <summary>
		/// MCS interface pointer (MCS API).
		/// </summary>
		private MsgSrvClass mcs;

		/// <summary>
		/// Pointer for login (MCS API).
		/// </summary>
		private LogOnCookie cookie;

		/// <summary>
		/// Id for creating tool work objects (MCS API).
		/// </summary>
		private int partnerID;

		/// <summary>
		/// Message queue.
		/// </summary>
		private System.Collections.Queue MsgQueue;

		/// <summary>
		/// Syncronized queue from MsgQueue (thread save FIFO element container)
		/// </summary>
		public System.Collections.Queue SyncMsgQueue;

		/// <summary>
		/// Thread for MsgQueue.
		/// </summary>
		private System.Threading.Thread MsgThread;

		/// <summary>
		/// Add message to queue event.
		/// </summary>
		private System.Threading.AutoResetEvent EventAddMsg;

        /// <summary>
		/// Instrument interface (FACTSInstrument).
		/// </summary>
		private Instrument instr;

		/// <summary>
		/// Name used to log on at the MCS.
		/// </summary>
		private string callName = "";

		/// <summary>
        /// Construct MCSToInstrument class.
		/// </summary>
        public MCSToInstrument()
        {
            MsgQueue = new System.Collections.Queue();
            // All producers and the worker thread use SyncMsgQueue. MsgQueue itself is only
            // touched through this wrapper.
            SyncMsgQueue = System.Collections.Queue.Synchronized(MsgQueue);
            // The event starts unsignalled, so the worker blocks until the first non-synchronous
            // message is queued.
            EventAddMsg = new System.Threading.AutoResetEvent(false);
        }

		/// <summary>
		/// Destructor of MCSToInstrument.
		/// </summary>
        ~MCSToInstrument()
        {
            // The finalizer runs on the finalizer thread and repeats Disconnect, which is why
            // Disconnect tolerates nulls and being called twice.
            Disconnect();
        }

		/// <summary>
		/// Gets the instrument connection.
		/// </summary>
		/// <value>The instrument.</value>
		public Instrument Instr
		{
			get 
			{
				return instr;
			}
			set
			{
				instr = value;
			}
		}

		/// <summary>
		/// Gets or sets the call name.
		/// </summary>
		/// <value>The name of the call.</value>
        public string CallName
        {
            get { return callName; }
            set { callName = value; }
        }

		/// <summary>
		/// Connect to module.
		/// </summary>
		public void Connect()
		{
			// The three steps are in separate try blocks so a failed logon does not stop the
			// settings from loading or the queue thread from starting. Each failure is shown to
			// the user.
			try
			{
				instr.WriteToReportFile("Connect.");

				mcs = new MsgSrvClass();
				// LogOn registers this object as the IReceiveMsg callback, so OnMsg can be called
				// from here on, before LoadINIVars and the queue thread have run.
				cookie = mcs.LogOn(callName, this);
				partnerID = cookie.PartnerID;
				instr.WriteToReportFile(String.Format("cookie ID: {0} callName: {1}", cookie.PartnerID, callName));
				XmlMsgStarted startedMsg = new XmlMsgStarted();
				// An empty receiver is passed for the start-up announcement. It uses the default
				// group "FACTSProtocol" and sender group "FACTSModule".
				PostXMLMessage("", startedMsg.DocType, startedMsg.Content);
			}
			catch(Exception e)
			{
				instr.WriteToEventLog("Cannot connect to MCS", e);
				MessageBox.Show(Instrument.resManager.GetString("ERR_MCSToInstrument1") + e.Message);
			}
			
			try
			{
                instr.LoadINIVars();            
            }
			catch(Exception e)
			{
				instr.WriteToEventLog("Applying configuration failed. File: " + instr.GetIniFileName(), e);
				MessageBox.Show(Instrument.resManager.GetString("ERR_MCSToInstrument6") + e.Message);
			}

		    try
		    {
			    // Create and start message thread
			    MsgThread = new System.Threading.Thread(new System.Threading.ThreadStart(CheckMsgQueue));
			    // The thread starts after LogOn, so messages that arrive first are queued and
			    // EventAddMsg stays set until the loop first runs.
			    MsgThread.Start();
		    }
			catch(Exception e)
			{
				instr.WriteToEventLog("Starting message queue thread failed.", e);
				MessageBox.Show(Instrument.resManager.GetString("ERR_MCSToInstrument7") + e.Message);
			}
		}

		/// <summary>
		/// Disconnect from module.
		/// </summary>
		public void Disconnect()
		{			
			try
			{
				if(MsgThread != null)
				{
					// Abort interrupts the wait or PreExecute. The worker catches
					// ThreadAbortException and calls ResetAbort, so Join returns once the loop
					// exits.
					MsgThread.Abort();
					MsgThread.Join();
					MsgThread = null;
				}

				if(Instr != null)
				{
					instr.WriteToReportFile("Disconnect");
				
					instr.Disconnect();
			  }

				// LogOff takes the cookie by ref; partnerID, cookie and mcs are cleared afterwards
				// so a second Disconnect, such as from the finalizer, skips this block.
				if(mcs != null)
				{
					mcs.LogOff(ref cookie);
					partnerID = 0;
					cookie = null;
					mcs = null;
				}
			}
			catch(Exception)
			{
			}			
		}

		/// <summary>
		/// Sends a FACTS reply message.
		/// </summary>
		/// <param name="Receiver">The destination of the message (from the receiving side).</param>
		/// <param name="MsgType">Message type.</param>
		/// <param name="MsgValue">Message value.</param>
		/// <param name="MsgGroup">Message Group.</param>
		/// <param name="SenderGroup">Group sent from.</param>
		/// <param name="Ack">Ack interface.</param>
		/// <param name="RealTime">True - realtime message.</param>
		/// <param name="TimeOut">Timeout in s (if message is realtime).</param>
		/// <param name="Priority">Message Priority.</param>
		/// <returns>Message ID.</returns>
		public long PostXMLMessage(string Receiver, string MsgType, string MsgValue, string MsgGroup, string SenderGroup, IAckMsg Ack, bool RealTime, long TimeOut, long Priority)
		{
			// Message handling
			long MsgID = 0;
			try
			{
				// RealTime becomes 1 or 0. TimeOut and Priority are cast from long to int, so
				// values above int.MaxValue wrap.
				MsgID = mcs.PostMessage(partnerID, Receiver, MsgType, MsgValue, MsgGroup, SenderGroup, Ack, RealTime == true ? 1 : 0, (int)TimeOut, (int)Priority);
			}
			catch(Exception e)
			{
				instr.WriteToReportFile("MCSToInstrument::PostXMLMessage() Exception");
				// The exception is rethrown with "throw e", which resets its stack trace to this
				// method.
				throw e;
			}
			return MsgID;
		}
		
		/// <summary>
		/// Sends a FACTS reply message.
		/// </summary>
		/// <param name="Receiver">The destination of the message (from the receiving side).</param>
		/// <param name="MsgType">Message type.</param>
		/// <param name="MsgValue">Message value.</param>
		/// <returns>Message ID.</returns>
		/// <remarks>This function launches a simple version of PostMessage</remarks>
		public long PostXMLMessage(string Receiver, string MsgType, string MsgValue)
		{
			// The short form is never real-time and posts with no ack interface, zero timeout and
			// zero priority.
			return PostXMLMessage(Receiver, MsgType, MsgValue, "FACTSProtocol", "FACTSModule", null, false, 0, 0);
		}

		/// <summary>
		/// Sends a FACTS reply message.
		/// </summary>
		/// <param name="msg">Class containing all information about the message.</param>
		/// <returns>Message ID.</returns>
		public long PostXMLMessage(XmlMsgResult msg)
		{
			// Replies go back to the original sender, using the result's DocType as the message
			// type.
			return PostXMLMessage(msg.Sender, msg.DocType, msg.Content);
		}

		/// <summary>
		/// Called to indicate the client must process a message.
		/// </summary>
		/// <param name="MsgID">Message identification number.</param>
		/// <param name="MsgType">Type of the message.</param>
		/// <param name="MsgValue">Value of the message.</param>
		/// <param name="MsgGroup">Group of the message.</param>
		/// <param name="Sender">Sender of the message.</param>
		/// <param name="SenderGroup">Sender group.</param>
		/// <param name="Receiver">Receiver of the message.</param>
		/// <param name="Timestamp">Time stamp of the message.</param>
		public void OnMsg(int MsgID, string MsgType, string MsgValue, string MsgGroup, 
			string Sender, string SenderGroup, string Receiver, DateTime Timestamp)
		{
            XmlTextReader reader;
			try
			{
				reader = new XmlTextReader(new StringReader(MsgValue));
				// DTDs are prohibited and the resolver is cleared, so incoming text cannot pull in
				// external entities.
				reader.DtdProcessing = DtdProcessing.Prohibit;
				reader.XmlResolver = null;
				// This loop only checks that MsgValue is well formed; its result is only reported.
				// Parsing errors are logged, and dispatch below still happens on the raw string.
				while (reader.Read())
				{
					reader.MoveToContent();
				}
			}
			catch(Exception XmlE)
			{
				instr.WriteToReportFile("MCSToInstrument::OnMsg",XmlE.Message);
			}//try

			FACTSMsg factsMsg = null;
			bool Synchron = false;

			try
			{
				// MsgType is compared exactly, so case and spelling must match the sender. Only
				// the first type uses a constant; the rest are literals.
				if(MsgType == XmlMsgConst.MST_FACTS_ModuleGetProfileString)
				{
					factsMsg = new TMsgGetProfileString(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleWriteProfileString")
				{
					factsMsg = new TMsgWriteProfileString(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_Timeout")
				{
					Synchron = true;
					factsMsg = new TMsgTimeout(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_NotHalt")
				{
					Synchron = true;
					factsMsg = new TMsgHaltMacro(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_LoadINIVars")
				{
					factsMsg = new TMsgLoadINIVars(MsgID, Sender, this, Instr);
				}
				else if(MsgType == "FACTS_UserLogon")
				{
					factsMsg = new TMsgUserLogon(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleConfigure")
				{
					factsMsg = new TMsgConfigure(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleSendStringCommand")
				{
					factsMsg = new TMsgSendStringCommand(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_Initialize")
				{
					factsMsg = new TMsgInitialize(MsgID, Sender, this, Instr);
				}
				else if(MsgType == "FACTS_IsInitialized")
				{
					factsMsg = new TMsgIsInitialized(MsgID, Sender, this, Instr);
				}
				else if(MsgType == "FACTS_Shutdown")
				{
					factsMsg = new TMsgShutdown(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_IsShutdown")
				{
					factsMsg = new TMsgIsShutdown(MsgID, Sender, this, Instr);
				}
				else if(MsgType == "AskForDisconnect")
				{
					factsMsg = new TMsgAskForDisconnect(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_Create")
				{
					factsMsg = new TMsgCreate(MsgID, Sender, this, Instr);
				}
				else if(MsgType == "FACTS_GetAbout")
				{
					factsMsg = new TMsgGetAbout(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleReadConfiguration")
				{
					factsMsg = new TMsgReadConfiguration(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleWriteConfiguration")
				{
					factsMsg = new TMsgWriteConfiguration(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleAskForRegister")
				{
					factsMsg = new TMsgAskForRegister(MsgID, Sender, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleExecuteIt")
				{
					factsMsg = new TMsgExecuteIt(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleExecuteMacro")
				{
					factsMsg = new TMsgExecuteMacro(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleNeedParamWnd")
				{
					factsMsg = new TMsgNeedParamWnd(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleOpenParamWnd")
				{
					factsMsg = new TMsgOpenParamWnd(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleDuplicateNode")
				{
					factsMsg = new TMsgDuplicateNode(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleDeleteNode")
				{
					factsMsg = new TMsgDeleteNode(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_CarrierHasBeenMoved")
				{
					factsMsg = new TMsgCarrierHasBeenMoved(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_LabwareHasBeenMoved")
				{
					factsMsg = new TMsgLabwareHasBeenMoved(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_LabwareHasBeenLabelled")
				{
					factsMsg = new TMsgLabwareHasBeenLabelled(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_CanObjectBeDeleted")
				{
					factsMsg = new TMsgCanObjectBeDeleted(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleCheckDlgParam")
				{
					factsMsg = new TMsgCheckDialogParam(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleGetDuration")
				{
					factsMsg = new TMsgGetExpectedMacroRuntime(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleGetLFAction")
				{
					factsMsg = new TMsgGetLFAction(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ModuleGetDialogFormat")
				{
					factsMsg = new TMsgGetDialogFormat(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ToolWork")
				{
					factsMsg = new TMsgToolWork(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ToolExecute")
				{
					factsMsg = new TMsgToolExecute(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ToolRequest")
				{
					factsMsg = new TMsgToolRequest(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ToolPrepareSource")
				{
					factsMsg = new TMsgToolPrepareSource(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ToolPrepareDest")
				{
					factsMsg = new TMsgToolPrepareDest(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ToolFinishSource")
				{
					factsMsg = new TMsgToolFinishSource(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ToolFinishDest")
				{
					factsMsg = new TMsgToolFinishDest(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_ToolWaitForReady")
				{
					factsMsg = new TMsgToolWaitForReady(MsgID, Sender, MsgValue, this, Instr);
				}
				else if(MsgType == "FACTS_DFExecute")
				{
					factsMsg = new TMsgDFExecute(MsgID, Sender, MsgValue, this, Instr);
				}

				// The instrument's OnMsg takes factsMsg by ref, so it can supply its own command
				// object for a custom message type.
				if(factsMsg == null)
				{
					// Message types not listed above are offered to the instrument first. A null
					// instrument, or OnMsg returning false, gets a TMsgUnknown reply, so the
					// sender always receives an answer.
					if(instr == null || !instr.OnMsg(ref factsMsg, MsgID, MsgType, MsgValue, MsgGroup, Sender, SenderGroup, Receiver, Timestamp))
					{
					   factsMsg = new TMsgUnknown(MsgID, Sender, this, Instr);
					}
				}

				if(factsMsg != null)
				{
					try
					{
						// Timeout and halt messages run at once on the calling thread. If they
						// were queued, they would wait behind the macro they are meant to
						// interrupt.
						if(Synchron)
						{
							factsMsg.PreExecute();
						}
						else
						{
							factsMsg.Parse();
							// Parse runs on the receiving thread before queuing, so a malformed
							// message is rejected here and never reaches the worker thread.
							SyncMsgQueue.Enqueue(factsMsg);
							EventAddMsg.Set();
						}
					}
					catch(EvoDriverException)
					{
						// Only an EvoDriverException from Parse or PreExecute produces a
						// TMsgInvalid reply.
						SyncMsgQueue.Enqueue(new TMsgInvalid(MsgID, Sender, this, Instr));
						EventAddMsg.Set();
					}
				}
			}
			catch(Exception)
			{
				instr.WriteToReportFile("MCSToInstrument::OnMsg Exception.");
			}
		}

		/// <summary>
		/// Message thread function. Run as thread.
		/// </summary>
		private void CheckMsgQueue()
		{
			try
			{
				// Loop forever
				while(true)
				{
					// The queue is drained one item per pass, so several queued messages run in
					// FIFO order before the thread blocks on EventAddMsg again.
					if(SyncMsgQueue.Count > 0)
					{
						// Get message from queue
						FACTSMsg Msg = (FACTSMsg)SyncMsgQueue.Dequeue();

						// Parse the message and call the right instrument function. A failing
						// message is reported, and the loop goes on with the next one.
						try
						{
							Msg.PreExecute();
						}
						catch(Exception e) when (!(e is ThreadAbortException))
						{
							instr.WriteToReportFile("MCSToInstrument::CheckMsgQueue Exception: " + e.Message);
						}
					}
					else
					{
						// Wait for message
						EventAddMsg.WaitOne();
					}

					// Resetting here can drop a wake-up: if OnMsg calls Set after the Count check
					// but before this Reset, that Set is lost. The loop still sees the queued item
					// on its next Count check, because the queue is checked before the thread
					// waits again.
					EventAddMsg.Reset();
				}
			}
			catch(ThreadAbortException)
			{
				// The abort is reported through instr, so instr must still be set when Disconnect
				// aborts the thread.
				instr.WriteToReportFile("Abort CheckMsgQueue");
				System.Threading.Thread.ResetAbort();
			}
		}
	}
	#endregion
}
