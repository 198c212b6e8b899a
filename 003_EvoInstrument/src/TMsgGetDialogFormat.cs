/*
 * Looks up the dialog format of a macro and posts it to the sender; the format is an ArrayList the
 * instrument builds from the macro name, its index and the parameter.
 */
using System.Collections;

namespace EvoInstrument
{
	// <summary>
	//   Handles the MSG_GetDialogFormat message. 
	//   Sender : MCS: 
	//   Params : 
	//	 Return : 
	//
	//   Inherits from FACTSMsg
	// </summary>
	//	
	public class TMsgGetDialogFormat : FACTSMsg
	{
		public TMsgGetDialogFormat (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgGetDialogFormat(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{
			XmlMsgGetDialogFormat _XmlMsg = (XmlMsgGetDialogFormat) m_XmlMsg;

			string _macro = _XmlMsg.GetMacro();
			string _parameter = _XmlMsg.GetParameter();

			ArrayList _DialogFormat = null;

			int macroIndex;

			if (Instr != null) 
			{
				macroIndex = Instr.GetAllMacros().GetMacroIndex(_macro);

				_DialogFormat = Instr.GetDialogFormat(_macro, macroIndex, _parameter);
			}
			
			// The reply is built even when no instrument is set, and then carries a null format;
			// the lookup calls are outside any try, so an exception there leaves no reply.
			XmlMsgGetDialogFormatResult _XmlMsgResult = 
				new XmlMsgGetDialogFormatResult(MsgId, Sender, _DialogFormat);

			// Send the reply.
			try 
			{
				if (mcs2Instr != null) 
					mcs2Instr.PostXMLMessage (_XmlMsgResult);
			}
			catch (System.Exception)
			{
			}
		
			return true;
		}
	}
}
