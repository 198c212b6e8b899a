/*
 * Tells the instrument that labware moved from a source grid and site to a destination grid and
 * site, passing along carrier type, carrier code and number of sites, once the ini file passes its
 * checksum. The instrument may rewrite macro, parameter and message text by reference, and the
 * reply returns those values with the success flag. A failed checksum logs two error entries and
 * answers false with a warning text.
 */
using Garlario.Utils.CheckSums;

namespace EvoInstrument
{
	// <summary>
	//   Handles the MSG_LabwareHasBeenMoved message. 
	//   Sender : MCS: 
	//   Params : 
	//	 Return : 
	//
	//   Inherits from FACTSMsg
	// </summary>
	//	
	public class TMsgLabwareHasBeenMoved : FACTSMsg
	{
		public TMsgLabwareHasBeenMoved (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgLabwareHasBeenMoved(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{
			XmlMsgLabwareHasBeenMoved _XmlMsg = (XmlMsgLabwareHasBeenMoved) m_XmlMsg;

			int srcGrid    = _XmlMsg.GetSrcGrid();
			int srcSite    = _XmlMsg.GetSrcSite();
			int destGrid   = _XmlMsg.GetDestGrid();
			int destSite   = _XmlMsg.GetDestSite();
			string _macro  = _XmlMsg.GetMacro();
			string _parameter = _XmlMsg.GetParameter();
			string _carrrtype = _XmlMsg.GetCarrType();
			int	 _carriercode = _XmlMsg.GetCarrCode();
			int	 _numofsites  = _XmlMsg.GetNumOfSites();


			bool bRes;
			string strMessageText = "";

			if (Instr != null) 
			{
				try
				{
					IChecksum cs = new CheckSumFacts (Instr.GetIniFileName());

					// No instrument call and no PatchFile on this branch, so macro and parameter
					// are returned as the request gave them.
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

						bRes = Instr.LabwareHasBeenMoved(srcGrid, srcSite, destGrid, destSite, 
							ref _macro, macroIndex, ref _parameter, 
							_carrrtype, _carriercode, _numofsites, ref strMessageText);

						cs.PatchFile();
					}
				}
				catch(System.Exception)
				{
					// Any exception in the try, including one from PatchFile, lands here and turns
					// the reply into a failure with a generic text; macro and parameter keep
					// whatever values they held.
					bRes = false;
					strMessageText = Instrument.resManager.GetString("ERR_MsgInstrument2");
				}

				// The fourth param is the the  macro option
				XmlMsgLabwareHasBeenMovedResult _XmlMsgResult =	new XmlMsgLabwareHasBeenMovedResult(MsgId, Sender, bRes, _macro, _parameter, strMessageText);

				// Send the reply.
				try 
				{
					if (mcs2Instr != null) 
						mcs2Instr.PostXMLMessage(_XmlMsgResult);
				}
				catch (System.Exception)
				{
				}
			}
			return true;
		}
	}
}
