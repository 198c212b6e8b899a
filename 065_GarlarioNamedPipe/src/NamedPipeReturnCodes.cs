namespace Garlario.NamedPipe
{
	/// <summary>
	/// Contains all the possible error codes that can result from the calling of a <see cref="ServerCommand"/> on the <see cref="NamedPipeClient"/>.
	/// </summary>
	public enum NamedPipeReturnCodes
	{
		/// <summary> All OK </summary>
		NoError,
		/// <summary> Wrong command </summary>
		InvalidCommand,
		/// <summary> Should not happen </summary>
		UnexpectedError,
		/// <summary> Too few or too many operands for this command </summary>
		InvalidNumberOfOperands,
		/// <summary> Wrong operand(s) for this command </summary>
		InvalidOperand,
		/// <summary> RSP error </summary>
		RSPError,
		/// <summary> DLL not initialized </summary>
		RSPNotInitialized,
		/// <summary> A vector is needed </summary>
		RomaVectorNotDefine,
		/// <summary> RoMa vector not defined for this site </summary>
		RomaVectorNotDefinedForThisSite,
		/// <summary> RSP is started already and not permitted </summary>
		RSPStillActive,
		/// <summary> RSP is not started and is needed</summary>
		RSPNotActive,
		/// <summary> The Script is not startet but is needed</summary>
		ScriptNotActive,
		/// <summary> The visible cancel button was pressed aborting the execution </summary>
		CancelPressed,
		/// <summary> Error during the loading of a script </summary>
		ScriptLoadSaveError,
		/// <summary> One of the parameters you are useing is not defined </summary>
		VariableNotDefined,
		/// <summary> Features reqired by API command are not available with used Freedom EVOware version </summary>
		AdvancedEvowareVersionRequired,
		/// <summary> No rack gripped by the RoMa </summary>
		NoRackGrippedByRoma,
		/// <summary> Device not found</summary>
		DeviceNotFound,
		/// <summary> Execeuting an action lead to a timeout </summary>
		Timeout,
		/// <summary> Loading a new Worklist failed due to a loaded worklist exists </summary>
		WorklistAlreadyLoaded,
		/// <summary> Checksum Error </summary>
		ChecksumIncorrect,
		/// <summary> Worktable not available </summary>
		WorktableNotAvailable,
		/// <summary> Script on a device is not started </summary>
		ScriptNotAvailable,
		/// <summary> Reader doorlock error </summary>
		DoorlockError,
		/// <summary> Freedom EVOware not in remote mode</summary>
		NotInRemoteMode,
		/// <summary> HTC validation error</summary>
		ValidationFailed,
		/// <summary> Barcode is assigned to two locations </summary>
		DuplicateBarcode,
		/// <summary> Different barcodes for the same location </summary>
		DifferentBarcodesForSameLocation,
		/// <summary> Barcode already set for this location</summary>
		BarcodeAlreadySetForLocation,
		/// <summary> Barcode not available on given location</summary>
		NoBarcodeForGivenPosition,
		/// <summary> Destination barcode not defined</summary>
		BarcodeNotDefined,

		/// <summary> Failed to create ADH process file</summary>
		ADHProcessGenerationFailed,
		/// <summary> LoadADHProcessFile failed</summary>
		ADHProcessLoadFailed,
		/// <summary> UnloadADHProcessFile failed</summary>
		ADHProcessUnloadFailed,

		/// <summary> Script command execution failed</summary>
		ScriptCommandExecutionFailed,
		/// <summary> No error test available</summary>
		NoErrorTestAvailable,

		/// <summary> Object not found</summary>
		ObjectNotFound,
		/// <summary> Clearance not granted</summary>
		ClearanceNotGranted,

		/// <summary> Button not available</summary>
		ButtonNotAvailable,

		/// <summary> Names used by the EVOware system adapter</summary>
		OK = NoError,
		ERROR = UnexpectedError,
		OUT_OF_RANGE = InvalidOperand,
		A_THREAD_IS_BLOCKING_THE_NAMED_PIPE = ButtonNotAvailable + 1
	}
}
