/*
 * Deletes a macro node, guarded by a checksum of the instrument's ini file. A failed check logs
 * two error entries and replies with a warning text; a passing check deletes the node and then
 * calls PatchFile. Each path with an instrument posts the result and message text back.
 */
using Garlario.Utils.CheckSums;

namespace EvoInstrument
{
	/// <summary>
	/// Summary description for TMsgDeleteNode.
	/// </summary>
	public class TMsgDeleteNode : FACTSMsg
	{
		public TMsgDeleteNode (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgDeleteNode(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{
			XmlMsgDeleteNode _XmlMsg = (XmlMsgDeleteNode) m_XmlMsg;


			string _macro = _XmlMsg.GetMacro();
			string _parameter = _XmlMsg.GetParameter();

			bool bRes = false;
			string strMessageText = "";

			if (Instr != null) 
			{
				try
				{
					IChecksum cs = new CheckSumFacts (Instr.GetIniFileName());

					// Here bRes keeps its false start value and no node is deleted.
					if (cs.CheckSumOk() == false)
					{
						// Show a message to inform the user.
						strMessageText = Instrument.resManager.GetString("ERR_MsgInstrument3");

						// The .ini file is not valid
						// Now log to the standard FACTS logging table
						FACTSDatabase.System _system = Instr.GetFACTSSystem();
						_system.AddLogEntry ("An invalid configuration file has been opened:", (int)FACTSDatabase.DBLogMessageType.DB_LOGGING_ERROR);
						_system.AddLogEntry (Instr.GetIniFileName(), (int)FACTSDatabase.DBLogMessageType.DB_LOGGING_ERROR);

					}
					else
					{

						int macroIndex = Instr.GetAllMacros().GetMacroIndex(_macro);
						bRes = Instr.DeleteNode(_macro, macroIndex, _parameter, ref strMessageText);

						// Reached whether DeleteNode returned true or false; if DeleteNode throws,
						// PatchFile is skipped and the catch sets a generic error text.
						cs.PatchFile();
					}
				}
				catch(System.Exception)
				{
					strMessageText = Instrument.resManager.GetString("ERR_MsgInstrument2");
				}

				XmlMsgDeleteNodeResult _XmlMsg1 = new XmlMsgDeleteNodeResult(MsgId, Sender, bRes, strMessageText);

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
