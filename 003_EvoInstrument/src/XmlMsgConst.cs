/*
 * Collects the fixed strings that name the parts of the XML messages: root names, message groups,
 * sender and receiver kinds, message subtypes and element names. The literal text of a const
 * member is copied into each compiled caller. Changing a value therefore means rebuilding those
 * callers and matching whatever reads or writes the same messages on the other end. Subtypes that
 * ask for something are mostly paired with a reply subtype whose text is the same with "Result"
 * appended. Most values repeat the constant's name without its prefix.
 */
namespace EvoInstrument
{
	public class XmlMsgConst
	{
		/// <summary>
		/// Root of the message
		/// </summary>
		public const string MR_MCS  = "MCS";
		/// <summary>
		/// Five of the six root names begin with "FACTS" and differ only after it. A check on that
		/// prefix alone would match all five, so a root is identified only by comparing the whole
		/// string.
		/// </summary>
		public const string MR_FACTSMCP  = "FACTSMCP";
		public const string MR_FACTSPM  = "FACTSPM";
		public const string MR_FACTSScheduler  = "FACTSScheduler";
		public const string MR_FACTSPrescheduler  = "FACTSPrescheduler";
		public const string MR_FACTSWatchDog  = "FACTSWatchDog";

		/// <summary>
		///  Message Group
		/// </summary>
		public const string MG_FACTSInfo  = "FACTSInfo";
		/// <summary>
		/// MG_ReaderData has the same text "ReaderData" as MST_ReaderData below, so the bare value
		/// does not show whether a string was meant as a group or as a subtype.
		/// </summary>
		public const string MG_FACTSProtocol  = "FACTSProtocol";
		public const string MG_ReaderData = "ReaderData";

		/// <summary>
		/// Sender/Reaceiver
		/// </summary>
		public const string SG_FACTSModule  = "FACTSModule";
		/// <summary>
		/// SG_Reader is the only sender or receiver kind here whose text does not begin with
		/// "FACTS".
		/// </summary>
		public const string SG_FACTSTool = "FACTSTool";
        public const string SG_Reader = "Reader";

		/// <summary>
		/// Message Subtypes MCS
		/// </summary>

		// This is send with the process id
		public const string MST_AddClient = "AddClient";
		/// <summary>
		/// AddClient and ReleaseClient form a pair with no Result reply defined in this class,
		/// unlike most of the FACTS_ subtypes further down.
		/// </summary>
		public const string MST_ReleaseClient = "ReleaseClient";

		/// <summary>
		/// These four subtypes carry no FACTS_ prefix and have no Result partner. UnknownMessage
		/// and InvalidMessage are distinct texts, so a check for one will not match the other.
		/// </summary>
		public const string MST_Started  = "Started";
		public const string MST_Closing  = "Closing";
		public const string MST_UnknownMessage = "UnknownMessage";
		public const string MST_InvalidMessage = "InvalidMessage";

		/// <summary>
		///Message Subtypes MCS - READER
		/// </summary>
		public const string MST_ReaderData = "ReaderData";

		/// <summary>
		/// Message Subtypes FACTS
		/// </summary>
		public const string MST_FACTS_Initialize  = "FACTS_Initialize";
		/// <summary>
		/// From here on, a request named X usually pairs with X + "Result" as its reply. For
		/// example, MST_FACTS_Initialize "FACTS_Initialize" goes with MST_FACTS_InitializeResult
		/// "FACTS_InitializeResult".
		/// </summary>
		public const string MST_FACTS_InitializeResult = "FACTS_InitializeResult";
		public const string MST_FACTS_IsInitialized  = "FACTS_IsInitialized";
		public const string MST_FACTS_IsInitializedResult = "FACTS_IsInitializedResult";
		public const string MST_FACTS_Shutdown  = "FACTS_Shutdown";
		public const string MST_FACTS_ShutdownResult = "FACTS_ShutdownResult";
		public const string MST_FACTS_IsShutdown  = "FACTS_IsShutdown";
		public const string MST_FACTS_IsShutdownResult = "FACTS_IsShutdownResult";
		public const string MST_FACTS_Create  = "FACTS_Create";
		/// <summary>
		/// In this block Create, Ready, AskForDisconnect, Protocol, NotHalt, Timeout, FreeMsg and
		/// BusyMsg have no Result partner. AskForDisconnect is the only one without the FACTS_
		/// prefix.
		/// </summary>
		public const string MST_FACTS_Ready  = "FACTS_Ready";
		public const string MST_AskForDisconnect  = "AskForDisconnect";
		public const string MST_FACTS_GetAbout  = "FACTS_GetAbout";
		public const string MST_FACTS_GetAboutResult = "FACTS_GetAboutResult";
		public const string MST_FACTS_Protocol  = "FACTS_Protocol";
		public const string MST_FACTS_NotHalt  = "FACTS_NotHalt";
        public const string MST_FACTS_Timeout = "FACTS_Timeout";
        public const string MST_FACTS_FreeMsg = "FACTS_FreeMsg";
        public const string MST_FACTS_BusyMsg = "FACTS_BusyMsg";

		/// <summary>
		/// LoadINIVars has its Result reply, while FACTS_UserLogon below has none in this class.
		/// </summary>
		public const string MST_FACTS_LoadINIVars = "FACTS_LoadINIVars";
		public const string MST_FACTS_LoadINIVarsResult = "FACTS_LoadINIVarsResult";

		public const string MST_FACTS_UserLogon  = "FACTS_UserLogon";

		/// <summary>
		/// ModuleAskForRegister, ModuleRegister, ModuleFeedback and ModuleFillProfileCache have no
		/// Result partner. Every other Module subtype, from ModuleExecuteMacro to
		/// ModuleGetDialogFormat, comes as a request and Result pair.
		/// </summary>
		public const string MST_FACTS_ModuleAskForRegister  = "FACTS_ModuleAskForRegister";
		public const string MST_FACTS_ModuleRegister  = "FACTS_ModuleRegister";
		public const string MST_FACTS_ModuleExecuteMacro  = "FACTS_ModuleExecuteMacro";
		public const string MST_FACTS_ModuleExecuteMacroResult = "FACTS_ModuleExecuteMacroResult";
		public const string MST_FACTS_ModuleExecuteIt  = "FACTS_ModuleExecuteIt";
		public const string MST_FACTS_ModuleExecuteItResult = "FACTS_ModuleExecuteItResult";
		public const string MST_FACTS_ModuleFeedback  = "FACTS_ModuleFeedback";
		public static string MST_FACTS_ModuleGetProfileString = "FACTS_ModuleGetProfileString";
		public const string MST_FACTS_ModuleGetProfileStringResult = "FACTS_ModuleGetProfileStringResult";
		public const string MST_FACTS_ModuleFillProfileCache  = "FACTS_ModuleFillProfileCache";
		public const string MST_FACTS_ModuleWriteProfileString  = "FACTS_ModuleWriteProfileString";
		public const string MST_FACTS_ModuleWriteProfileStringResult = "FACTS_ModuleWriteProfileStringResult";
		public const string MST_FACTS_ModuleReadConfiguration  = "FACTS_ModuleReadConfiguration";
		public const string MST_FACTS_ModuleReadConfigurationResult = "FACTS_ModuleReadConfigurationResult";
		public const string MST_FACTS_ModuleWriteConfiguration  = "FACTS_ModuleWriteConfiguration";
		public const string MST_FACTS_ModuleWriteConfigurationResult = "FACTS_ModuleWriteConfigurationResult";
		public const string MST_FACTS_ModuleNeedParamWnd  = "FACTS_ModuleNeedParamWnd";
		public const string MST_FACTS_ModuleNeedParamWndResult = "FACTS_ModuleNeedParamWndResult";
		public const string MST_FACTS_ModuleOpenParamWnd  = "FACTS_ModuleOpenParamWnd";
		public const string MST_FACTS_ModuleOpenParamWndResult = "FACTS_ModuleOpenParamWndResult";
		public const string MST_FACTS_ModuleDuplicateNode  = "FACTS_ModuleDuplicateNode";
		public const string MST_FACTS_ModuleDuplicateNodeResult = "FACTS_ModuleDuplicateNodeResult";
		public const string MST_FACTS_ModuleDeleteNode  = "FACTS_ModuleDeleteNode";
		public const string MST_FACTS_ModuleDeleteNodeResult = "FACTS_ModuleDeleteNodeResult";
		public const string MST_FACTS_ModuleConfigure  = "FACTS_ModuleConfigure";
		public const string MST_FACTS_ModuleConfigureResult = "FACTS_ModuleConfigureResult";
		public const string MST_FACTS_ModuleSendStringCommand  = "FACTS_ModuleSendStringCommand";
		public const string MST_FACTS_ModuleSendStringCommandResult = "FACTS_ModuleSendStringCommandResult";
		public const string MST_FACTS_ModuleGetDuration  = "FACTS_ModuleGetDuration";
		public const string MST_FACTS_ModuleGetDurationResult = "FACTS_ModuleGetDurationResult";
		public const string MST_FACTS_ModuleCheckDlgParam = "FACTS_ModuleCheckDlgParam";
		public const string MST_FACTS_ModuleCheckDlgParamResult = "FACTS_ModuleCheckDlgParamResult";
		public const string MST_FACTS_ModuleGetLFAction = "FACTS_ModuleGetLFAction";
		public const string MST_FACTS_ModuleGetLFActionResult = "FACTS_ModuleGetLFActionResult";
		public const string MST_FACTS_ModuleGetDialogFormat = "FACTS_ModuleGetDialogFormat";
		public const string MST_FACTS_ModuleGetDialogFormatResult = "FACTS_ModuleGetDialogFormatResult";
        
		/// <summary>
		/// Each of the four carrier and labware event subtypes in this block has its Result
		/// partner, giving eight names.
		/// </summary>
		public const string MST_FACTS_CarrierHasBeenMoved  = "FACTS_CarrierHasBeenMoved";
		public const string MST_FACTS_CarrierHasBeenMovedResult = "FACTS_CarrierHasBeenMovedResult";
		public const string MST_FACTS_LabwareHasBeenMoved  = "FACTS_LabwareHasBeenMoved";
		public const string MST_FACTS_LabwareHasBeenMovedResult = "FACTS_LabwareHasBeenMovedResult";
		public const string MST_FACTS_LabwareHasBeenLabelled  = "FACTS_LabwareHasBeenLabelled";
		public const string MST_FACTS_LabwareHasBeenLabelledResult = "FACTS_LabwareHasBeenLabelledResult";
		public const string MST_FACTS_CanObjectBeDeleted  = "FACTS_CanObjectBeDeleted";
		public const string MST_FACTS_CanObjectBeDeletedResult = "FACTS_CanObjectBeDeletedResult";
        
		/// <summary>
		/// The four Robot subtypes each have a Result partner, for example "FACTS_RobotSetSlot" and
		/// "FACTS_RobotSetSlotResult".
		/// </summary>
		public const string MST_FACTS_RobotExecute  = "FACTS_RobotExecute";
		public const string MST_FACTS_RobotExecuteResult = "FACTS_RobotExecuteResult";
		public const string MST_FACTS_RobotSetSlot  = "FACTS_RobotSetSlot";
		public const string MST_FACTS_RobotSetSlotResult = "FACTS_RobotSetSlotResult";
		public const string MST_FACTS_RobotGetSlot  = "FACTS_RobotGetSlot";
		public const string MST_FACTS_RobotGetSlotResult = "FACTS_RobotGetSlotResult";
		public const string MST_FACTS_RobotDelete  = "FACTS_RobotDelete";
		public const string MST_FACTS_RobotDeleteResult = "FACTS_RobotDeleteResult";
        
		/// <summary>
		/// Eight Tool subtypes, each paired with its Result reply, so this block holds sixteen
		/// names. The prepare and finish steps each come in separate Source and Dest variants.
		/// </summary>
		public const string MST_FACTS_ToolWork  = "FACTS_ToolWork";
		public const string MST_FACTS_ToolWorkResult = "FACTS_ToolWorkResult";
		public const string MST_FACTS_ToolExecute  = "FACTS_ToolExecute";
		public const string MST_FACTS_ToolExecuteResult = "FACTS_ToolExecuteResult";
		public const string MST_FACTS_ToolRequest = "FACTS_ToolRequest";
		public const string MST_FACTS_ToolRequestResult = "FACTS_ToolRequestResult";
		public const string MST_FACTS_ToolPrepareSource  = "FACTS_ToolPrepareSource";
		public const string MST_FACTS_ToolPrepareSourceResult = "FACTS_ToolPrepareSourceResult";
		public const string MST_FACTS_ToolPrepareDest  = "FACTS_ToolPrepareDest";
		public const string MST_FACTS_ToolPrepareDestResult = "FACTS_ToolPrepareDestResult";
		public const string MST_FACTS_ToolFinishSource  = "FACTS_ToolFinishSource";
		public const string MST_FACTS_ToolFinishSourceResult = "FACTS_ToolFinishSourceResult";
		public const string MST_FACTS_ToolFinishDest  = "FACTS_ToolFinishDest";
		public const string MST_FACTS_ToolFinishDestResult = "FACTS_ToolFinishDestResult";
		public const string MST_FACTS_ToolWaitForReady  = "FACTS_ToolWaitForReady";
		public const string MST_FACTS_ToolWaitForReadyResult = "FACTS_ToolWaitForReadyResult";

		/// <summary>
		/// DFExecute is a single request and Result pair in the same scheme as the others.
		/// </summary>
		public const string MST_FACTS_DFExecute  = "FACTS_DFExecute";
		public const string MST_FACTS_DFExecuteResult = "FACTS_DFExecuteResult";

		/// <summary>
		/// StartScan and EndScan have neither the FACTS_ prefix nor a Result partner.
		/// </summary>
		public const string MST_StartScan  = "StartScan";
		public const string MST_EndScan  = "EndScan";

		/// <summary>
		/// These three request and Result pairs begin with a prefix other than FACTS_, so code that
		/// recognised subtypes by the FACTS_ prefix would not match them.
		/// </summary>
		public const string MST_EVOware_PosIDRequestsClearance  = "EVOware_PosIDRequestsClearance";
		public const string MST_EVOware_PosIDRequestsClearanceResult  = "EVOware_PosIDRequestsClearanceResult";
		public const string MST_EVOware_PosIDGetCurrentPosition  = "EVOware_PosIDGetCurrentPosition";
		public const string MST_EVOware_PosIDGetCurrentPositionResult  = "EVOware_PosIDGetCurrentPositionResult";
		public const string MST_EVOware_RequestPosIDSidestep  = "EVOware_RequestPosIDSidestep";
		public const string MST_EVOware_RequestPosIDSidestepResult  = "EVOware_RequestPosIDSidestepResult";

		/// <summary>
		/// These six subtypes have no prefix and no Result partner. BeginRun and EndRun form a
		/// start and end pair like StartScan and EndScan.
		/// </summary>
		public const string MST_PipettingInformation = "PipettingInformation";
		public const string MST_VolumeInformation = "VolumeInformation";
		public const string MST_BarcodeInformation = "BarcodeInformation";
		public const string MST_MoveLabwareInformation = "MoveLabwareInformation";
		public const string MST_BeginRun = "BeginRun";
		public const string MST_EndRun = "EndRun";
		
		/// <summary>
		/// Message Elements
		/// </summary>
		public const string MSE_CallName = "CallName";
		public const string MSE_Computer = "Computer";
		public const string MSE_Default = "Default";
		public const string MSE_Duration = "Duration";
		public const string MSE_ExecutionString = "ExecutionString";
		public const string MSE_Field = "Field";
		public const string MSE_FieldNumber = "FieldNumber";
		public const string MSE_Hint = "Hint";
		public const string MSE_Key = "Key";
		public const string MSE_Macro = "Macro";
		public const string MSE_Max = "Max";
		public const string MSE_Message = "Message";
		public const string MSE_MessageId = "MessageId";
		public const string MSE_Min = "Min";
		public const string MSE_Module = "Module";
		public const string MSE_MsgID = "MsgID";
		public const string MSE_Name = "Name";
		public const string MSE_Number = "Number";
		public const string MSE_Object = "Object";
		public const string MSE_Parameter = "Parameter";
		public const string MSE_Parent = "Parent";
		public const string MSE_PID = "PID";
		/// <summary>
		/// The P_ in MSE_P_StartTime and MSE_P_EndTime is not part of the text. The values are
		/// "StartTime" and "EndTime", the same names as the ProtocolContent time fields.
		/// </summary>
		public const string MSE_P_StartTime = "StartTime";
		public const string MSE_P_EndTime = "EndTime";
		public const string MSE_Request = "Request";
		public const string MSE_Resources = "Resources";
		public const string MSE_Result = "Result";
		public const string MSE_Section = "Section";
		/// <summary>
		/// "Status" names the element whose name matches the ProtocolContent.Status field of type
		/// ErrorState.
		/// </summary>
		public const string MSE_Status = "Status";
		public const string MSE_Type = "Type";
		public const string MSE_Usage = "Usage";
		public const string MSE_Unit = "Unit";
		public const string MSE_Length = "Length";
		public const string MSE_Description = "Description";
		public const string MSE_Value = "Value";
		public const string MSE_Handled = "Handled";
        public const string MSE_Location = "Location";
        public const string MSE_Position = "Position";
        public const string MSE_Command = "Command";
        public const string MSE_Response = "Response";
        public const string MSE_Slot = "Slot";
        public const string MSE_Robot = "Robot";
        public const string MSE_ProfileItem = "ProfileItem";
        public const string MSE_String = "String";
        
		public const string MSE_MacroID = "MacroID";
		/// <summary>
		/// MSE_ProcessID "ProcessID" and MSE_PID "PID" are different element names, as are
		/// MSE_MacroID and MSE_Macro, so writer and reader both have to use the same one of each
		/// pair.
		/// </summary>
		public const string MSE_ProcessID = "ProcessID";
		public const string MSE_ProcessName = "ProcessName";
		public const string MSE_ScriptMacro = "ScriptMacro";
		public const string MSE_Trace = "Trace";
		public const string MSE_Content = "Content";
		public const string MSE_ErrorText = "ErrorText";
		public const string MSE_UserName = "UserName";
		public const string MSE_Password = "Password";
		public const string MSE_NeedSignature = "NeedSignature";
		public const string MSE_Settings = "Settings";

		/// <summary>
		/// Four descriptor element names end in "Desc"; MSE_IsFloat is a separate element, not part
		/// of any of those names.
		/// </summary>
		public const string MSE_AlphaDesc = "AlphaDesc";
		public const string MSE_CheckDesc = "CheckDesc";
		public const string MSE_ListDesc = "ListDesc";
		public const string MSE_NumericDesc = "NumericDesc";
		public const string MSE_IsFloat = "IsFloat";
		public const string MSI_LoadAction = "LoadAction";
		public const string MSI_FreeAction = "FreeAction";

		/// <summary>
		/// Grid, Site, Source, Destination and the other names in this block are plain element
		/// names whose text equals the constant name without MSE_.
		/// </summary>
		public const string MSE_Grid = "Grid";
		public const string MSE_Site = "Site";
		public const string MSE_Source = "Source";
		public const string MSE_Destination = "Destination";
		public const string MSE_Label = "Label";
		public const string MSE_Header = "Header";
		public const string MSE_System = "System";
		public const string MSE_Time = "Time";
		public const string MSE_Device = "Device";
		public const string MSE_NumberOfSites = "NumberOfSites";

		/// <summary>
		/// MSE_X, MSE_Y and MSE_Z are single-letter, upper-case element names, so "x" or "y"
		/// written in lower case would not match them.
		/// </summary>
		public const string MSE_Carrier = "Carrier";
		public const string MSE_Code = "Code";	
		public const string MSE_X = "X";	
		public const string MSE_Y = "Y";	
		public const string MSE_Z = "Z";	

		public const string MSE_IsBusy = "IsBusy";
		/// <summary>
		/// From MSE_Reason to MSE_LinkDestination2, the constant names follow the error and link
		/// fields of ProtocolContent in the same order, one constant per field.
		/// </summary>
		public const string MSE_Reason = "Reason";
		public const string MSE_Solution = "Solution";
		public const string MSE_Icon = "Icon";
		public const string MSE_ErrorNumber = "ErrorNumber";
		public const string MSE_HelpId = "MSE_HelpId";
		public const string MSE_LinkLabel1 = "LinkLabel1";
		public const string MSE_LinkType1 = "LinkType1";
		public const string MSE_LinkDestination1 = "LinkDestination1";
		public const string MSE_LinkLabel2 = "LinkLabel2";
		/// <summary>
		/// The two link sets differ only in their trailing digit, for example "LinkType1" and
		/// "LinkType2", matching the two link groups in ProtocolContent.
		/// </summary>
		public const string MSE_LinkType2 = "LinkType2";
		public const string MSE_LinkDestination2 = "LinkDestination2";
    }
}
