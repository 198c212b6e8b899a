using System;
using System.Linq;
using System.Xml;
using System.Runtime.InteropServices;
using MCSLib;

namespace EVOApiErrorMsg
{
    /// <summary>
    /// Provides a channel to communicate with EVOWARE SDK API
    /// </summary>
    public enum MSGChannels
    {
        /// <summary>
        ///  Instances from MCSLib are simplex errors messages directions,from SDK API to EVOWARE.
        /// </summary>
        MsgErrorsChannel = 0,
        /// <summary>
        ///  Instances from MCSLib are simplex  Response messages directions,from EVOWARE to SDK API.
        /// </summary>
        MsgResponseChannel = 1
    };

    /// <summary>
    /// Error type definition,could be used for MCS internal
    /// </summary>
    public enum MsgErrorType
    {
        /// <summary>
        ///  No error,the message request/response/error-msg-delivery works well.
        /// </summary>
        None = 0,
        /// <summary>
        ///  Timeout error of asynchronous error response happens.
        /// </summary>
        ResponseTimeout = 1,
        /// <summary>
        ///  The failure of delivering message to MCS control chain.
        /// </summary>
        Failed = 2,
        /// <summary>
        ///  The xml message received by MCS is helpless.
        /// </summary>
        Invalid = 3,
        /// <summary>
        ///  The response xml message received by MCS is against the request originally created.
        /// </summary>
        ResponseInvalid = 4,
        /// <summary>
        ///  The xml message type received by MCS is not valid for the Execute mode.
        ///  For example,the xml message maybe an MessageBox instead of response in execute mode, even worse,
        ///  the message type received could not be resolved with corresponding error resolver.
        /// </summary>
        UnknownType = 5
    };

    /// <summary>
    /// Specific xml message type definition
    /// </summary>
    public enum XmlMsgType
    {
	    /// <summary>
	    /// Each value is written out explicitly because the numbers, not the names, identify the
	    /// message kind. Renumbering or inserting a value would change how existing kinds are
	    /// mapped.
	    /// </summary>
	    MST_Response = 0,
	    MST_InstrumentError = 1,
	    MST_BarcodeError = 2,
	    MST_DiluterError = 3,
	    MST_DiluterCheckError = 4,
	    MST_DiTiTEMOError = 5,
	    MST_DiTiLostError = 6,
	    MST_DoorLockError = 7,
	    MST_DriverError  = 8,
	    MST_InitializeError = 9,
	    MST_LiquidError = 10,
	    MST_GripError = 11,
	    MST_StackerError = 12,
	    MST_VacuumWasteError = 13,
	    MST_WinWashError = 14,
	    MST_WRCError = 15,

	    /// <summary>
	    /// Values 16 to 19 continue the error kinds without a gap, and new kinds should take
	    /// numbers after the highest one used.
	    /// </summary>
	    MST_ClotError = 16,
	    MST_DiTiMountedError = 17,
	    MST_DiTiFetchError = 18,
	    MST_DiTiNotMountedError = 19,

	    /// <summary>
	    /// Values 20 and up also cover non-error messages (message box, user prompt, variable
	    /// prompt). So a value of 1 or more does not by itself mean a device error.
	    /// </summary>
	    MST_MessageBox = 20,
	    MST_DetectError = 21,
	    MST_LACError = 22,
	    /// <summary>
	    /// Value 24, SetVariablePrompt, is the kind that carries a typed default value. See
	    /// IXmlMsgSetVariablePrompt.
	    /// </summary>
	    MST_UserPrompt = 23, 
	    MST_SetVariablePrompt = 24,
        /// <summary>
        /// PMPPressureError (25) is the highest value, so the next new kind starts at 26.
        /// </summary>
        MST_PMPPressureError = 25,

        /// <summary>
        /// Message names of the Garlario.MCS EVOware error messages (the MCS message type is the
        /// name). Only the name goes on the wire; each takes its own number so that ToString
        /// stays unambiguous.
        /// </summary>
        InstrumentError = 26,
        DiTiLostError = 27,
        VacuumWasteError = 28,
        Barcode = 29,
        Clot = 30,
        detectError = 31,
        diluterError = 32,
        DiluterCheck = 33,
        DiTiFetch = 34,
        DiTiMounted = 35,
        DiTiNoExists = 36,
        DiTiTEMO = 37,
        Doorlock = 38,
        Driver = 39,
        Grip = 40,
        hwInitError = 41,
        lacError = 42,
        messageBox = 43,
        PMPPressure = 44,
        SetVariablePrompt = 45,
        stackerError = 46,
        UserPrompt = 47,
        WRC = 48,
        response = 49
    };

    /// <summary>
    /// The GUID is this interface's COM identity, so client software binds to it. Any change to its
    /// members, their DispIds or their signatures needs a new GUID, or clients built against the
    /// old layout will call the wrong slots.
    /// </summary>
    [Guid("A1854E2B-639E-4c3b-8518-1EA0455627C8"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for DriverError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgDriverError
    {
        /// <summary>
        /// Every message interface puts ParsingXmlContent at DispId 1 and SetXmlMsgContent at
        /// DispId 2. Clients that handle several kinds alike depend on this shared numbering.
        /// </summary>
        [DispId(1)]
        void ParsingXmlContent();
        /// <summary>
        /// SetXmlMsgContent is the other way to fill the getters, without XML. Its parameter order
        /// does not always match the order of the getter DispIds.
        /// </summary>
        [DispId(2)]
        void SetXmlMsgContent(string btnOK,
                            string driverName,
                            string errorPrompt);

        [DispId(3)]
        string btnOKCaption { get; }
        [DispId(4)]
        string driverName { get; }
        [DispId(5)]
        string errorPrompt { get; }
        /// <summary>
        /// xmlMsgContent is write-only and always takes the last DispId. The XML text is handed in
        /// here, and ParsingXmlContent fills the read-only getters from it.
        /// </summary>
        [DispId(6)]
        string xmlMsgContent { set; }
    };

    [Guid("3F106B21-30A7-4e6f-A343-9ECE3220D303"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for LACError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgLACError
    {
        [DispId(1)]
        void ParsingXmlContent();
        [DispId(2)]
        void SetXmlMsgContent(string btnIgnore,
                        string btnAbort,
                        string errorDescription);
        [DispId(3)]
        string btnAbortCaption { get; }
        [DispId(4)]
        string btnIgnoreCaption { get; }
        [DispId(5)]
        string errorDescription { get; }
        [DispId(6)]
        string xmlMsgContent { set; }
    };

    /// <summary>
    /// This is dispatch-only, so the DispId numbers are the whole contract. Keep them fixed even if
    /// members are reordered in source.
    /// </summary>
    [Guid("E6D62064-DA33-4a53-9BF1-F12A275FFC9A"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for DiluterCheckError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgDiluterCheckError
    {
        [DispId(1)]
        void ParsingXmlContent();
        /// <summary>
        /// The prompt comes first in this parameter list and is also at DispId 3, ahead of the
        /// button captions. That is the reverse of most other error interfaces.
        /// </summary>
        [DispId(2)]
        void SetXmlMsgContent(string errorPrompt,
                            string btnIgnore,
                            string btnCancel);
        [DispId(3)]
        string errorPrompt { get; }
        [DispId(4)]
        string btnIgnoreCaption { get; }
        [DispId(5)]
        string btnCancelCaption { get; }
        [DispId(6)]
        string xmlMsgContent { set; }
    };

    [Guid("597BAB74-97B4-4c1a-985F-51834CFC0D62"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for DiluterError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgDiluterError
    {
        [DispId(1)]
        void ParsingXmlContent();
        [DispId(2)]
        void SetXmlMsgContent(string btnIntialize,
                            string btnHelp,
                            string btnDeactivate,
                            string diluterErrors);
        [DispId(3)]
        string btnInitializeCaption { get; }
        [DispId(4)]
        string btnHelpCaption { get; }
        /// <summary>
        /// This getter is named btnDeactivate with no Caption suffix, unlike its siblings. Callers
        /// use the name exactly as it stands.
        /// </summary>
        [DispId(5)]
        string btnDeactivate { get; }
        [DispId(6)]
        string diluterError { get; }
        [DispId(7)]
        string xmlMsgContent { set; }
    };

    [Guid("719D6356-2777-43f1-8DA4-00A2D66DFEC5"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for DoorLockError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgDoorLockError
    {
        [DispId(1)]
        void ParsingXmlContent();
        [DispId(2)]
        void SetXmlMsgContent(string userPrompt,
                            string btnSwitchLock,
                            string btnHelp,
                            string btnCancel);
        [DispId(3)]
        string btnSwitchLockCaption { get; }
        [DispId(4)]
        string btnHelpCaption { get; }
        [DispId(5)]
        string btnCancelCaption { get; }
        [DispId(6)]
        string userPrompt { get; }
        [DispId(7)]
        string xmlMsgContent { set; }
    };

    /// <summary>
    /// This is a dual interface, so both the DispIds and the declaration order matter. Vtable
    /// clients bind by position, and moving a member shifts every slot after it.
    /// </summary>
    [Guid("63E8F379-EC9A-40b0-8DDF-30AA3A7CE27E"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for InstrumentError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgInstrumentError
    {
        [DispId(1)]
        void ParsingXmlContent();
        /// <summary>
        /// The arguments run abort, ignore, retry, command, address, number, description. The
        /// getters DispId 3 to 9 follow the same order, and errorNo here maps to the errorNumber
        /// getter.
        /// </summary>
        [DispId(2)]
        void SetXmlMsgContent(string btnAbort,
                            string btnIngore,
                            string btnRetry,
                            string deviceCommand,
                            string deviceAddress,
                            string errorNo,
                            string errorDescription);

        [DispId(3)]
        string btnAbortCaption { get; }
        [DispId(4)]
        string btnIgnoreCaption { get; }
        [DispId(5)]
        string btnRetryCaption { get; }
        [DispId(6)]
        string deviceCommand { get; }
        [DispId(7)]
        string deviceAddress { get; }
        [DispId(8)]
        string errorNumber { get; }
        [DispId(9)]
        string errorDescription { get; }
        [DispId(10)]
        string xmlMsgContent { set; }
    };

    [Guid("DD683FE6-E05D-4409-837B-2511948C3DC0"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for InitializeError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgInitializeError
    {
        [DispId(1)]
        void ParsingXmlContent();
        [DispId(2)]
        void SetXmlMsgContent(string btnOK,
                                string btnCancel,
                                string driverName,
                                string errorPrompt);
        [DispId(3)]
        string btnOKCaption { get; }
        [DispId(4)]
        string btnCancelCaption { get; }
        [DispId(5)]
        string driverName { get; }
        [DispId(6)]
        string errorPrompt { get; }
        [DispId(7)]
        string xmlMsgContent { set; }
    };

    [Guid("3C48ED87-2AE9-431c-835A-B5BC32EB3444"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for GripError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgGripError
    {
        [DispId(1)]
        void ParsingXmlContent();
        [DispId(2)]
        void SetXmlMsgContent(string btnAbort,
                        string btnHelp,
	                    string btnIgnore,
                        string btnRetry,
	                    string errorPrompt);

        [DispId(3)]
        string btnAbortCaption { get; }
        [DispId(4)]
        string btnHelpCaption { get; }
        [DispId(5)]
        string btnIgnoreCaption { get; }
        [DispId(6)]
        string btnRetryCaption { get; }
        [DispId(7)]
        string errorPrompt { get; }
        [DispId(8)]
        string xmlMsgContent { set; }
    };

    [Guid("D94B4457-03AF-4e7f-8A52-720D1A910474"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for DiTiTEMOError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgDiTiTEMOError
    {
        [DispId(1)]
        void ParsingXmlContent();
        [DispId(2)]
        void SetXmlMsgContent(string btnAbort,
                    string btnIgnoreContinue,
                    string btnRetry,
                    string userPrompt);
        [DispId(3)]
        string btnAbortCaption { get; }
        [DispId(4)]
        string btnIgnContinueCaption { get; }
        [DispId(5)]
        string btnRetryCaption { get; }
        [DispId(6)]
        string userPrompt { get; }
        [DispId(7)]
        string xmlMsgContent { set; }
    };

    [Guid("3B8272EC-4E44-41cf-B1BB-FD12ECEBA096"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
     /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for DiTiNotMountedError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgDiTiNotMountedError
    {
        [DispId(1)]
        void ParsingXmlContent();
        [DispId(2)]
        void SetXmlMsgContent(string btnRetry,
                        string btnContinuePipette,
                        string btnContinueNothing,
                        string btnAbort,
                        string btnHelp,
                        string ditiStatus);
        /// <summary>
        /// In this interface the button getters drop the Caption suffix, and the status is spelled
        /// DiTiStatus while the parameter is ditiStatus. Name-based dispatch clients must use these
        /// names as they stand.
        /// </summary>
        [DispId(3)]
        string btnRetry { get; }
        [DispId(4)]
        string btnContinuePipette { get; }
        [DispId(5)]
        string btnContinueNothing { get; }
        [DispId(6)]
        string btnAbort { get; }
        [DispId(7)]
        string btnHelp { get; }
        [DispId(8)]
        string DiTiStatus { get; }
        [DispId(9)]
        string xmlMsgContent { set; }
    };

    [Guid("F772601C-2501-42e3-A114-16AB5142C8E9"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for VacuumWasteError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgVacuumWasteError
    {
        [DispId(1)]
        void ParsingXmlContent();
        [DispId(2)]
        void SetXmlMsgContent(string btnIgnore,
                                string btnAbort,
                                string errorPrompt);

        [DispId(3)]
        string btnIgnoreCaption { get; }

        [DispId(4)]
        string btnAbortCaption { get; }

        [DispId(5)]
        string errorPrompt { get; }

        [DispId(6)]
        string xmlMsgContent { set; }
    };

    [Guid("5267BE69-D79B-4543-ACF6-94F33D19A5F1"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for WRCError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgWRCError
    {
        [DispId(1)]
        void ParsingXmlContent();
        [DispId(2)]
        void SetXmlMsgContent(string btnAbort,
                        string btnIgnore,
                        string btnRetry,
                        string errorNo,
                        string errorDescription);
        [DispId(3)]
        string btnAbortCaption { get; }
        [DispId(4)]
        string btnIgnoreCaption { get; }
        [DispId(5)]
        string btnRetryCaption { get; }
        [DispId(6)]
        string errorNumber { get; }
        [DispId(7)]
        string errorDescription { get; }
        [DispId(8)]
        string xmlMsgContent { set; }
    };

    [Guid("D1E46DA6-0BBE-474f-A8B9-F08C02F82867"),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for PMPPressureError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgPMPPressureError
    {
        [DispId(1)]
        void ParsingXmlContent();
        [DispId(2)]
        void SetXmlMsgContent(string btnDispBackContinue,
            string btnDispBackAbort,
            string btnAbort,
            string btnHelp,
            string PMPPressureErrors);

        [DispId(3)]
        string btnDispBackContinueCaption { get; }
        [DispId(4)]
        string btnDispBackAbortCaption { get; }
        [DispId(5)]
        string btnAbortCaption { get; }
        [DispId(6)]
        string btnHelpCaption { get; }
        [DispId(7)]
        string PMPPressureError { get; }
        [DispId(8)]
        string xmlMsgContent { set; }
    };

    [Guid("75E305C2-51ED-4e05-8882-7B75C0242657"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for StackerError occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgStackerError
    {
        [DispId(1)]
        void ParsingXmlContent();
        /// <summary>
        /// Here the parameters start with retry, but the getter DispIds run abort, ignore, errorNo,
        /// retry, description. A caller matching arguments to DispIds by position would swap
        /// values.
        /// </summary>
        [DispId(2)]
        void SetXmlMsgContent(string btnRetry,
                    string btnAbort,
                    string btnIgnore,
		            string errorNo,
                    string errorDescription);
        [DispId(3)]
        string btnAbortCaption { get; }
        [DispId(4)]
        string btnIgnoreCaption { get; }
        [DispId(5)]
        string errorNo { get; }
        [DispId(6)]
        string btnRetryCaption { get; }
        [DispId(7)]
        string errorDescription { get; }
        [DispId(8)]
        string xmlMsgContent { set; }

    };

    [Guid("D9E3A3E1-3020-4442-90C5-C3742A707AD2"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for MessageBox occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgMessageBox
    {
        [DispId(1)]
        void ParsingXmlContent();
        /// <summary>
        /// The three button texts are generic, not given a fixed role, and caption fills the
        /// hdrCaption getter at DispId 6.
        /// </summary>
        [DispId(2)]
        void SetXmlMsgContent(string btnOne,
            string btnTwo, 
            string btnThree, 
	        string caption,
	        string errorPrompt);

        [DispId(3)]
        string btnOneCaption { get; }
        [DispId(4)]
        string btnTwoCaption { get; }
        [DispId(5)]
        string btnThreeCaption { get; }
        [DispId(6)]
        string hdrCaption { get; }
        [DispId(7)]
        string errorPrompt { get; }
        [DispId(8)]
        string xmlMsgContent { set; }
    };

    [Guid("7DCF96C7-7D23-4d9d-A5AC-6D7FA14401AA"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for UserPrompt occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgUserPrompt
    {
        [DispId(1)]
        void ParsingXmlContent();
        [DispId(2)]
        void SetXmlMsgContent(string btnOK,
	        string btnCancel,
	        string MessageText);
        [DispId(3)]
        string btnOKCaption { get; }
        [DispId(4)]
        string btnCancelCaption { get; }
        [DispId(5)]
        string MessageText { get; }
        [DispId(6)]
        string xmlMsgContent { set; }
    };

    [Guid("5036D7E6-E71C-4aab-915F-42DAD00F6EF9"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for SetVariablePrompt occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgSetVariablePrompt
    {
        [DispId(1)]
        void ParsingXmlContent();
        /// <summary>
        /// IsString is the only non-string input among the prompt interfaces. It is passed as a COM
        /// boolean, and its getter sits at DispId 5, before QueryText and DefaultValue.
        /// </summary>
        [DispId(2)]
        void SetXmlMsgContent(string btnOK,
				string btnCancel,
				string QueryText,
				string DefaultValue,
				bool IsString);
        [DispId(3)]
        string btnOKCaption { get; }
        [DispId(4)]
        string btnCancelCaption { get; }
        [DispId(5)]
        bool IsString { get; }
        [DispId(6)]
        string QueryText { get; }
        [DispId(7)]
        string DefaultValue { get; }
        [DispId(8)]
        string xmlMsgContent { set; }
    };

    /// <summary>
    /// This interface, like the diluter, door lock and PMP pressure ones, is IDispatch-only, unlike
    /// the dual interfaces here. Clients must call it by name or DispId, and there is no vtable
    /// order to keep, only the DispIds.
    /// </summary>
    [Guid("F892AD96-067A-4c34-8CD1-56099D24686B"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    /// <summary>
    ///  Represents the port to communicate with Xml message coming from Evoware for POST message response occurred.
    /// This is simple interface,and main position of access to read error content.
    /// </summary>
    public interface IXmlMsgResponse
    {
        [DispId(1)]
        void ParsingXmlContent();
        /// <summary>
        /// The errorMode and errorOption types cross the COM boundary, so their values are part of
        /// this contract as well. MsgGUID is read back as OriginMsgGUID.
        /// </summary>
        [DispId(2)]
        void SetXmlMsgContent(ErrorControlModes errorMode, 
	        ErrorResponseOption errorOption,
	        string MsgGUID);
        [DispId(3)]
        ErrorControlModes errorMode { get; }
        [DispId(4)]
        ErrorResponseOption errorOption { get; }
        /// <summary>
        /// OriginMsgGUID ties this response to the message it answers. MsgErrorType.ResponseInvalid
        /// describes a response that does not match the request it was created for.
        /// </summary>
        [DispId(5)]
        string OriginMsgGUID { get; } 

        /// <summary>
        /// COM has no overloading, so this second SetXmlMsgContent reaches clients only through its
        /// own DispId (6). Reusing DispId 2 would make the two overloads collide for late-bound
        /// callers. It differs from the first only by the extra ResponseInformation argument placed
        /// before MsgGUID.
        /// </summary>
        [DispId(6)]
	    void SetXmlMsgContent(ErrorControlModes errorMode, 
	        ErrorResponseOption errorOption,
	        string ResponseInformation,
            string MsgGUID);
        /// <summary>
        /// DispId 7 follows the overload above, so ResponseInformation is only a property of this
        /// interface. Adding members later should take 8 and up rather than renumbering.
        /// </summary>
        [DispId(7)]
        string ResponseInformation { get; }
    };
}
