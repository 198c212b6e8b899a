namespace EVOApiErrorMsg
{
	/// <summary>
	/// Says which side handles an error: the remote client (0) or the robot software (1).
	/// </summary>
	public enum ErrorControlModes
	{
		RemotelyControled = 0,
		EvowareControled = 1
	}
	
	/// <summary>
	/// Dialog button codes; NONE (0) means no response. The values are numbers shared across
	/// processes, so existing values must not be renumbered.
	/// </summary>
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
		DLG_MOVE_ZTRAVEL = 30
	}
}
