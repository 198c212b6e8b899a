using System;

namespace EvoInstrument
{
	/// <summary>
	/// Item send to a Tool
	/// </summary>
	public struct ToolWorkItem
	{
        /// <summary>
        /// Only the constructor arguments are caller-supplied; Command and Location start empty and
        /// Position at its default value.
        /// </summary>
        public ToolWorkType WorkType;
		public string Robot;		/// Work for Robot...
		public string Object;		/// with Labware...
		/// <summary>
		/// The constructor assigns Duration as given, with no check on range or sign.
		/// </summary>
		public long Duration;		/// take Time...
		public string Sender;		/// sendt by...
		public long MsgID;
		public string Location;
		public SPoint Position;
		public string Command;

		/// <summary>
		/// All fields are assigned because a struct constructor must set every field before it
		/// returns.
		/// </summary>
		public ToolWorkItem(ToolWorkType pWorkType, long pMsgID, string pSender, string pRobot, string pObject, long pDuration)
		{
            WorkType = pWorkType;
			MsgID    = pMsgID;
			Sender   = pSender;
			Robot    = pRobot;
			Object   = pObject;
			Duration = pDuration;
			Command  = "";
			Location = "";
            Position = default(SPoint);
		}
	}
}
