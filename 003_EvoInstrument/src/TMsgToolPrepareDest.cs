namespace EvoInstrument
{
	// <summary>
	//   Handles the MSG_ToolPrepareDest message. 
	//   Sender : MCS: 
	//   Params : Macro
	//	 Return : 
	//
	//   Inherits from FACTSMsg
	// </summary>
	//	
	public class TMsgToolPrepareDest : FACTSMsg
	{
		public TMsgToolPrepareDest (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgToolPrepareDest (pContent);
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
				Instr.PrePrepareDest(this);
			}
		}

		/// <summary>
		/// Execute a command on a specified device via the scheduled Instrument worker Thread.
		/// A WorkItem object is created from the message and passed to the instrument.
		/// This ToolPrepareDest request is device independent, because it does not relate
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
			XmlMsgToolPrepareDest _XmlMsg = (XmlMsgToolPrepareDest ) m_XmlMsg;

			if (Instr != null) 
			{
				// Execute the target maschine command using the scheduled worker thread.
				// Normally a wait for ready will be performed, before the the Command will
				// be executed by handing it over to a worker thread.

				ToolWorkItem _workItem = new ToolWorkItem(ToolWorkType.WT_PrepareDest, 
																					m_MsgId, m_Sender, 
																					_XmlMsg.GetRobot(), _XmlMsg.GetObject(),
																					_XmlMsg.GetDuration());
				// Location and position come from the request and are added after construction.
				_workItem.Location = _XmlMsg.GetLocation();
				_workItem.Position = _XmlMsg.GetPosition();

				// Control returns immediately; the result comes later as MSG_TaskComplete.
				Instr.PrepareDest (_workItem);
			}
			return true;
		}
	}
}
