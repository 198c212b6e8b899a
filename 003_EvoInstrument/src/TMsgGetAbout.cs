/*
 * Fetches the instrument's about text and posts it back to the sender.
 */
namespace EvoInstrument
{
	// <summary>
	//   Handles the MSG_GetAbout message. 
	//   Sender : MCS: 
	//   Params : 
	//	 Return : 
	//
	//   Inherits from FACTSMsg
	// </summary>
	//	
	public class TMsgGetAbout : FACTSMsg
	{
		public TMsgGetAbout (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgGetAbout(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{
			string strAbout = "";
			bool bRes = false;

			if (Instr != null) 
			{
				// With no instrument, strAbout stays empty and the reply is still posted.
				bRes = Instr.AboutBox (ref strAbout);
			}
			
			try 
			{
				XmlMsgGetAboutResult _XmlMsgResult = 	new XmlMsgGetAboutResult(MsgId, Sender, strAbout);

				// Send the reply.
				if (mcs2Instr != null) 
					mcs2Instr.PostXMLMessage (_XmlMsgResult);
			}
			catch (System.Exception)
			{
			}
		
			// Returns the about-box result, false when no instrument is set; the reply itself
			// carries only the text, not this flag.
			return bRes;
		}
	}
}
