/*
 * IDispatch contract for a message-server client: Connect registers a name and a receiver and
 * returns a cookie, which is later passed to Disconnect. In between, the client subscribes to
 * channels, sends XML messages, waits for responses and gets errors through OnErrorsEvent.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EVOApiErrorMsg
{
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("FCC8589F-EBF9-41d8-A30E-8F4237C22383")]
    public interface IMcsSvr
	{
		[DispId(1)] 
		MCSLib.LogOnCookie Connect(string clientName, MCSLib.IReceiveMsg IReceiveMsgObj);

		[DispId(2)] 
		int Subscribe(int clientID, MSGChannels channel);

		[DispId(3)] 
		void Disconnect(MCSLib.LogOnCookie mcsCookie);

		[DispId(4)] 
		string clientName{get;set;}

		[DispId(5)] 
		XmlMsgResponse WaitForResult(int ClientID, XmlMsgBase queryMsg,	string Receiver, int timeOut);
		
		[DispId(6)] 
		int SendingXmlMsg(int ClientID, XmlMsgBase xmlMsg, string msgReceiver, MSGChannels channel, int timeOut);

		[DispId(7)] 
		event ErrorsEventHandler OnErrorsEvent;

		/// <summary>
		/// Late-bound callers use DispIds 1 to 8, so renumbering a member breaks them.
		/// </summary>
		[DispId(8)] 
		XmlMsgResponse WaitForMsgResponse(int ClientID, int msgMCSID, string OriginMsgGUID, int timeOut);

	}
}
