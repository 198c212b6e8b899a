/*
 * Reports to the instrument that labware at a grid and site has received a label, guarded by a
 * checksum of the ini file. On a passing check the instrument may rewrite the macro, parameter and
 * message text through its ref arguments, and those values go back in the reply; on a failed check
 * they go back as received, with bRes false.
 */
using Garlario.Utils.CheckSums;

namespace EvoInstrument
{
	/// <summary>
	/// Summary description for TMsgLabwareHasBeenLabelled.
	/// </summary>
	public class TMsgLabwareHasBeenLabelled : FACTSMsg
	{
		public TMsgLabwareHasBeenLabelled (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgLabwareHasBeenLabelled(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{
			XmlMsgLabwareHasBeenLabelled _XmlMsg = (XmlMsgLabwareHasBeenLabelled) m_XmlMsg;

			int _grid				= _XmlMsg.GetGrid();
			int _site				= _XmlMsg.GetSite();
			string _label			= _XmlMsg.GetLabel();
			string _macro			= _XmlMsg.GetMacro();
			string _parameter		= _XmlMsg.GetParameter();

			bool bRes;
			string strMessageText = "";

			if (Instr != null) 
			{
				try
				{
					IChecksum cs = new CheckSumFacts (Instr.GetIniFileName());

					if (cs.CheckSumOk() == false)
					{
						// Show a message to inform the user.
						strMessageText = Instrument.resManager.GetString("ERR_MsgInstrument3");

						// The .ini file is not valid

						// Now log to the standard FACTS logging table
						FACTSDatabase.System _system = Instr.GetFACTSSystem();
						_system.AddLogEntry ("An invalid configuration file has been opened:", (int)FACTSDatabase.DBLogMessageType.DB_LOGGING_ERROR);
						_system.AddLogEntry (Instr.GetIniFileName(), (int)FACTSDatabase.DBLogMessageType.DB_LOGGING_ERROR);

						bRes = false;
					}
					else
					{
						int macroIndex = Instr.GetAllMacros().GetMacroIndex(_macro);

						// The ref arguments let the instrument change the macro name and
						// parameter; the index was resolved from the name as received.
						bRes = Instr.LabwareHasBeenLabelled(_grid, _site, _label, ref _macro, macroIndex, ref _parameter, ref strMessageText);

						// PatchFile runs only on this branch, after the instrument call returns,
						// and is skipped if the call throws.
						cs.PatchFile();
					}
				}
				catch(System.Exception)
				{
					bRes = false;
					strMessageText = Instrument.resManager.GetString("ERR_MsgInstrument2");
				}

				XmlMsgLabwareHasBeenLabelledResult _XmlMsgResult =
					new XmlMsgLabwareHasBeenLabelledResult(MsgId, Sender, bRes, _macro, _parameter, strMessageText);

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
