namespace EvoInstrument
{
	// <summary>
	//   Handles the MSG_ToolWaitForReady message. 
	//   Sender : MCS: 
	/// </summary>
	public class TMsgToolWaitForReady : FACTSMsg
	{
		public TMsgToolWaitForReady (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgToolWaitForReady(pContent);
		}
		/// <summary>
		/// According to the message receiver, prepare the Instrument for the incoming request.
		/// Pre Instrument Tasks might need a PreExecute to async handover the commands to the 
		/// scheduled instrument work thread.
		/// </summary>
		/// <returns></returns>
		public override void PreExecute ()
		{
			if (Instr != null) 
			{
				Instr.PreWaitForReady(this);
			}
		}

		/// <summary>
		/// Execute a command on a specified device via the scheduled Instrument worker Thread.
		/// A WorkItem object is created from the message and passed to the instrument.
		/// As this command signals only successfull delivery of the request or is deviceOperation
		/// starts IMMEDIATELY, via m_MsgId it is directed to a optional waiting ACK into the parent device that
		/// requests execution.
		/// After execution and application specific execution control MSG_TaskComplete is returned
		/// via Instrument member Context_SendTaskComplete().
		/// This method has to return immediately and signal all activities to the next higher level
		/// process unit either by messages or callbacks.
		/// </summary>
		/// <returns>true on success</returns>
		public override bool Execute ()
		{
			XmlMsgToolWaitForReady _XmlMsg = (XmlMsgToolWaitForReady) m_XmlMsg;

			if (Instr != null) 
			{
				// The worker thread of the device will handover the msg to the event handler
				// as soon as the device accepts a new command.
				// The local event handler then will send the MSG_TaskComplete
				ToolWorkItem _workItem = new ToolWorkItem(ToolWorkType.WT_WaitForReady, 
																					m_MsgId, m_Sender, 
																					_XmlMsg.GetRobot(), _XmlMsg.GetObject(), 
																					_XmlMsg.GetDuration());
				// This returns right away; readiness is signalled later by MSG_TaskComplete.
				Instr.WaitForReady (_workItem);
			}
			return true;
		}
	}
}
