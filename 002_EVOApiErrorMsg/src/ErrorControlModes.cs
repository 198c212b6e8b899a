/*
 * Numeric codes for answering an error: ErrorControlModes says whether a remote client or the
 * local application answers, and ErrorResponseOption names the button that was chosen. The DLG_
 * values run from 0 to 30 without gaps, and the second block adds other spellings that reuse those
 * numbers, so text in either style parses to the same code. Several names share one number, so
 * turning a value back into text may give any of them; compare values, not strings.
 */
namespace EVOApiErrorMsg
{
	/// <summary>
	/// Two distinct values, 0 and 1; normal is a second name for 0.
	/// </summary>
	public enum ErrorControlModes
	{
		RemotelyControled = 0,
		EvowareControled = 1,

		/// <summary> Name used by Garlario.MCS responses: a remote client answers. </summary>
		normal = RemotelyControled
	}
	
	public enum ErrorResponseOption
	{
		NONE=0,

		DLG_OK = 1,
		DLG_CANCEL = 2,
		DLG_ABORT = 3,
		DLG_YES = 4,
		DLG_NO = 5,
		DLG_RETRY = 6,
		DLG_HELP = 7,
		DLG_IGNORE_CONTINUE = 8,
		DLG_ENTER = 9,
		DLG_OVERWRITE = 10,
		DLG_IGNORE = 11,
		DLG_DITI_CONT_PIPETNONE = 12,
		DLG_SWITCHLOCK = 13,
		DLG_RETRYDETECT = 14,
		DLG_MOVE_ZMAX = 15,
		DLG_PIPET_NONE = 16,
		DLG_ASP_AIR = 17,
		/// <summary>
		/// 18 is the one DLG_ value with no alias in the block below.
		/// </summary>
		DLG_SEND_COMMAND = 18,
		DLG_DISP_BACK_RETRY = 19,
		DLG_DISP_BACK_PIPETNONE = 20,
		DLG_CONT_WITHCLOT = 21,
		DLG_CONT_IGNORECLOT = 22,
		DLG_INITIALIZE = 23,
		DLG_DEACTIVATE = 24,
		DLG_RETRY_SAMESPOT = 25,
		DLG_EJECT_MOUNT_NEWDITI = 26,
		DLG_TRY_NEXT = 27,
		DLG_CONT_WITH_LOSTDITI_PIPETNONE = 28,
		DLG_DISP_BACK_ABORT = 29,
		DLG_MOVE_ZTRAVEL = 30,

		/// <summary> Names used by Garlario.MCS (same numbers as the DLG_ values they stand for) </summary>
		other = NONE,
		/// <summary>
		/// Enum.Parse is case-sensitive by default, so ok, OK and Ok each accept their own casing
		/// and all give 1.
		/// </summary>
		ok = DLG_OK,
		OK = DLG_OK,
		Ok = DLG_OK,
		cancel = DLG_CANCEL,
		Cancel = DLG_CANCEL,
		abort = DLG_ABORT,
		Abort = DLG_ABORT,
		yes = DLG_YES,
		no = DLG_NO,
		retry = DLG_RETRY,
		Retry = DLG_RETRY,
		help = DLG_HELP,
		Help = DLG_HELP,
		ContinuePipette = DLG_IGNORE_CONTINUE,
		Enter = DLG_ENTER,
		Overwrite = DLG_OVERWRITE,
		ignore = DLG_IGNORE,
		Ignore = DLG_IGNORE,
		ContinuePipetteNone = DLG_DITI_CONT_PIPETNONE,
		SwitchLock = DLG_SWITCHLOCK,
		detectRetry = DLG_RETRYDETECT,
		ZMaxPosition = DLG_MOVE_ZMAX,
		pipetNothing = DLG_PIPET_NONE,
		aspirateAIR = DLG_ASP_AIR,
		DisposeRetry = DLG_DISP_BACK_RETRY,
		DisposePipetteNone = DLG_DISP_BACK_PIPETNONE,
		GoWithClot = DLG_CONT_WITHCLOT,
		ContinueIgnore = DLG_CONT_IGNORECLOT,
		initialize = DLG_INITIALIZE,
		deactivate = DLG_DEACTIVATE,
		RetrySameSpot = DLG_RETRY_SAMESPOT,
		EjectAndContinuePipette = DLG_EJECT_MOUNT_NEWDITI,
		TryNext = DLG_TRY_NEXT,
		ContLostDiTiPipetNone = DLG_CONT_WITH_LOSTDITI_PIPETNONE,
		DisposeBackAbort = DLG_DISP_BACK_ABORT,
		travelHeight = DLG_MOVE_ZTRAVEL
	}
}
