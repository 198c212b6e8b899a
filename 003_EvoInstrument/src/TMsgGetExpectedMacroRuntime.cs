namespace EvoInstrument
{
	// <summary>
	//   Handles the MSG_GetExpectedMacroRuntime message. 
	//   Sender : MCS: 
	//   Params : 
	//	 Return : 
	//
	//   Inherits from FACTSMsg
	// </summary>
	public class TMsgGetExpectedMacroRuntime : FACTSMsg
	{
		public TMsgGetExpectedMacroRuntime (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgGetExpectedMacroRuntime(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{
			XmlMsgGetExpectedMacroRuntime _XmlMsg = (XmlMsgGetExpectedMacroRuntime) m_XmlMsg;

			string _macro = _XmlMsg.GetMacro();
			string _parameter = _XmlMsg.GetParameter();

			long lRunTime = 0;

			if (Instr != null) 
			{
				// Exceptions from the macro lookup or the runtime calculation are not caught, so
				// they leave Execute with no reply sent.
				int macroIndex = Instr.GetAllMacros().GetMacroIndex(_macro);

				// Calculate the estimated run time of the pipetting macro.
				lRunTime = Instr.GetExpectedMacroRuntime(_macro, macroIndex, _parameter);

				try 
				{
					// The runtime is passed on unchecked; its unit is whatever
					// GetExpectedMacroRuntime returns.
					XmlMsgGetExpectedMacroRuntimeResult _XmlMsgResult = new XmlMsgGetExpectedMacroRuntimeResult(MsgId, Sender, lRunTime);

					// Send the reply.
					if (mcs2Instr != null) 
						mcs2Instr.PostXMLMessage (_XmlMsgResult);
				}
				catch (System.Exception)
				{
				}
			}
			return true;
		}
	}
}
