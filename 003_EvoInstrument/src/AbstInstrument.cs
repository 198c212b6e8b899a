/*
 * Turns the message server's one-way messages into blocking request/reply calls to an instrument.
 * Connect logs on with this object as the receiver, so incoming messages arrive in OnMsg. Each
 * request method builds a query and an empty typed result, then calls WaitForResult. WaitForResult
 * posts the query, records the result object under the returned message ID in a shared locked
 * list, and blocks on an event. OnMsg parses replies from the instrument into the waiting result,
 * sets the matching event, and passes anything it cannot match to the overridable OnMsg2. Connect
 * must run before any request.
 */
#region Using
using System.Collections;
using MCSLib;
using System;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using Garlario.ErrorHandling;
using EvoInstrument;
using System.Reflection;
using System.ComponentModel;
#endregion

namespace EvoInstrument
{
	public class AbstInstrument : MCSLib.IReceiveMsg
	{
		/// <summary>
		/// Created by Connect and null until then; Disconnect checks it before logging off.
		/// </summary>
		private MCSLib.MsgSrvClass mcs;
		/// <summary>
		/// Session token from LogOn; its PartnerID identifies this client on every post, and it is
		/// handed back by reference to LogOff.
		/// </summary>
		private MCSLib.LogOnCookie cookie;
		/// <summary>
		/// Name that requests are posted to, and the only Sender whose replies OnMsg tries against
		/// pending waiters.
		/// </summary>
		private string callName;
		private string senderPrefix;
		private string moduleComputer;
		/// <summary>
		/// Pending requests, accessed only through SynWaitingMsgList, a synchronized wrapper over
		/// this same list; WaitForResult and OnMsg also lock on that wrapper.
		/// </summary>
		private ArrayList WaitingMsgList;
		private ArrayList SynWaitingMsgList;
		/// <summary>
		/// Default reply timeout in seconds, read once from the MCS section's ResponseTimeout key,
		/// with 0 when the key is absent; WaitForResult multiplies it by 1000.
		/// </summary>
		private int responseTimeOut;



		public AbstInstrument(string name, string computerName, string prefix)
		{
			callName = name;
			moduleComputer = computerName;
			senderPrefix = prefix;
			WaitingMsgList = new ArrayList();
			SynWaitingMsgList = ArrayList.Synchronized(WaitingMsgList);
            responseTimeOut = IniFile.IniReadIntValue("MCS", "ResponseTimeout", 0, Utility.GetTracIni());
		}


		public void Connect()
		{
			try
			{
				// The log-on name joins prefix and name with a dot, e.g. prefix "Lab" and name
				// "Tool1" give "Lab.Tool1".
				string senderName = string.Format("{0}.{1}", senderPrefix, callName); 
				mcs = new MsgSrvClass();
				// Passing this registers the object as the receiver, so the server delivers
				// incoming messages to OnMsg.
				cookie = mcs.LogOn(senderName, this);
			}
			catch(Exception ex)
			{
				// Any failure is wrapped in an EvoDriverException with a localized text from the
				// resource table and the original as inner exception.
				string err = Instrument.resManager.GetString("ERR_AbstInstrument4");
				EvoDriverException	abst = new EvoDriverException(err, ex);
				throw abst;
			  
			}
		}

		public void Disconnect()
		{
			try
			{
				// Without a prior Connect there is no session to end, so nothing is done.
				if(mcs!=null)
				{
					mcs.LogOff(ref cookie);
				}
			}
			catch(Exception ex)
			{
				string err = Instrument.resManager.GetString("ERR_AbstInstrument3");
				EvoDriverException	abst = new EvoDriverException(err, ex);
				throw abst;
			}
		}

		/// <summary>
		/// Posts through the logged-on session and returns the server's message ID, which
		/// WaitForResult uses as the key for matching replies; RealTime becomes 1 or 0, and TimeOut
		/// and Priority are narrowed to int.
		/// </summary>
		public long PostXMLMessage(string Receiver, string MsgType, string MsgValue, string MsgGroup, string SenderGroup, MCSLib.IAckMsg Ack, bool RealTime, long TimeOut, long Priority)
		{
			long SentMsgID = 0;
			try
			{
				SentMsgID = mcs.PostMessage(cookie.PartnerID, Receiver, MsgType, MsgValue, MsgGroup, SenderGroup, Ack, RealTime ? 1 : 0, (int) TimeOut, (int) Priority);
			}
			catch(Exception ex)
			{
			    throw ex;
			}
			return SentMsgID;
		}

		public long PostXMLMessage(string Receiver, string MsgType, string MsgValue)
		{
			// Uses fixed protocol groups, no acknowledgement, no real-time delivery, and 0 for
			// timeout and priority.
			return PostXMLMessage(Receiver, MsgType, MsgValue, "FACTSProtocol", "FACTSModule", null, false, 0, 0);
		}

			/// <summary>
			/// One pending request: the ID its reply must carry, the event OnMsg sets on a match,
			/// and the caller's result object, which is filled in place.
			/// </summary>
			private class	WaitingMsg
			{
			public long		MsgID;
			public AutoResetEvent Event;
			public XmlMsgResult	MsgResult;

			public WaitingMsg()
			{
				MsgID = 0;
				// Starts unsignaled, so WaitOne blocks until OnMsg sets it or the timeout elapses.
				Event = new AutoResetEvent(false);
				MsgResult = null;
			}
		}

		// Send the query msg and wait for the result response until it times out.
		public void WaitForResult(XmlMsgBase queryMsg, ref XmlMsgResult resultMsg, int timeOut)
		{
			WaitingMsg waitingMsg = null;
			try
			{
				// Posting and adding happen under the same lock that OnMsg takes. A reply that
				// arrives before the waiter is listed therefore waits for the lock instead of
				// finding no match.
				Monitor.Enter(SynWaitingMsgList);
				waitingMsg = new WaitingMsg();
				// The caller's result object itself is stored, so the caller sees whatever OnMsg
				// parses into it after the wait.
				waitingMsg.MsgResult = resultMsg;			
				waitingMsg.MsgID = PostXMLMessage(callName, queryMsg.DocType, queryMsg.Content);
				SynWaitingMsgList.Add(waitingMsg);
				Monitor.Exit(SynWaitingMsgList);
			}
			catch(Exception ex)
			{
				// Releases the lock if posting fails, before the error is rethrown.
				Monitor.Exit(SynWaitingMsgList);
				throw ex;
			}

			// 0 selects the configured default, e.g. a ResponseTimeout of 30 gives 30000 ms. If
			// that setting is also 0, the wait below returns at once unless the event is already
			// set.
			if(timeOut == 0)
			{
				timeOut = responseTimeOut*1000;
			}

			// isSignal is false when the timeout elapsed with no matching reply.
			bool isSignal = waitingMsg.Event.WaitOne(timeOut, false);	

			//Remove the WaitingMsg
			Monitor.Enter(SynWaitingMsgList);
			// Runs whether or not a reply came, so a late reply finds no waiter. The break after
			// Remove is required, because continuing a foreach over an ArrayList that was just
			// modified throws.
			foreach(WaitingMsg item in SynWaitingMsgList)
			{
				if(item != null && item.MsgID == waitingMsg.MsgID)
				{
					SynWaitingMsgList.Remove(waitingMsg);
					break;
				}
			}
			Monitor.Exit(SynWaitingMsgList);

			// An error recorded by OnMsg is checked before the timeout, so an invalid or unknown
			// reply is reported as such. The enum member's Description text, if any, goes into the
			// message.
			if(waitingMsg.MsgResult.MsgError != MsgErrorType.None)
			{
                string err = Instrument.resManager.GetString("ERR_AbstInstrument2");
				string detail = string.Format(err, waitingMsg.MsgID, GetEnumStringValue(waitingMsg.MsgResult.MsgError));	
				EvoDriverException ex = new EvoDriverException(detail);

				throw ex;
			}

			// A timeout with no recorded error raises the localized timeout text with the
			// request's ID.
			if(!isSignal)
			{
				string err = Instrument.resManager.GetString("ERR_AbstInstrument1");				
				string detail = string.Format(err, waitingMsg.MsgID);
				EvoDriverException ex = new EvoDriverException(detail);

				throw ex;
			}
		}


		/// <summary>
		/// Runs for each message the server delivers. Only messages from callName that arrive while
		/// requests are pending are tried against waiters.
		/// </summary>
		public void OnMsg(int MsgID, string MsgType, string MsgValue, string MsgGroup, string Sender, string SenderGroup, string Receiver, DateTime Timestamp)
		{

			bool msgHandled = false;	// flag to indicate that the msg received was a valid response

			// Check if the incoming message is a match
			Monitor.Enter(SynWaitingMsgList);
			if(SynWaitingMsgList.Count != 0 && Sender==callName)
			{
				// The type comparison ignores case. A rejection notice carries the ID of the
				// rejected request; a notice that fails to parse stays invalid and matches
				// nothing.
				if(string.Compare(MsgType, "InvalidMessage", true)==0)	// the receiver did not accept the message
				{
					XmlMsgInvalid invalidMsg = new XmlMsgInvalid(MsgValue) ;
					
					try
					{
						invalidMsg.Parse();
					}
					catch(EvoDriverException)
					{ 
					}

					if(invalidMsg.IsValid)
					{
						foreach(WaitingMsg waitingMsg in SynWaitingMsgList)
						{
							if(waitingMsg !=null && invalidMsg.GetMsgID() == waitingMsg.MsgID)
							{
								msgHandled = true;
								// The error is set before the waiter is woken, so WaitForResult
								// sees it as soon as WaitOne returns.
								waitingMsg.MsgResult.MsgError = MsgErrorType.ResponseInvalid;
								waitingMsg.Event.Set();
								break;
							}
						}
					}
				}
				else if(string.Compare(MsgType, "UnknownMessage", true)==0)	// the receiver did not know the message type
				{
					XmlMsgUnknown unknownMsg = new XmlMsgUnknown(MsgValue) ;
					
					try
					{
						unknownMsg.Parse();
					}
					catch(EvoDriverException)
					{ 
					}

					if(unknownMsg.IsValid)
					{
						foreach(WaitingMsg waitingMsg in SynWaitingMsgList)
						{
							if(waitingMsg !=null && unknownMsg.GetMsgID() == waitingMsg.MsgID)
							{
								msgHandled = true;
								waitingMsg.MsgResult.MsgError = MsgErrorType.UnknownType;
								waitingMsg.Event.Set();
								break;
							}
						}
					}
				}		
				else
				{
					foreach(WaitingMsg waitingMsg in SynWaitingMsgList)
					{
						if(waitingMsg !=null)
						{
							// A waiter that already holds its own reply is skipped. Every other
							// waiter's result object is overwritten with this reply and parsed in
							// turn until one has a matching ID. Waiters checked before the match
							// are left holding this reply's content.
							if(waitingMsg.MsgResult.IsValid && waitingMsg.MsgResult.MsgId == waitingMsg.MsgID)
							{
								continue;
							}
							waitingMsg.MsgResult.Content = MsgValue;
							
							try
							{
								waitingMsg.MsgResult.Parse();
							}
							catch(EvoDriverException)
							{ 
							}

							// Only a parse that yields the waiter's own ID counts; the first such
							// waiter is woken and the loop stops.
							if(waitingMsg.MsgResult.IsValid && waitingMsg.MsgResult.MsgId == waitingMsg.MsgID)
							{
								msgHandled = true;
								waitingMsg.MsgResult.MsgError = MsgErrorType.None;
								waitingMsg.Event.Set();
								break;
							}
						}
					}
				}
			}
			Monitor.Exit(SynWaitingMsgList);
			
			// Anything not consumed as a reply goes to OnMsg2, including all traffic that arrives
			// while no request is pending.
			if(!msgHandled)
			{
				OnMsg2(MsgID, MsgType, MsgValue, MsgGroup, Sender, SenderGroup, Receiver, Timestamp);
			}
		}

		/// <summary>
		/// Hook for messages that are not replies; it does nothing here and is called after the
		/// list lock is released.
		/// </summary>
		public virtual void OnMsg2(int MsgID, string MsgType, string MsgValue, string MsgGroup, string Sender, string SenderGroup, string Receiver, DateTime Timestamp)
		{
		}

		#region Miscellaneous methods
		/// <summary>
		/// Uses the default timeout; isScriptMacro is set from the reply.
		/// </summary>
		public bool NeedParameterWindow(string macroName, ref bool isScriptMacro)
		{			
			XmlMsgNeedParamWnd msg = new XmlMsgNeedParamWnd(macroName);
			XmlMsgResult result = new XmlMsgNeedParamWndResult();

			WaitForResult(msg, ref result, 0);
			XmlMsgNeedParamWndResult resultMsg = (XmlMsgNeedParamWndResult) result;
			isScriptMacro = resultMsg.GetIsScriptMacro();

			return resultMsg.GetResult();
		}
		
		/// <summary>
		/// The blocking request runs on a worker thread while this thread pumps Windows messages
		/// every 50 ms, so the UI stays responsive during a wait with no time limit. An exception
		/// on the worker thread is rethrown on this thread.
		/// </summary>
		public bool OpenParameterWindowAsThread(string p_parent, ref string p_macroName, ref string p_parameter, ref long p_duration)
		{
			OpenParameterWindowParams parameters = new OpenParameterWindowParams(p_parent, p_macroName, p_parameter, p_duration);
			Thread t = new Thread(new ParameterizedThreadStart(OpenParameterWindow));
			t.Start(parameters);
            // Polls until the worker ends; DoEvents keeps the message loop running, and the sleep
            // limits polling to about 20 times a second.
            do
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            while ( t.ThreadState != ThreadState.Stopped );
			if(parameters.Error != null)
			{
				throw parameters.Error;
			}
			// Copies the worker's possibly updated values back into the ref arguments.
			return parameters.GetResult(ref p_macroName, ref p_parameter, ref p_duration);
		}
		/// <summary>
		/// Carries the arguments into the worker thread and carries its results and any exception
		/// back, since the thread start delegate takes one object and returns nothing.
		/// </summary>
		private class OpenParameterWindowParams
		{
			public string Parent;  
			public string MacroName;  
			public string Parameter;  
			public long Duration;  
			public bool Result; 
			public Exception Error;
			public OpenParameterWindowParams(string p_parent, string p_macroName, string p_parameter, long p_duration)
			{
				Parent = p_parent;
				MacroName = p_macroName;
				Parameter = p_parameter;
				Duration = p_duration;
			}
			public bool GetResult(ref string p_macroName, ref string p_parameter, ref long p_duration)
			{
				p_macroName = MacroName;
				p_parameter = Parameter;
				p_duration = Duration;
				return Result;
			}
		}

		/// <summary>
		/// Worker-thread entry. It catches every exception, which keeps the exception from ending
		/// the process and lets the calling thread rethrow it.
		/// </summary>
		private void OpenParameterWindow(object p_parameters)
		{
			OpenParameterWindowParams parameters = (OpenParameterWindowParams) p_parameters;
			try
			{
				parameters.Result = OpenParameterWindow(parameters.Parent, ref parameters.MacroName, ref parameters.Parameter, ref parameters.Duration);
			}
			catch(Exception ex)
			{
				parameters.Error = ex;
			}
		}
		
		public bool OpenParameterWindow(string parent, ref string macroName, ref string parameter, ref long duration)
		{
			XmlMsgOpenParamWnd msg = new XmlMsgOpenParamWnd(parent, macroName, parameter, duration);
			XmlMsgResult result = new XmlMsgOpenParamWndResult();

			// Waits up to int.MaxValue milliseconds, about 24.8 days, instead of the configured
			// default.
			WaitForResult(msg, ref result, int.MaxValue);
			XmlMsgOpenParamWndResult resultMsg = (XmlMsgOpenParamWndResult) result;
			macroName=resultMsg.GetMacroName();
			parameter=resultMsg.GetParameter();
			duration=resultMsg.GetDuration();

			return resultMsg.GetResult();
		}
		
		public ArrayList GetDialogFormat(string macroName, string parameter)
		{
			XmlMsgGetDialogFormat msg = new XmlMsgGetDialogFormat(macroName, parameter);
			XmlMsgResult result = new XmlMsgGetDialogFormatResult();

			WaitForResult(msg, ref result, 0);
			XmlMsgGetDialogFormatResult resultMsg = (XmlMsgGetDialogFormatResult)result;

			return resultMsg.GetMetaList();
		}
		
		public bool CheckDialogParam(string macroName, string parameter, ref string errorMsg)
		{
			XmlMsgCheckDialogParam msg = new XmlMsgCheckDialogParam(macroName, parameter);
			XmlMsgResult result = new XmlMsgCheckDialogParamResult();

			WaitForResult(msg, ref result, 0);
			XmlMsgCheckDialogParamResult resultMsg = (XmlMsgCheckDialogParamResult)result;
			errorMsg = resultMsg.GetErrorMsg();
			return resultMsg.GetResult();
		}

		public long GetMacroDuration(string macroName, string parameter)
		{
			XmlMsgGetExpectedMacroRuntime msg = new XmlMsgGetExpectedMacroRuntime(macroName, parameter);
			XmlMsgResult result = new XmlMsgGetExpectedMacroRuntimeResult();

			WaitForResult(msg, ref result, 0);
			XmlMsgGetExpectedMacroRuntimeResult resultMsg = (XmlMsgGetExpectedMacroRuntimeResult)result;

			return resultMsg.GetDuration();
		}
		
		public void GetProfileString(string section, string key, string Default, ref string Value)
		{
			XmlMsgGetProfileString msg = new XmlMsgGetProfileString(section, key, Default);
			XmlMsgResult result = new XmlMsgGetProfileStringResult();

			WaitForResult(msg, ref result, 0);
			XmlMsgGetProfileStringResult resultMsg = (XmlMsgGetProfileStringResult)result;
			
			Value = resultMsg.GetResult();
		}

		/// <summary>
		/// Goes through GetProfileString with the default passed as text, e.g. 5 becomes "5".
		/// Convert.ToInt32 then throws FormatException on a reply that is not a number, such as an
		/// empty string.
		/// </summary>
		public int GetProfileInt(string section, string key, int Default)
		{
			string str = "";
			GetProfileString(section, key, Default.ToString(), ref str);
			return Convert.ToInt32(str);
		}

		public bool WriteProfileString(string section, string key, string Value)
		{
			XmlMsgWriteProfileString msg = new XmlMsgWriteProfileString(section, key, Value);
			XmlMsgResult result = new XmlMsgWriteProfileStringResult();

			WaitForResult(msg, ref result, 0);
			XmlMsgWriteProfileStringResult resultMsg = (XmlMsgWriteProfileStringResult)result;

			return resultMsg.GetResult();
		}
		#endregion Miscellaneous methods

		#region Tool Availability methods
		/// <summary>
		/// The tool requests pass duration as the reply timeout in milliseconds, so a duration of 0
		/// falls back to the configured default; FinishSource alone always uses the default.
		/// </summary>
		public int Work(string robot, string obj, long duration)
		{
			XmlMsgToolWork msg = new XmlMsgToolWork(robot, obj, duration);
			XmlMsgResult result = new XmlMsgToolWorkResult();

			WaitForResult(msg, ref result, (int)duration);
			XmlMsgToolWorkResult resultMsg = (XmlMsgToolWorkResult)result;

			return resultMsg.GetResult();
		}

		public int Execute(string command, long duration)
		{
			XmlMsgToolExecute msg = new XmlMsgToolExecute(command, duration);
			XmlMsgResult result = new XmlMsgToolExecuteResult();

			WaitForResult(msg, ref result, (int)duration);
			XmlMsgToolExecuteResult resultMsg = (XmlMsgToolExecuteResult)result;

			return resultMsg.GetResult();
		}

		public int Request(string command, long duration, ref string Value)
		{
			XmlMsgToolRequest msg = new XmlMsgToolRequest(command, duration);
			XmlMsgResult result = new XmlMsgToolRequestResult();

			WaitForResult(msg, ref result, (int)duration);
			XmlMsgToolRequestResult resultMsg = (XmlMsgToolRequestResult)result;

			Value = resultMsg.GetValue();

			return resultMsg.GetResult();
		}

		// Source methods
		public int PrepareSource(string robot, string obj, long duration, string location, SPoint position)
		{
			XmlMsgToolPrepareSource msg = new XmlMsgToolPrepareSource(robot, obj, duration, location, position);
			XmlMsgResult result = new XmlMsgToolPrepareSourceResult();

			WaitForResult(msg, ref result, (int)duration);
			XmlMsgToolPrepareSourceResult resultMsg = (XmlMsgToolPrepareSourceResult)result;

			return resultMsg.GetResult();
		}

		public int FinishSource(string robot, string obj, long duration, string location, SPoint position)
		{
			XmlMsgToolFinishSource msg = new XmlMsgToolFinishSource(robot, obj, duration, location, position);
			XmlMsgResult result = new XmlMsgToolFinishSourceResult();

			WaitForResult(msg, ref result, 0);
			XmlMsgToolFinishSourceResult resultMsg = (XmlMsgToolFinishSourceResult)result;

			return resultMsg.GetResult();
		}

		// Destination methods
		public int PrepareDest(string robot, string obj, long duration, string location, SPoint position)
		{
			XmlMsgToolPrepareDest msg = new XmlMsgToolPrepareDest(robot, obj, duration, location, position);
			XmlMsgResult result = new XmlMsgToolPrepareDestResult();

			WaitForResult(msg, ref result, (int)duration);
			XmlMsgToolPrepareDestResult resultMsg = (XmlMsgToolPrepareDestResult)result;

			return resultMsg.GetResult();
		}

		public int FinishDest(string robot, string obj, long duration, string location, SPoint position)
		{
			XmlMsgToolFinishDest msg = new XmlMsgToolFinishDest(robot, obj, duration, location, position);
			XmlMsgResult result = new XmlMsgToolFinishDestResult();

			WaitForResult(msg, ref result, (int)duration);
			XmlMsgToolFinishDestResult resultMsg = (XmlMsgToolFinishDestResult)result;

			return resultMsg.GetResult();
		}

		// Wait For Ready
		public int WaitForReady(string robot, string obj, long duration)
		{
			XmlMsgToolWaitForReady msg = new XmlMsgToolWaitForReady(robot, obj, duration);
			XmlMsgResult result = new XmlMsgToolWaitForReadyResult();

			WaitForResult(msg, ref result, (int)duration);
			XmlMsgToolWaitForReadyResult resultMsg = (XmlMsgToolWaitForReadyResult)result;

			return resultMsg.GetResult();
		}
		#endregion Tool Availability methods


		#region DataFile
		/// <summary>
		/// The caller's duration serves only as the timeout and, unlike in the tool requests, is
		/// not put into the message.
		/// </summary>
		public int DFExecute(string cmdString, int duration)
		{
			XmlMsgDFExecute msg = new XmlMsgDFExecute(cmdString);
			XmlMsgResult result = new XmlMsgDFExecuteResult();

			WaitForResult(msg, ref result, duration);
			XmlMsgDFExecuteResult resultMsg = (XmlMsgDFExecuteResult)result;

			return resultMsg.GetResult();
		}
		#endregion DataFile

		/// <summary>
		/// Returns the enum member's DescriptionAttribute text, or the member's name when it has no
		/// such attribute.
		/// </summary>
		private string GetEnumStringValue(Enum value) 
		{
			FieldInfo fieldInfo = value.GetType().GetField( value.ToString()); 
			DescriptionAttribute[] attributes =
				(DescriptionAttribute[])fieldInfo.GetCustomAttributes(
				typeof(DescriptionAttribute), false); 
			if (attributes.Length > 0)  
				return attributes[0].Description; 
			else  
				return value.ToString(); 
		}
	}
}
