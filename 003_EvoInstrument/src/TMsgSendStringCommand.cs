/*
 * Passes a raw command string to the instrument and posts back its success flag and response text
 * to the sender.
 */
using System;

namespace EvoInstrument
{
	// <summary>
	//   Handles the MSG_SendStringCommand message. 
	//   Sender : MCS: 
	//   Params : 
	//	 Return : 
	//
	//   Inherits from FACTSMsg
	// </summary>
	//	
	public class TMsgSendStringCommand : FACTSMsg
	{
		public TMsgSendStringCommand (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgSendStringCommand(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{
			XmlMsgSendStringCommand _XmlMsg = (XmlMsgSendStringCommand) m_XmlMsg;

			string strCommand = _XmlMsg.GetCommand();

			if (Instr != null) 
			{
				string strResp = "";

				// strResp is filled by reference. The call sits outside the try, so if it throws
				// no reply is posted; with no instrument nothing is sent, yet Execute still
				// returns true.
				bool bRes = Instr.SendStringCommand(strCommand, ref strResp);

				XmlMsgSendStringCommandResult _XmlMsgResult = 
					new XmlMsgSendStringCommandResult(MsgId, Sender, bRes, strResp);
				// Send the reply.
				try 
				{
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
