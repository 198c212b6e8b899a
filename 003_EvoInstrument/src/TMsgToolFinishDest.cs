namespace EvoInstrument
{
	// <summary>
	//   Handles the MSG_ToolFinishDest message. 
	/// </summary>
	public class TMsgToolFinishDest : FACTSMsg
	{
		/// <summary>
		/// These two fields are never assigned in this class; the work item takes location and
		/// position from the message.
		/// </summary>
		protected string Location;
		protected SPoint Position;
		
		public TMsgToolFinishDest (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgToolFinishDest (pContent);
		}
		/// <summary>
		/// As the target maschine has not been reserved, yet, pre Task handling
		/// is to be performed.
		/// </summary>
		/// <returns></returns>
		public override void PreExecute ()
		{
			if (Instr != null) 
			{
				// Pre requesting the target maschine for sequential command execution
				Instr.PreFinishDest(this);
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
			XmlMsgToolFinishDest _XmlMsg = (XmlMsgToolFinishDest) m_XmlMsg;

			if (Instr != null) 
			{
				// Execute the target maschine command using the scheduled worker thread.
				// Normally a wait for ready will be performed, before the the Command will
				// be executed by handing it over to a worker thread.

				ToolWorkItem _workItem = new ToolWorkItem(ToolWorkType.WT_FinishDest, 
																					m_MsgId, m_Sender, 
																					_XmlMsg.GetRobot(),  _XmlMsg.GetObject(),
																					_XmlMsg.GetDuration());
				_workItem.Location = _XmlMsg.GetLocation();
				_workItem.Position = _XmlMsg.GetPosition();

				// Control returns before the device acts; the result comes later as
				// MSG_TaskComplete.
				Instr.FinishDest (_workItem);
			}
			return true;
		}
	}
}
