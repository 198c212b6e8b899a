using Garlario.Utils.CheckSums;

namespace EvoInstrument
{
	/// <summary>
	/// Summary description for TMsgDuplicateNode.
	/// </summary>
	public class TMsgDuplicateNode : FACTSMsg
	{
		public TMsgDuplicateNode (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgDuplicateNode(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{

			XmlMsgDuplicateNode _XmlMsg = (XmlMsgDuplicateNode) m_XmlMsg;

			string _macro = _XmlMsg.GetMacro();
			string _parameter = _XmlMsg.GetParameter();

			bool bRes;
			string strMessageText = "";

			// When Instr is null no reply is posted at all. That differs from the open-parameter
			// handler, which always replies.
			if (Instr != null) 
			{
				try
				{
					IChecksum cs = new CheckSumFacts (Instr.GetIniFileName());

					// A failed checksum skips the duplication and leaves the file unpatched, so
					// later requests keep failing until the file is restored.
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

						bRes = Instr.DuplicateNode(_macro, macroIndex, ref _parameter, ref strMessageText);

						// The checksum is patched only after DuplicateNode returns. If
						// DuplicateNode throws, the patch is skipped and the catch reports a
						// generic error.
						cs.PatchFile();
					}
				}
				catch(System.Exception)
				{
					bRes = false;
					strMessageText = Instrument.resManager.GetString("ERR_MsgInstrument2");
				}

				// The fourth param is the the  macro option
				XmlMsgDuplicateNodeResult _XmlMsg1 = 
					new XmlMsgDuplicateNodeResult(MsgId, Sender, bRes, _macro, _parameter, strMessageText);

				// Send the reply.
				try 
				{
					if (mcs2Instr != null) 
						mcs2Instr.PostXMLMessage (_XmlMsg1);
				}
				catch (System.Exception)
				{
				}
			}
			return true;
		}
	}
}
