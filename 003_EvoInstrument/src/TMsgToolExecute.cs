namespace EvoInstrument
{
	// <summary>
	//   Handles the MSG_ToolExecute message.
	/// </summary>
	public class TMsgToolExecute : FACTSMsg
	{
		public TMsgToolExecute (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgToolExecute(pContent);
		}
		/// <summary>
		/// As this command performs no device operation the preemtive task handling
		/// is not available, but the WorkerTask queue is cleared for safety.
		/// </summary>
		/// <returns></returns>
		public override void PreExecute ()
		{
			if (Instr != null) 
			{
				// Pre requesting the target maschine for sequential command execution
				Instr.PreToolExecute(this);
			}
		}
		/// <summary>
		/// Execute a command on a specified device via the scheduled Instrument worker Thread.
		/// A WorkItem object is created from the message and passed to the instrument.
		/// This ToolExecute request is device independent, because it does not relate
		/// to a particular device.
		/// To separate the Tool run time control from execution a TaskContext structure is passed
		/// in the code but not used by the Instrument. It may be implemented by derived Instruments.
		/// As this command signals only successfull delivery of the request or is deviceOperation
		/// starts IMMEDIATELY, via m_MsgId it is directed to a optional waiting ACK.
		/// After execution and application specific execution control MSG_TaskComplete is returned
		/// via Instrument member Context_SendTaskComplete().
		/// This method has to return immediately and signal all activities to the next higher level
		/// process unit either by messages or callbacks.
		/// </summary>
		/// <returns>true on success</returns>
		public override bool Execute ()
		{
			XmlMsgToolExecute _XmlMsg = (XmlMsgToolExecute) m_XmlMsg;

			if (Instr != null) 
			{
				// The robot and object are empty because a tool execute is not tied to a device.
				// The duration is taken from the request.
				ToolWorkItem _workItem = new ToolWorkItem(ToolWorkType.WT_Execute, 
																					m_MsgId, m_Sender, 
																					"",  "", 
																					_XmlMsg.GetDuration());
				_workItem.Command = _XmlMsg.GetCommand();

				// This hands the work item over and returns at once. Completion is reported later
				// as MSG_TaskComplete.
				Instr.ToolExecute(_workItem);
			}
			return true;
		}
	}
}
