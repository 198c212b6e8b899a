using System;
using System.Windows.Forms;
using Garlario.Utils.CheckSums;

namespace EvoInstrument
{
	// <summary>
	//   Handles the configuration message
	//
	//   Sender : MCS
	//   Params : parent window, product type, signature requirement
	//	 Return : "true"
	//
	//   Inherits from FACTSMsg
	// </summary>
	//
	public class TMsgConfigure : FACTSMsg
	{
		///////////////////////////////////////////
		public TMsgConfigure (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgConfigure(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{
			XmlMsgConfigure _XmlMsg = (XmlMsgConfigure) m_XmlMsg;

			string _parent			= _XmlMsg.GetParent();
			ProductType _product	= _XmlMsg.GetProductType();
			bool _needSignature		= _XmlMsg.GetNeedSignature();
			bool bRes = false;
			bool bContinue = true;

			// Create the parent window wrapper.
			ParentWindowFromHWND hParent = new ParentWindowFromHWND(_parent);
			
			try 
			{
				// The checksum is skipped only for the EvoWareConfig product type; every other
				// product is checked.
				if (_product != ProductType.EvoWareConfig)
				{
					// Evoware Expert uses the previous version of configuration dlls
					IChecksum cs = new CheckSumFacts (Instr.GetIniFileName());

					if (cs.CheckSumOk() == false)
					{
						// The checksum is invalid 
						//
						// The file was probably modified by hand.
						//
						// Ask the user how to proceed!
						string strMessage = Instrument.resManager.GetString("ERR_MsgInstrument1");
						// The dialog has no owner window and no caption, and blocks until the user
						// answers Yes or No.
						DialogResult userResponse = MessageBox.Show(
							null, 
							strMessage, "", 
							MessageBoxButtons.YesNo); 

						// Yes continues with an unverified file; the event is only logged.
						if (userResponse == DialogResult.Yes) 
						{
							// The .ini file is not valid
							// Now log to the standard FACTS logging table
							FACTSDatabase.System _system = Instr.GetFACTSSystem();
							_system.AddLogEntry ("An invalid configuration file has been opened:", (int)FACTSDatabase.DBLogMessageType.DB_LOGGING_ERROR);
							_system.AddLogEntry (Instr.GetIniFileName(), (int)FACTSDatabase.DBLogMessageType.DB_LOGGING_ERROR);
						}
						else 
						{
							//File was probably manipulated. The user decides to terminate.
							//No need to call PatchFile()
							bContinue = false;
						}
					}
				}
				if (bContinue)
				{
					// The last argument tells the instrument whether the checksum step was skipped
					// for the EvoWareConfig product.
					bRes = (Instr.Configure(hParent, _product, _needSignature, (_product == ProductType.EvoWareConfig)));
				}

				XmlMsgConfigureResult _XmlMsgResult = new XmlMsgConfigureResult(MsgId, Sender, bRes);
				// Send the reply.
				if (mcs2Instr != null) 
					mcs2Instr.PostXMLMessage (_XmlMsgResult);
			}
			catch (System.Exception)
			{
				try
				{
					XmlMsgConfigureResult _XmlMsgResult = new XmlMsgConfigureResult(MsgId, Sender, false);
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
				catch (System.Exception)
				{
				}
			}
			return true;
		}
	}
}
