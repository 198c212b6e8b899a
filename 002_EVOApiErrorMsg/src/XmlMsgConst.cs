/*
 * Fixes the string names used on the wire: receivers, channels, message types, XML element tags
 * and dialog button tags. GetElement matches tags by exact, case-sensitive name, so changing a
 * value here changes which elements are written and found, and both ends must agree. In the shown
 * code the header tags serve XmlMsgBase, the response tags XmlMsgResponse, and the barcode dialog
 * tags XmlMsgBarcodeError.
 */
using System.Runtime.InteropServices;

namespace EVOApiErrorMsg
{
    /// <summary>
    /// XmlMsgConst Class 
    /// Project:  EVOApiErrorMsg
    /// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class XmlMsgConst
    {
        // Message receiver Xml document, see below...
        public const string MR_MCS                 = "MCS";                     // MCS Server
        public const string MR_EVOWARE             = "Evoware";                 // MCS Clients

		// ErrorsMsg channel
		/// <summary>
		/// This channel is used to receive errorsmsg information from other applications.
		/// </summary>
		public const string MG_EVOErrorsListener	= "EvowareErrorsListener";
		/// <summary>
		/// This channel is used to send the errors message to errors msg listeners
		/// </summary>
		public const string MG_EVOErrorsHandler     = "EvowareErrorsHandler";
        
        // Message Types...
        public const string MST_AddClient          = "AddClient";               // Client Add
        /// <summary>
        /// The shown message classes name their root element from the XmlMsgType enum, not from
        /// these strings, so editing these does not change their output.
        /// </summary>
        public const string MST_ReleaseClient        = "ReleaseClient";             // Client Released 
        public const string MST_Started            = "Started";                 // CC Started 
        public const string MST_Closing            = "Closing";                 // CC is closing since no more clients
        public const string MST_UnknownMessage     = "UnknownMessage";          // Unknown message 
        public const string MST_InvalidMessage     = "InvalidMessage";          // Invalid Message

		// FACTS
		public const string MST_ReaderData			= "ReaderData";
		public const string MST_FACTS_Protocol		= "FACTS_Protocol";
		public const string MST_FACTS_NotHalt       = "FACTS_NotHalt";
		public const string MST_FACTS_Timeout       = "FACTS_Timeout";
		public const string MST_FACTS_FreeMsg		= "FACTS_FreeMsg";
		public const string MST_FACTS_BusyMsg		= "FACTS_BusyMsg";
		public const string MST_FACTS_UserLogon		= "FACTS_UserLogon";
		public const string MST_UserPrompt			= "UserPrompt";

		// Scripting
		public const string MST_FACTS_DFExecute		= "FACTS_DFExecute";
		public const string MST_FACTS_DFExecuteResult = "FACTS_DFExecuteResult";

        // Xml Elements...

		public const string MSE_CallName = "CallName";
		public const string MSE_Computer = "Computer";
		public const string MSE_Default  = "Default";
		public const string MSE_Duration = "Duration";
		/// <summary>
		/// XmlMsgResponse writes both enum values as plain decimal integers under these tags and
		/// reads them back through the integer overloads of GetElement.
		/// </summary>
		public const string MSE_Error_Response = "ErrorResponse";
		public const string MSE_Error_Control  = "ErrorControlMode";
		/// <summary>
		/// Same text as MSG_Base_GUID; GetElement returns the first match, which in messages built
		/// through XmlMsgBase.CreateXmlMsg is the header's MsgID.
		/// </summary>
		public const string MSE_MsgGUID        = "MsgID";
		/// <summary>
		/// Whole-name matching keeps OriginMsgId apart from MsgID, although one name contains the
		/// other.
		/// </summary>
		public const string MSE_OriginMsgGUID  = "OriginMsgId";
		/// <summary>
		/// Optional when reading: XmlMsgResponse sets ResponseInformation to empty if this element
		/// is missing.
		/// </summary>
		public const string MSE_ResponseInformation = "ResponseInformation";

		// Dialog Xml Message
		public const string DLG_DeviceCmd		= "DeviceCommand";
		public const string DLG_ErrorNo			= "ErrorNumber";
		public const string DLG_ErrorDesc		= "ErrorDescription";
		public const string DLG_DeviceID        = "DeviceID";
		/// <summary>
		/// ErrorPrompt and the Retry, Enter, Help, Overwrite and Cancel button tags form the body
		/// of the barcode error message, written in that order.
		/// </summary>
		public const string DLG_ErrorPrompt		= "ErrorPrompt";
		public const string DLG_DilErrors       = "DiluterErrors";
		public const string DLG_DiTiStatus      = "DiTiStatus";
		public const string DLG_LiqStatus       = "LiqStatus";
		public const string DLG_TipStatus       = "TipStatus";

		/// <summary>
		/// Button tags carry captions as element text; an empty caption is written as an empty
		/// element and read back as an empty string.
		/// </summary>
		public const string DLG_BtnOK				= "btnOK";
		public const string DLG_BtnCancel			= "btnCancel";
		public const string DLG_BtnAbort			= "btnAbort";
		public const string DLG_BtnHelp				= "btnHelp";
		public const string DLG_BtnRetry			= "btnRetry";
		public const string DLG_BtnIngoreCont		= "btnIgnoreContinue";
		public const string DLG_BtnEnter			= "btnEnter";
		public const string DLG_BtnOverwrite		= "btnOverwrite";
		public const string DLG_BtnIgnore			= "btnIgnore";
		public const string DLG_BtnDiTiContPipetNone = "btnDiTiContPipetNone";
		public const string DLG_BtnSwitchLock		= "btnSwitchLock";
		public const string DLG_BtnRetryDetect      = "btnRetryDetect";
		public const string DLG_BtnMoveZMax         = "btnMoveZMax";
		public const string DLG_BtnMoveZTravel      = "btnMoveZTravel";
		public const string DLG_BtnPipetNone        = "btnPipetNothing";
		
		// Dilution error (used only by external instrument)
		public const string DLG_BtnAspAir               = "btnAspAir";
		public const string DLG_BtnSendCmd              = "btnSendCmd";
		public const string DLG_BtnDispBackRetry        = "btnDispBackRetry";
		public const string DLG_BtnDispBackPipetNone    = "btnDispBackPipetNone";
		public const string DLG_BtnDispBackAbort        = "btnDispBackAbort";
		/// <summary>
		/// The tag on the wire is the value text, btnContWithClot, not the constant name.
		/// </summary>
		public const string DLG_BtnContWithCloth        = "btnContWithClot";
		public const string DLG_BtnContIgnClot          = "btnContIgnClot";
		public const string DLG_BtnInitialize           = "btnInitialize";			
		public const string DLG_BtnDeactivate           = "btnDeactivate";
		public const string DLG_BtnRetrySameSpot        = "btnRetrySameSpot";
		public const string DLG_BtnEjectMountNewDiTi    = "btnEjectThenMountNewDiTi";
		public const string DLG_BtnTryNext				= "btnTryNext";
        public const string DLG_BtnContLostDitiPipetNone = "btnContLostDiTiPipetNone";

		public const string DLG_BtnOne				= "btnOne";
		public const string DLG_BtnTwo				= "btnTwo";
		public const string DLG_BtnThree			= "btnThree";

        // Ditect error (used only by external instrument)
        public const string DLG_BtnRetryPress               = "btnRetryPress"; 
        public const string DLG_BtnRetryNoPress             = "btnRetryNoPress"; 
        public const string DLG_BtnNoDitiPipetteNothing            = "btnNoDitiPipetteNothing"; 
        public const string DLG_BtnDitiTaken                = "btnDitiTaken"; 
                 
		// Userprompt Xml Message
		public const string DLG_HdrCaption			= "hdrCaption";
		public const string DLG_MessageText			= "MessageText";
		public const string DLG_IsString			= "IsString";
		public const string DLG_DefaultValue		= "DefaultValue";

        // Header & Broadcast/Internal Message Elements...
        public const string MSG_Base_Header        = "Header";                  // Header          	
        /// <summary>
        /// XmlMsgBase.Parse reads this into Computername, while CreateXmlMsg always writes the
        /// local computer name here.
        /// </summary>
        public const string MSG_Base_System        = "System";                  // Header element
        /// <summary>
        /// CreateXmlMsg writes the fixed text EVOApiErrorMsg under this tag.
        /// </summary>
        public const string MSG_Base_Device        = "Device";                  // Header element
        /// <summary>
        /// Carries the 17-digit yyyyMMddHHmmssfff timestamp that ReadDateTime parses.
        /// </summary>
        public const string MSG_Base_Time          = "Time";                    // Header and Broadcast element
        /// <summary>
        /// Carries the sender's per-instance GUID; replies return it under OriginMsgId.
        /// </summary>
        public const string MSG_Base_GUID          = "MsgID";                   // Unique ID for all Messages
    }
}
