using System;

namespace EvoInstrument
{
	// <summary>
	//   Handles the MSG_GetLFAction message. 
	//   Sender : MCS: 
	//   Params : 
	//	 Return : 
	//
	//   Inherits from FACTSMsg
	// </summary>
	//	
	public class TMsgGetLFAction : FACTSMsg
	{
		public TMsgGetLFAction (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgGetLFAction(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{
			XmlMsgGetLFAction _XmlMsg = (XmlMsgGetLFAction) m_XmlMsg;
			// The suggested action from the request is passed by ref and may be replaced by the
			// instrument's choice.
			LFAction suggestLF = _XmlMsg.GetLFAction();

			if (Instr != null) 
			{
				try 
				{
					XmlMsgGetLFActionResult _XmlMsgResult = null;

					if (Instr.GetLFAction(ref suggestLF))
					{
						// Create a MSG_GetLFActionResult message and fill all the parameters.
						_XmlMsgResult = new XmlMsgGetLFActionResult(MsgId, Sender, true, suggestLF);
					}
					else
					{
						// On refusal the reply carries no action, only the false flag.
						_XmlMsgResult = new XmlMsgGetLFActionResult(MsgId, Sender, false);
					}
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
