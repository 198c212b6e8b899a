using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices;
using MCSLib;

namespace EVOApiErrorMsg
{
	/// <summary>
	/// 
	/// Class:    CMcsSvr
	/// Project:  EVOApiErrorMsg
    ///
    /// </summary>
    [ClassInterface(ClassInterfaceType.None),
	ProgId("EVOApiErrorMsg.CMcsSvr"),
    GuidAttribute("EF6A82C3-8AD5-440b-A26C-60A71EDA8884"),
    ComSourceInterfaces(typeof(IEVOApiErrorEvent))]
    public class CMcsSvr : IReceiveMsg, IMcsSvr
    {
        public event ErrorsEventHandler OnErrorsEvent;

        /// <summary>
        /// This generated name is overwritten by Initialize in both constructors, so the default
        /// constructor leaves the client name empty.
        /// </summary>
        private string m_clientName = "EVOApiErrorMsg_" + Guid.NewGuid().ToString();
        private MsgSrvClass mcs = null;
        private LogOnCookie selfCookie = null;

        /// <summary>
        /// Waiting for message response from MCS
        /// </summary>
        private class WaitingMsg
		{
			public long MsgID;
			public string msgOwner;
			public AutoResetEvent Event;
			public XmlMsgBase MsgResult;
			public string OriginMsgGUID;

			/// <summary>
			/// Waiting Msg Class Constructor
			/// </summary>
			public WaitingMsg()
			{
				MsgID              = 0;
				msgOwner           = "";
				Event        = new AutoResetEvent(false);
				MsgResult          = null;
                OriginMsgGUID = "<Undefined>";
            }
		}

        /// <summary>
        /// Entries are shared between the caller's thread waiting for a reply and the server
        /// callback in OnMsg; always reach them through SynWaitingMsgList under its monitor.
        /// </summary>
        private ArrayList WaitingMsgList = null;
        /// <summary>
        /// Synchronized wrapper over WaitingMsgList; both name the same storage, and the code locks
        /// on this wrapper for multi-step work such as enumeration.
        /// </summary>
        private ArrayList SynWaitingMsgList = null;
        private int responseTimeOut;
        /// <summary>
        /// Created in Initialize, but no shown method reads it.
        /// </summary>
        private WaitingMsg awaitMsg = null;

        /// <summary>
        /// Fire OnErrorsEvent
        /// </summary>
        /// <param name="sMessage">错误信息</param>
        protected void Fire_OnErrorsEvent(string sMessage)
        {
            // Copy-free null check; with no subscribers the error text is dropped without notice.
            if (OnErrorsEvent != null)
            {
                ErrorsEventArgs  e = new ErrorsEventArgs(sMessage);
                OnErrorsEvent(e);
            }
        }
     
        /// <summary>
        /// CMcsSvr Constructor，Create class instance.
        /// </summary>
        public CMcsSvr()
        {
            // Passes an empty name, which replaces the generated default name set at the field.
            Initialize(String.Empty);
        }

		/// <summary>
		/// Costructor (with given client name)
		/// </summary>
		/// <param name="clientName"></param>
        public CMcsSvr(string clientName)
        {
			Initialize(clientName);
        }
        
        /// <summary>
        /// Initialize class member. 
        /// </summary>
        private void Initialize(string clientName)
        {
            // A null or empty name is stored as given; Connect and Subscribe then log on under
            // that name.
            m_clientName = clientName;
            // Initialize members
            WaitingMsgList = new ArrayList();
            SynWaitingMsgList = ArrayList.Synchronized(WaitingMsgList);
            // Zero is the wait-for-ever setting; WaitForResult and WaitForMsgResponse fall back to
            // it when their own timeout is zero.
            responseTimeOut = 0; // Wait indefinitely for response from server

            // Connect to MCS
            mcs = new MsgSrvClass();
            // Creating the server object does not log on; Connect or Subscribe must run before
            // messages are received.
            awaitMsg = new WaitingMsg();
        }
        
        /// <summary>
        /// Receive message async in call back
        /// </summary>
        /// <param name="MsgID">消息ID</param>
        /// <param name="MsgType">消息类型</param>
        /// <param name="MsgValue">消息内容</param>
        /// <param name="MsgGroup">消息所属类组</param>
        /// <param name="Sender">消息发送者</param>
        /// <param name="SenderGroup">消息发送者的类组</param>
        /// <param name="Receiver">消息的接收者</param>
        /// <param name="Timestamp">消息的时间戳</param>
        public void OnMsg(int MsgID, string MsgType, string MsgValue, string MsgGroup, string Sender, string SenderGroup, string Receiver, DateTime Timestamp)
        {
			// Only replies on the response channel are matched; messages on other channels are
			// ignored here.
			if(MsgGroup == MSGChannels.MsgResponseChannel.ToString())
			{
				XmlMsgResponse responseMsg = new XmlMsgResponse();
				try
				{
					responseMsg.Content = MsgValue;
					responseMsg.Parse();
					// The lock is held during enumeration so a waiter cannot remove its entry
					// while the list is walked.
					Monitor.Enter(SynWaitingMsgList);
					if (SynWaitingMsgList.Count != 0)
					{
                        foreach (WaitingMsg aMsg in SynWaitingMsgList)
                        {
							// Matching is by original message GUID, not by server message ID; the
							// first waiter with that GUID gets the reply.
							if(aMsg != null 
								&& aMsg.OriginMsgGUID == responseMsg.OriginMsgGUID)
							{
								aMsg.MsgResult       = responseMsg;
								// Marks the result as a real reply, since the placeholder result
								// set by the waiter is replaced here.
								aMsg.MsgResult.MsgError = MsgErrorType.None;
								// Wakes the waiting thread; the event is auto-reset, so it
								// releases exactly one WaitOne call.
								aMsg.Event.Set();
								break;
							}
						}
					}
					// If Parse throws, the lock is not yet taken; if the loop throws after Enter,
					// this Exit is skipped and the lock stays held.
					Monitor.Exit(SynWaitingMsgList);
				}
				catch {}
			}
        }

        /// <summary>
        /// Post Xml message to Mcs.
        /// </summary>
        /// <param name="ClientID">Poster Client's ID registered with MCS</param>
        /// <param name="Receiver">The name of receiver's message group.</param>
        /// <param name="MsgType">type of message</param>
        /// <param name="MsgValue">content of the message</param>
        /// <param name="MsgGroup">The name of the message group in mcs to receive the message.</param>
        /// <param name="SenderGroup">The name of poster's message group.</param>
        /// <param name="Ack">callback interface</param>
        /// <param name="RealTime">message realtime, if wait for previous Hand over</param>
        /// <param name="TimeOut">设置消息的超时</param>
        /// <param name="Priority">message priority</param>
        /// <returns>Message ID assigned by MCS</returns>
        private int PostXmlMessage(
            int ClientID, 
            string Receiver, 
            string MsgType, 
            string MsgValue, 
            string MsgGroup, 
            string SenderGroup, 
            IAckMsg Ack, 
            bool RealTime, 
            long TimeOut, 
            long Priority) 
        {
            // Zero is returned when posting fails and the exception is reported through
            // OnErrorsEvent; with no subscriber the exception is rethrown.
            int returnValue = 0;	
            try
            {
                // The sender group argument is ignored and an empty string is sent in its place.
                returnValue = mcs.PostMessage(
                    ClientID, 
					Receiver, 
                   MsgType, 
                   MsgValue, 
                   MsgGroup, 
                   "",
                   Ack, 
                   RealTime ? 1 : 0, 
                   (int)TimeOut, 
                   (int)Priority);
            }
            catch(Exception excep)
            {
                if (OnErrorsEvent == null)
                    throw;
                Fire_OnErrorsEvent(excep.Message);
            }
            return returnValue;
        }
        #region Connection methods
        /// <summary>
        /// Interface function. Gets and sets client name.
        /// </summary>
        public string clientName
        {
            get { return m_clientName; }
            set { m_clientName = value; }
        }

		/// <summary>
		/// Interface function. Connect to MCS with the input parameters.
		/// </summary>
		/// <param name="clientName">Client name</param>
		/// <param name="IReceiveMsgObj">IReceiveMsgObj</param>
		/// <returns>Logon cookies</returns>
		public LogOnCookie Connect(string clientName, IReceiveMsg IReceiveMsgObj)
		{
			try
			{
				m_clientName = clientName;
				IReceiveMsg obj;
                // With no receiver given, this instance takes the callbacks, so OnMsg handles
                // replies.
                obj = (IReceiveMsgObj != null) ? IReceiveMsgObj : this;
				// Keeps the cookie so Subscribe can skip a second logon and Disconnect can clear
				// it.
				selfCookie = mcs.LogOn(m_clientName, obj);
				return selfCookie;
			}
			catch(COMException mcsExp)
			{
				// Shows a message box before rethrowing, so a caller without a desktop session
				// still blocks on the dialog.
				MessageBox.Show("Failed to connect to MCS." + mcsExp.Message);
				EvoDriverException exp = new EvoDriverException("Cannot connect to MCS", mcsExp);
				throw exp;
			}
			catch(Exception mcsExp)
			{
				MessageBox.Show("Failed to connect to MCS.");
				EvoDriverException exp = new EvoDriverException("Cannot connect to MCS", mcsExp);
				throw exp;
			}		
		}

		/// <summary>
		/// Interface function. Disconnect from MCS
		/// </summary>
		/// <param name="mcsCookie">logon cookie</param>
		public void Disconnect(LogOnCookie mcsCookie)
		{
			try
			{
				if(mcs != null)
				{
					mcs.LogOff(ref mcsCookie);
					// Only clears the stored cookie when the logged-off partner is this instance's
					// own logon.
					if(selfCookie != null 
						&& selfCookie.PartnerID == mcsCookie.PartnerID)
					{
						selfCookie = null;
					}
				}						
			}
			catch(Exception mcsExp)
			{
				EvoDriverException exp = new EvoDriverException("Cannot logoff from MCS", mcsExp);
				throw exp;		
			}		
		}
        #endregion

        #region Message sending
        /// <summary>
        /// Send a Xml Message to MCS server
        /// </summary>
        /// <param name="msg">XmlMsg object to send to the server</param>
        /// <param name="msgReceiver">Echo</param>
        /// <param name="channel">Receiver message channel</param>
        /// <param name="timeOut">time out tempo</param> 
        /// <returns>Message ID assigned by MCS</returns>
        public int SendingXmlMsg(int ClientID, XmlMsgBase xmlMsg, string msgReceiver, MSGChannels channel, int timeOut) 
        {
            int msgID = 0;
            try
            {
                 // PostXmlMessage reports server failures by event and returns zero when a subscriber
                 // exists; otherwise this catch also sees server failures.
                 msgID = this.PostXmlMessage(
                     ClientID, 
                     msgReceiver, 
                     xmlMsg.DocType,
                     xmlMsg.Content, 
                     channel.ToString(), 
                     "",
                     null, 
                     false, 
                     timeOut, 
                     0);
            }
            catch (Exception sendExp) 
            { 
                EvoDriverException exp = new EvoDriverException("Failed to send Xml Message.", sendExp);
                throw exp;	
            }
            return msgID;
        } 

        /// <summary>
        /// Wait for response after send out a message to receiver.
		/// </summary>
		/// <param name="ClientID">Client_ID - From response received during connection</param>
		/// <param name="queryMsg">The message that Client sent to MCS and wait for respons from MCS</param>
		/// <param name="Receiver">The destination or reference channel name</param>
        /// <param name="timeOut">Time out limit for this waiting operation</param>
        /// <returns>Response Message got from server</returns>
        public XmlMsgResponse WaitForResult(int ClientID, XmlMsgBase queryMsg, string Receiver, int timeOut) 
        {
			// Preset result returned unchanged if the wait ends with no matching reply; its
			// MsgError keeps the base default.
			XmlMsgResponse responseMsg = new XmlMsgResponse(queryMsg);
			WaitingMsg aMsg = null;
			try
			{
				// The waiter is registered before the post, so a reply arriving fast cannot miss
				// it.
				Monitor.Enter(SynWaitingMsgList);
				aMsg = new WaitingMsg();
				aMsg.MsgResult  = responseMsg;
				aMsg.msgOwner   = this.m_clientName;
				// The reply is matched by this GUID in OnMsg, so queryMsg must carry the same GUID
				// as its content header.
				aMsg.OriginMsgGUID = queryMsg.MsgGUID;
				SynWaitingMsgList.Add(aMsg);
				aMsg.MsgID = this.PostXmlMessage(
                    ClientID, 
					Receiver, 
					queryMsg.DocType, 
					queryMsg.Content,
					MSGChannels.MsgErrorsChannel.ToString(),
					"",
					null,  // No ack is needed, Remote receiver use the response message 
					false, 
					timeOut, 
					0);
				// Zero means the post failed and was reported through OnErrorsEvent; no reply comes.
				if (aMsg.MsgID == 0)
					throw new EvoDriverException("Failed to send Xml Message.");
				Monitor.Exit(SynWaitingMsgList);
			}
			catch (Exception receivingExp)
			{
				SynWaitingMsgList.Remove(aMsg);
				Monitor.Exit(SynWaitingMsgList);
				throw receivingExp;
			}

			// Wait for response message from Server
            if (timeOut == 0)
                timeOut = this.responseTimeOut;

			bool success = false;
			DateTime startTime = DateTime.Now;
			while(true)
			{
				// A positive timeout bounds each wait; zero or less blocks until Set.
				success = (timeOut > 0) ? aMsg.Event.WaitOne(timeOut, false) : aMsg.Event.WaitOne();  // returns true if autoEvent.set() is called.
				if(success == true) // Message response received
					break;
				
                TimeSpan diffTime = DateTime.Now - startTime;
                if (diffTime.TotalMilliseconds >= timeOut) 
				{
					break;
				}
			}
			Monitor.Enter(SynWaitingMsgList);
			// Removes by object after matching on MsgID; the break keeps enumeration from
			// continuing after the list changes.
			foreach (WaitingMsg aMsg2 in SynWaitingMsgList) 
			{
				if(aMsg2 != null && aMsg2.MsgID == aMsg.MsgID)
				{
					SynWaitingMsgList.Remove(aMsg);
					break;
				}
			}
			Monitor.Exit(SynWaitingMsgList);

			// Either the reply set by OnMsg or the preset result built from queryMsg.
			return (XmlMsgResponse)aMsg.MsgResult;
		}

		/// <summary>
		/// Wait for response after send out a message to receiver.
		/// </summary>
		/// <param name="ClientID">Client_ID - From response received during connection</param>
		/// <param name="msgMCSID">MCS Msg ID send out for a message</param>
		/// <param name="timeOut">Time out limit for this waiting operation</param>
		/// <returns>Response Message got from server</returns>
		public XmlMsgResponse WaitForMsgResponse(int ClientID, int msgMCSID, string OriginMsgGUID, int timeOut)
		{
			// Used when the message was already posted by SendingXmlMsg; only the GUID links the
			// reply to this waiter.
			XmlMsgResponse responseMsg = new XmlMsgResponse(OriginMsgGUID);
			WaitingMsg aMsg = null;
			try
			{
				// Registered after posting, so a reply that arrives before this point is not
				// matched and the wait does not end.
				Monitor.Enter(SynWaitingMsgList);
				aMsg = new WaitingMsg();
				aMsg.MsgResult = responseMsg;
				aMsg.msgOwner  = this.m_clientName;
				aMsg.MsgID     = msgMCSID;
				aMsg.OriginMsgGUID = OriginMsgGUID;
				SynWaitingMsgList.Add(aMsg);
				Monitor.Exit(SynWaitingMsgList);
			}
			catch (Exception receivingExp)
			{
				Monitor.Exit(SynWaitingMsgList);
				throw receivingExp;
			}

			// Wait for response message from Server
			if (timeOut == 0)
				timeOut = this.responseTimeOut;

			bool success = false;
			DateTime startTime = DateTime.Now;
			while(true)
			{
				// A positive timeout bounds each wait; zero or less blocks until OnMsg sets the event.
				success = (timeOut > 0) ? aMsg.Event.WaitOne(timeOut, false) : aMsg.Event.WaitOne();  // returns true if autoEvent.set() is called.
				if(success == true) // Message response received
					break;
				TimeSpan diffTime = DateTime.Now - startTime;
				if (diffTime.TotalMilliseconds >= timeOut) 
				{
					break;
				}
			}
			Monitor.Enter(SynWaitingMsgList);
			foreach (WaitingMsg aMsg2 in SynWaitingMsgList) 
			{
				if(aMsg2 != null && aMsg2.MsgID == aMsg.MsgID)
				{
					SynWaitingMsgList.Remove(aMsg);
					break;
				}
			}
			Monitor.Exit(SynWaitingMsgList);
			return (XmlMsgResponse)aMsg.MsgResult;
		}

		/// <summary>
        /// Subscribe channel id
		/// </summary>
		/// <param name="clientID">Client ID</param>
		/// <param name="channel">MCS channel</param>
		/// <returns>Channel Id after subscribe</returns>
		public int Subscribe(int clientID, MSGChannels channel)
		{
			try
			{
				// The first call logs this instance on and subscribes its own partner ID as well,
				// so OnMsg receives channel traffic.
				if (selfCookie == null)
				{
					selfCookie = mcs.LogOn(this.clientName, this);
					mcs.Subscribe(selfCookie.PartnerID, "", "", channel.ToString(), "", "", "", 0);
				}
				// Subscribes the given client too; when clientID is this instance's partner ID the
				// channel is subscribed twice.
				return mcs.Subscribe(clientID, "", "", channel.ToString(), "", "", "", 0);
			}
			catch (Exception Exp)
			{
				EvoDriverException exp = new EvoDriverException("Cannot connect to MCS", Exp);
				throw exp;
			}
		}		
        #endregion
    }
}
