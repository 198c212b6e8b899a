using Garlario.Utils.CheckSums;

namespace EvoInstrument
{
	// <summary>
	//   Handles the MSG_CarrierHasBeenMoved message. 
	//   Sender : MCS: 
	//   Params : 
	//	 Return : 
	//
	//   Inherits from FACTSMsg
	// </summary>
	//	
	public class TMsgCarrierHasBeenMoved : FACTSMsg
	{
		public TMsgCarrierHasBeenMoved (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgCarrierHasBeenMoved(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{
			XmlMsgCarrierHasBeenMoved _XmlMsg = (XmlMsgCarrierHasBeenMoved) m_XmlMsg;

			int srcGrid    = _XmlMsg.GetSrcGrid();
			int destGrid   = _XmlMsg.GetDestGrid();
			string _macro  = _XmlMsg.GetMacro();
			string _parameter = _XmlMsg.GetParameter();

			bool bRes;
			string strMessageText = "";

			if (Instr != null) 
			{
				try
				{
					IChecksum cs = new CheckSumFacts(Instr.GetIniFileName());

					// A failed checksum stops the instrument from being told about the move, and
					// the reply carries the invalid-configuration text.
					if (cs.CheckSumOk() == false)
					{
						// Show a message to inform the user.
						strMessageText = Instrument.resManager.GetString("ERR_MsgInstrument3");
						bRes = false;

						// The .ini file is not valid
						// Now log to the standard FACTS logging table
						FACTSDatabase.System _system = Instr.GetFACTSSystem();
						_system.AddLogEntry ("An invalid configuration file has been opened:", (int)FACTSDatabase.DBLogMessageType.DB_LOGGING_ERROR);
						_system.AddLogEntry (Instr.GetIniFileName(), (int)FACTSDatabase.DBLogMessageType.DB_LOGGING_ERROR);
					}
					else
					{

						int macroIndex = Instr.GetAllMacros().GetMacroIndex(_macro);

						// The macro and parameter may be rewritten by the instrument to match the
						// new grid; the reply returns the rewritten values.
						bRes = Instr.CarrierHasBeenMoved(srcGrid, destGrid, ref _macro, macroIndex, ref _parameter, ref strMessageText);

						// This runs only after a successful call without exceptions, so a throwing
						// call leaves the file checksum unpatched.
						cs.PatchFile();
					}
				}
				catch(System.Exception)
				{
					bRes = false;
					strMessageText = Instrument.resManager.GetString("ERR_MsgInstrument2");
				}

				// The fourth param is the the  macro option
				XmlMsgCarrierHasBeenMovedResult _XmlMsgResult = 
					new XmlMsgCarrierHasBeenMovedResult(MsgId, Sender, bRes, _macro, _parameter, strMessageText);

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
