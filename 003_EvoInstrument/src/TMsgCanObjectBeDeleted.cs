/*
 * Answers a can-delete query: the constructor parses the content into an XML wrapper, and Execute
 * reads grid, site, macro and parameter, asks the instrument, and posts a result tagged with the
 * message id and sender.
 */
namespace EvoInstrument
{
	// <summary>
	//   Handles the MSG_CanObjectBeDeleted message. 
	//   Sender : MCS: 
	//   Params : 
	//	 Return : 
	//
	//   Inherits from FACTSMsg
	// </summary>
	//	
	public class TMsgCanObjectBeDeleted : FACTSMsg
	{
		public TMsgCanObjectBeDeleted (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgCanObjectBeDeleted(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{
			XmlMsgCanObjectBeDeleted _XmlMsg = (XmlMsgCanObjectBeDeleted) m_XmlMsg;

			int _grid				= _XmlMsg.GetGrid();
			int _site				= _XmlMsg.GetSite();
			string _macro			= _XmlMsg.GetMacro();
			string _parameter		= _XmlMsg.GetParameter();

			bool bRes = false;

			if (Instr != null) 
			{
				try
				{
					int macroIndex = Instr.GetAllMacros().GetMacroIndex(_macro);
					// If the index lookup or this query throws, bRes keeps its false start value,
					// so the reply still goes out and reports that deletion is not allowed.
					bRes = Instr.CanObjectBeDeleted(_grid, _site, _macro, macroIndex, _parameter);
				}
				catch (System.Exception)
				{
				}

				XmlMsgCanObjectBeDeletedResult _XmlMsgResult = 
					new XmlMsgCanObjectBeDeletedResult(MsgId, Sender, bRes);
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
