/*
 * Validates a macro's parameter string: the instrument checks it and fills a message text by
 * reference, and the verdict and text are posted back to the sender.
 */
namespace EvoInstrument
{
	/// <summary>
	/// Summary description for TMsgCheckDialogParam.
	/// </summary>
	public class TMsgCheckDialogParam : FACTSMsg
	{
		public TMsgCheckDialogParam (long pMsgId, string pSender, string pContent, MCSToInstrument pMcs2Instr, Instrument pInstr) 
			: base (pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgCheckDialogParam(pContent);
		}
		///////////////////////////////////////////
		public override bool Execute ()
		{
			XmlMsgCheckDialogParam _XmlMsg = (XmlMsgCheckDialogParam) m_XmlMsg;

			string _macro = _XmlMsg.GetMacro();
			string _parameter = _XmlMsg.GetParameter();
			string _MessageText = "";

			bool bRes = false;

			if (Instr != null) 
			{
				// This call is outside the try, so if it throws no reply is posted; the try covers
				// only building and posting the result.
				bRes = Instr.CheckDialogParam(_macro, _parameter, ref _MessageText);

				try 
				{
					XmlMsgCheckDialogParamResult _XmlMsgResult = new XmlMsgCheckDialogParamResult(MsgId, Sender, bRes, _MessageText);

					// Send the reply.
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
