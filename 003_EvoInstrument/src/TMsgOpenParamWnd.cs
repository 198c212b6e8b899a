/*
 * Opens the parameter window for a macro and replies with the outcome, the possibly changed macro
 * and parameter, and a duration. The instrument's own window is tried first; if it declines and
 * sets the duration to -1, a generic MacroParameterDialog built from the macro's dialog format is
 * shown instead, looping until the user cancels or the parameter passes CheckDialogParam. The edit
 * is guarded by the ini file checksum, and PatchFile follows it when the check passed.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Garlario.Utils.CheckSums;

namespace EvoInstrument
{
	// <summary>
	//   Handles two messages :
	//   1. MSG_DoOpenParameter
	//   2. MSG_DoOpenParameterEx
	//
	//   Inherits from FACTSMsg
	// </summary>
	//	
	public class TMsgOpenParamWnd : FACTSMsg
	{
		public TMsgOpenParamWnd (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgOpenParamWnd(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{
			XmlMsgOpenParamWnd _XmlMsg = (XmlMsgOpenParamWnd) m_XmlMsg;

			string _macro = _XmlMsg.GetMacro();
			string _parent = _XmlMsg.GetParent();
			string _parsTmp = _XmlMsg.GetParameter();
			long   _duration = _XmlMsg.GetDuration();

			bool bRes = false;

			if (Instr != null)
			{
				IChecksum cs = new CheckSumFacts (Instr.GetIniFileName());

				if (cs.CheckSumOk() == false)
				{
					// Show a message to inform the user.
					MessageBox.Show (Instrument.resManager.GetString("ERR_MsgInstrument3"));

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

					ParentWindowFromHWND hParentWnd = new ParentWindowFromHWND(_parent);

					bRes = Instr.OpenParameterWindow (hParentWnd, ref _macro, macroIndex, ref _parsTmp, ref _duration);

					// A duration of -1 with a false result is the only case that falls back to the
					// generic dialog; any other false result is sent back unchanged.
					if ((! bRes) && (_duration == -1))
					{
						ArrayList _DialogFormat = Instr.GetDialogFormat(_macro, macroIndex, "");

						// With no dialog format there is nothing to edit, so the duration is
						// zeroed and bRes stays false.
						if (_DialogFormat == null || _DialogFormat.Count == 0)
						{
							_duration = 0;
						}
						else
						{
							 bool bCheck = true;
							 DialogResult dlgRes;

							 string strMessage = "";

							 // Each pass rebuilds the dialog from the latest parameter; an OK with
							 // an invalid parameter shows the check's message and reopens it,
							 // while Cancel or any non-OK result ends the loop.
							 do
							 {
								MacroParameterDialog dlg = new MacroParameterDialog (_macro, _DialogFormat, ref _parsTmp);
								dlgRes = dlg.ShowDialog(hParentWnd);

								if ( dlgRes == DialogResult.OK)
								{
									_parsTmp = dlg.GetParameter();
									if (! Instr.CheckDialogParam (_macro, _parsTmp, ref strMessage))
									{
										MessageBox.Show(strMessage);
									}
									else
									{
										bCheck = false;
									}
								}
								else
								{
									bCheck = false;
								}
							 }
							 while(bCheck);

							 if (dlgRes == DialogResult.OK)
							 {
								 bRes = true;
								 _duration = Instr.GetExpectedMacroRuntime(_macro, macroIndex, _parsTmp);
							 }
							 else
							 {
								_duration = 0;
							}
						}
					}

					cs.PatchFile();
				}
			}

			try 
			{
				XmlMsgOpenParamWndResult _XmlMsgResult = new XmlMsgOpenParamWndResult(MsgId, Sender, bRes, _macro, _parsTmp, _duration);

				// Send the reply.
				if (mcs2Instr != null) 
					mcs2Instr.PostXMLMessage (_XmlMsgResult);
			}
			catch (Exception)
			{
			}
			return true;
		}
	}
}
