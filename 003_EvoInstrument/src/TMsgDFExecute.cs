namespace EvoInstrument
{
	// <summary>
	// Handles DFExecute Messages
	// </summary>
	//	
	public class TMsgDFExecute : FACTSMsg
	{
		protected string ExecutionString;
		public TMsgDFExecute (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			// The content is assigned after construction instead of being passed to the
			// constructor, as the other messages do.
			m_XmlMsg = new XmlMsgDFExecute();
			m_XmlMsg.Content = pContent;
		}
		/// <summary>
		/// Invoke an instrument
		/// </summary>
		/// <returns>true on success</returns>
		public override bool Execute ()
		{
			XmlMsgDFExecute _XmlMsg = (XmlMsgDFExecute) m_XmlMsg;

			if (Instr != null) 
			{
				// This handler itself is passed, so the instrument can reply for this message. No
				// reply is posted here.
				Instr.DFExecute(this, _XmlMsg.GetExeStirng());
			}
			return true;
		}
	}
}
