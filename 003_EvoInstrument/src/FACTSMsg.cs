/*
 * Wraps each incoming FACTS request in a command object that pairs a wrapped XML message with the
 * Instrument it acts on and the channel that replies go back through. Each subclass constructor
 * builds the matching XmlMsg type from the request content, and Execute carries out the request on
 * the Instrument and, for query-style requests, posts a result message built from MsgId and
 * Sender. Most overrides return true whatever the outcome; the base class, TMsgAskForRegister and
 * TMsgCreate pass the instrument's boolean back instead. A null Instrument or channel is
 * tolerated: the action is skipped and most replies then report false or an empty string. Each
 * message also owns a ContinueData, left not-done at construction, which SetContinue schedules
 * with an ID and a delay.
 */
using System;

namespace EvoInstrument
{
    using Garlario.EVOware;
    /// <summary>
	/// This class represents a synchronous message.
	/// </summary>
	public class FACTSMsg
	{
		// base class for all messages
		protected XmlMsgBase  m_XmlMsg;
		/// <summary>
		/// Request identifier, passed into every typed result message built by the overrides.
		/// </summary>
		protected long    m_MsgId;
		protected string  m_Sender;
		protected Instrument     Instr;
        /// <summary>
        /// Reply channel; when it is null, replies and the disconnect request are skipped.
        /// </summary>
        protected MCSToInstrument mcs2Instr;

        /// <summary>
        /// One per message. The constructor marks it not done without setting a time, so Continue
        /// reads as pending and NextTime() returns the default DateTime until SetContinue supplies
        /// a due time.
        /// </summary>
        private ContinueData continueData = new ContinueData();


		public FACTSMsg(long   pMsgId,
                        string pSender,
                        MCSToInstrument pMcs2Instr,
                        Instrument pInstr)
		{
			m_XmlMsg      = null;
			m_MsgId       = pMsgId;
			m_Sender      = pSender;
            mcs2Instr     = pMcs2Instr;
			Instr         = pInstr;
		     continueData.Done = false;
		}

        /// <summary>
        /// Sends an already built result and returns the channel's value. It yields 0 both when
        /// there is no channel and when the send throws, so callers cannot tell those two cases
        /// apart.
        /// </summary>
        public long PostXMLMessage(XmlMsgResult msg)
        {
            if (mcs2Instr != null)
            {
                try
                {
                    return mcs2Instr.PostXMLMessage(msg);
                }
                catch (System.Exception)
                {
                }
            }
            return 0;
        }
		public long MsgId
		{
			get
			{
				return m_MsgId;
			}
		}

		public string Sender
		{
			get
			{
				return m_Sender;
			}
		}

		/// <summary>
		/// The default path hands the message to Instr.Execute and returns its result; with no
		/// instrument the message counts as handled and true is returned.
		/// </summary>
		public virtual bool Execute() 
		{
			return ((Instr == null) || Instr.Execute(this));
		}

		/// <summary>
		/// Lets the instrument prepare for this message; it does nothing when there is no
		/// instrument.
		/// </summary>
		public virtual void PreExecute() 
		{
			if (Instr != null)
			{
				Instr.PreExecute(this);
			}
		}

		public ContinueData Continue
		{
			get
			{
				return continueData;
			}
		}

		/// <summary>
		/// Stores the ID and sets the due time to now plus the span, which also clears Done. For
		/// example, a 2-second span makes Continue.NextTime() return the moment of this call plus 2
		/// s. The returned object is the same instance exposed by Continue.
		/// </summary>
		public ContinueData SetContinue(int pID, TimeSpan time)
		{			
			continueData.ID = pID;
			continueData.NextTime(time);
			return continueData;
		}

		/// <summary>
		/// Parsing is delegated to the wrapped XML message; a message without one is left
		/// untouched.
		/// </summary>
		public void Parse()
		{
			if (m_XmlMsg != null)
			{
				m_XmlMsg.Parse();
			}
		}

		/// <summary>
		/// False when there is no wrapped XML message; otherwise the wrapper's own validity flag
		/// decides.
		/// </summary>
		public bool IsValid()
		{
			return ((m_XmlMsg != null) 
					&& m_XmlMsg.IsValid);
		}

		/// <summary>
		/// Tool messages are recognised only by the runtime type of the wrapped XML message.
		/// </summary>
		public bool IsToolMsg()
		{
			if (m_XmlMsg != null)
			{
				return ((m_XmlMsg is XmlMsgToolBase));
			}
			return false;
		}

		/// <summary>
		/// Returns an empty string instead of null when no XML message exists; GetMsgType below
		/// follows the same rule.
		/// </summary>
		public string GetMsgContent()
		{
			if (m_XmlMsg != null)
			{
				return m_XmlMsg.Content;
			}
			return "";
		}

		public string GetMsgType()
		{
			if (m_XmlMsg != null)
			{
				return m_XmlMsg.DocType;
			}
			return "";
		}


	}


	/// <summary>
	/// Message from FACTS that could not be interpreted.
	/// </summary>
	public class TMsgUnknown:FACTSMsg
	{
        public TMsgUnknown(long   pMsgId,
                           string pSender,
                           MCSToInstrument pMcs2Instr,
                           Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
		{
			// Unknown messages keep the request ID inside their XML wrapper.
			m_XmlMsg = new XmlMsgUnknown(pMsgId);
		}


		/// <summary>
		/// Answers by echoing the sender, doc type and content through the string overload of
		/// PostXMLMessage instead of a typed result object. Send failures are swallowed.
		/// </summary>
		public override bool Execute() 
		{
            if (mcs2Instr != null)
            {
                try
                {
                    mcs2Instr.PostXMLMessage(m_Sender, m_XmlMsg.DocType, m_XmlMsg.Content);
                }
                catch (System.Exception)
                {
                }
            }
			return true;
		}
	}


	/// <summary>
	/// Invalid message from FACTS.
	/// </summary>
	public class TMsgInvalid:FACTSMsg
	{
        public TMsgInvalid(long   pMsgId,
                           string pSender,
                           MCSToInstrument pMcs2Instr,
                           Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgInvalid(pMsgId);
		}


		/// <summary>
		/// Gives the same echo reply as TMsgUnknown, using the invalid-message wrapper's doc type
		/// and content.
		/// </summary>
		public override bool Execute() 
		{
            if (mcs2Instr != null)
            {
                try
                {
                    mcs2Instr.PostXMLMessage(m_Sender, m_XmlMsg.DocType, m_XmlMsg.Content);
                }
                catch (System.Exception)
                {
                }
            }
			return true;
		}
	}


	/// <summary>
	/// FACTS asks to initialize controlled module.
	/// </summary>
	public class TMsgInitialize:FACTSMsg
	{
        public TMsgInitialize(long   pMsgId,
                              string pSender,
                              MCSToInstrument pMcs2Instr,
                              Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgInitialize();
		}


		/// <summary>
		/// Initialization runs only when the INI data is valid. The reply reports IsInitialized
		/// afterwards, so a skipped or failed initialization is answered with false.
		/// </summary>
		public override bool Execute() 
		{
			if (Instr != null)
			{
				if (Instr.IsIniValid())
				{
					Instr.InitializeModule();
				}
			}

            try
            {
                // The result is built inside the try, so an exception while constructing it is
                // swallowed together with send failures.
                XmlMsgInitializeResult msg = new XmlMsgInitializeResult(MsgId, Sender, (Instr != null) && Instr.IsInitialized());
                if (mcs2Instr != null)
                {
                    mcs2Instr.PostXMLMessage(msg);
                }
            }
            catch (System.Exception)
            {
            }
			return true;
		}
	}


	/// <summary>
	/// FACTS asks if controlled module is initialized.
	/// </summary>
	public class TMsgIsInitialized:FACTSMsg
	{
        public TMsgIsInitialized(long   pMsgId,
                                 string pSender,
                                 MCSToInstrument pMcs2Instr,
                                 Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
        {
            m_XmlMsg = new XmlMsgIsInitialized();
        }


		public override bool Execute() 
		{
			// Unlike TMsgInitialize, this check also requires valid INI data, so an initialized
			// module with invalid INI reports false. The result is built outside the try, so
			// exceptions from building it reach the caller.
			XmlMsgIsInitializedResult msg = new XmlMsgIsInitializedResult(MsgId, Sender, ((Instr != null) && Instr.IsIniValid() && Instr.IsInitialized()));
            try
            {
                if (mcs2Instr != null)
                {
                    mcs2Instr.PostXMLMessage(msg);
                }
            }
            catch (System.Exception)
            {
            }
			return true;
		}
	}


	/// <summary>
	/// FACTS asks to shutdown controlled module.
	/// </summary>
	public class TMsgShutdown:FACTSMsg
	{
        public TMsgShutdown(long   pMsgId,
                            string pSender,
                            string pContent,
                            MCSToInstrument pMcs2Instr,
                            Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgShutdown(pContent);
		}


		public override bool Execute() 
		{
			// Shutdown is attempted whenever an instrument exists; the reply reflects IsShutdown
			// afterwards, not the return of the call.
			if (Instr != null)
			{
				Instr.ShutdownModule();
			}

			XmlMsgShutdownResult msg = new XmlMsgShutdownResult(MsgId, Sender, (Instr != null) && Instr.IsShutdown());
            try
            {
                if (mcs2Instr != null)
                {
                    mcs2Instr.PostXMLMessage(msg);
                }
            }
            catch (System.Exception)
            {
            }
			return true;
		}
	}


	/// <summary>
	/// FACTS asks if controlled module is shutdown.
	/// </summary>
	public class TMsgIsShutdown:FACTSMsg
	{
        public TMsgIsShutdown(long   pMsgId,
                              string pSender,
                              MCSToInstrument pMcs2Instr,
                              Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
        {
            m_XmlMsg = new XmlMsgIsShutdown();
        }


		public override bool Execute() 
		{
			XmlMsgIsShutdownResult msg = new XmlMsgIsShutdownResult(MsgId, Sender, (Instr != null) && Instr.IsShutdown());
            try
            {
                if (mcs2Instr != null)
                {
                    mcs2Instr.PostXMLMessage(msg);
                }
            }
            catch (System.Exception)
            {
            }
			return true;
		}
	}


	/// <summary>
	/// FACTS asks to halt the current macro.
	/// </summary>
	public class TMsgHaltMacro:FACTSMsg
	{
        public TMsgHaltMacro(long   pMsgId,
                             string pSender,
                             string pContent,
                             MCSToInstrument pMcs2Instr,
                             Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgHaltMacro(pContent);
		}


		public override bool Execute() 
		{
			// Triggers an emergency stop and returns without posting any reply.
			if (Instr != null)
			{
				Instr.EmergencyStop();
			}
			return true;
		}
	}


	/// <summary>
	/// FACTS is in time out condition.
	/// </summary>
	public class TMsgTimeout:FACTSMsg
	{
        public TMsgTimeout(long   pMsgId,
                           string pSender,
                           string pContent,
                           MCSToInstrument pMcs2Instr,
                           Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgTimeout(pContent);
		}


		public override bool Execute() 
		{
			// Forwards the timeout to the instrument; no reply is posted.
			if (Instr != null)
			{
				Instr.Timeout();
			}
			return true;
		}
	}


	/// <summary>
	/// FACTS asks to execute a macro in the module.
	/// </summary>
	public class TMsgExecuteMacro:FACTSMsg
	{
        public TMsgExecuteMacro(long   pMsgId,
                                string pSender,
                                string pContent,
                                MCSToInstrument pMcs2Instr,
                                Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
        {
            m_XmlMsg = new XmlMsgExecuteMacro(pContent);
        }


		public override bool Execute() 
		{
			// The cast holds because the constructor stores an XmlMsgExecuteMacro in m_XmlMsg.
			XmlMsgExecuteMacro execMsg = (XmlMsgExecuteMacro)m_XmlMsg;
			if (Instr != null)
			{
				// Any exception from macro execution becomes a fatal feedback, a report-file entry
				// and a protocol message, in that order, and the request still returns true.
				try
				{
                    Instr.ExecuteMacro(this, execMsg.ExeData, execMsg.Duration, 
                                                execMsg.ProcessName, 
                                                execMsg.ProcessID,
                                                execMsg.MacroID);
				}
                catch(System.Exception ex)
                {
                    // Close open feedback thread
                    Instr.SendFeedback(this,
                        execMsg.ExeData.PID, 
                        FBState.FB_Fatal_Error);
                    // print to report file
                    Instr.WriteToReportFile(ex.ToString());
                    // The protocol entry carries the macro's first parameter, or an empty string
                    // when the macro has none.
                    string param1 = "";
                    if (execMsg.ExeData.Parameters.Length > 0)
                    {
                        param1 = execMsg.ExeData.Parameters[0];
                    }
                    // Send protocol
                    Instr.SendProtocol(Instr.ModuleName,
                                        execMsg.ExeData.Macro,
                                        param1, 
                                        "An internal error has occured: " + ex.Message, 
                                        ErrorState.ERROR_FATAL_EXECUTION,
                                        execMsg.ProcessName,
                                        execMsg.ProcessID,
                                        execMsg.MacroID);
                }
			}
			return true;
		}

	}


	/// <summary>
	/// FACTS asks to execute a macro in the module.
	/// </summary>
	public class TMsgExecuteIt:FACTSMsg
	{
        public TMsgExecuteIt(long   pMsgId,
                             string pSender,
                             string pContent,
                             MCSToInstrument pMcs2Instr,
                             Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
        {
            m_XmlMsg = new XmlMsgExecuteIt(pContent);
        }


		public override bool Execute() 
		{
			XmlMsgExecuteIt execMsg = (XmlMsgExecuteIt)m_XmlMsg;
			if (Instr != null)
			{
                // Runs the macro like TMsgExecuteMacro, but with an empty process name, process ID
                // 0 and an empty macro ID. It has no exception handling, so failures propagate to
                // the caller of Execute.
                Instr.ExecuteMacro(this, execMsg.ExeData, execMsg.Duration, 
                    "", 0, "");
			}
			return true;
		}

	}


	/// <summary>
	/// FACTS asks to disconnect.
	/// </summary>
	public class TMsgAskForDisconnect:FACTSMsg
	{
        public TMsgAskForDisconnect(long   pMsgId,
                                    string pSender,
                                    string pContent,
                                    MCSToInstrument pMcs2Instr,
                                    Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgAskForDisconnect(pContent);
		}


		public override bool Execute() 
		{
            if (mcs2Instr != null)
            {
                // Disconnects the channel directly; no reply is sent.
                mcs2Instr.Disconnect();
            }
			return true;
		}
	}


	/// <summary>
	/// FACTS asks to register.
	/// </summary>
	public class TMsgAskForRegister:FACTSMsg
	{
        public TMsgAskForRegister(long   pMsgId,
                                  string pSender,
                                    MCSToInstrument pMcs2Instr,
                                  Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
        {
            m_XmlMsg = new XmlMsgAskForRegister();
        }


		public override bool Execute() 
		{
			// Returns the instrument's registration result, so a failure is visible to the caller;
			// the result is true when there is no instrument.
			return (Instr == null) || Instr.RegisterResources();
		}

	}


	/// <summary>
	/// FACTS asks to read a key from one section in the profile file
	/// </summary>
	public class TMsgGetProfileString:FACTSMsg
	{
        public TMsgGetProfileString(long   pMsgId,
                                    string pSender,
                                    string pContent,
                                    MCSToInstrument pMcs2Instr,
                                    Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgGetProfileString(pContent);
		}


		public override bool Execute() 
		{			
			XmlMsgGetProfileString execMsg = (XmlMsgGetProfileString)m_XmlMsg;
			// Starts empty, so the reply carries an empty string when there is no instrument;
			// otherwise GetProfileString fills it through the ref parameter.
			string pRetStr = "";
			if (Instr != null)
			{
				Instr.GetProfileString(execMsg.GetSection(), execMsg.GetKey(), execMsg.GetDefault(), ref pRetStr);
			}
			try
			{
				XmlMsgGetProfileStringResult msg = new XmlMsgGetProfileStringResult(MsgId, 
						Sender, 
						pRetStr);
                if (mcs2Instr != null)
                {
                    mcs2Instr.PostXMLMessage(msg);
                }
			}
            catch (System.Exception)
            {
            }
			return true;
		}
	}


	/// <summary>
	/// FACTS asks to write a key to one section in the profile file
	/// </summary>
	public class TMsgWriteProfileString:FACTSMsg
	{
        public TMsgWriteProfileString(long   pMsgId,
                                      string pSender,
                                      string pContent,
                                      MCSToInstrument pMcs2Instr,
                                      Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
        {
            m_XmlMsg = new XmlMsgWriteProfileString(pContent);
        }


		public override bool Execute() 
		{
			XmlMsgWriteProfileString execMsg = (XmlMsgWriteProfileString)m_XmlMsg;
			bool pRetVal = false;
			if (Instr != null)
			{
				// The reply reports false when there is no instrument and the instrument's write
				// result otherwise.
				pRetVal = Instr.WriteProfileString(execMsg.GetSection(), execMsg.GetKey(), execMsg.GetValue());
			}
			try
			{
				XmlMsgWriteProfileStringResult msg = new XmlMsgWriteProfileStringResult(MsgId, 
					Sender, 
					pRetVal);
                if (mcs2Instr != null)
                {
                    mcs2Instr.PostXMLMessage(msg);
                }
			}
            catch (System.Exception)
            {
            }

			return true;
		}
	}


	/// <summary>
	/// FACTS asks to read whole profile file.
	/// </summary>
	public class TMsgReadConfiguration:FACTSMsg
	{
        public TMsgReadConfiguration(long   pMsgId,
                                     string pSender,
                                     string pContent,
                                    MCSToInstrument pMcs2Instr,
                                     Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgReadConfiguration(pContent);
		}


		public override bool Execute() 
		{
			// Without an instrument, nothing is read and no reply is posted.
			if (Instr != null)
			{
				string fileContent = "";
				bool retVal;

				try
				{
					using (System.IO.StreamReader sr = new System.IO.StreamReader(Instr.GetIniFileName()))
					{
						string line;
						// Each line is re-terminated with a bare \n, so a file with lines a and b
						// yields "a\nb\n" whatever line endings it had on disk.
						while ((line = sr.ReadLine()) != null)
						{
							fileContent += line + "\n";
						}
					}
					retVal = true;
				}
				catch(System.Exception)
				{
					// On a read error the reply reports false. Any lines read before the failure
					// stay in fileContent and are sent with it.
					retVal = false;	
				}

				XmlMsgReadConfigurationResult msg = new XmlMsgReadConfigurationResult(MsgId,Sender,
					retVal,
					fileContent);
                try
                {
                    if (mcs2Instr != null)
                    {
                        mcs2Instr.PostXMLMessage(msg);
                    }
                }
                catch (System.Exception)
                {
                }

			}
			return true;
		}
	}


	/// <summary>
	/// FACTS asks to write whole profile file.
	/// </summary>
	public class TMsgWriteConfiguration:FACTSMsg
	{
        public TMsgWriteConfiguration(long   pMsgId,
                                      string pSender,
                                      string pContent,
                                      MCSToInstrument pMcs2Instr,
                                      Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
        {
            // The content is assigned after construction instead of being passed to the
            // constructor.
            m_XmlMsg = new XmlMsgWriteConfiguration();
            m_XmlMsg.Content = pContent;
        }


		public override bool Execute() 
		{
			XmlMsgWriteConfiguration execMsg = (XmlMsgWriteConfiguration)m_XmlMsg;

			if (Instr != null)
			{
				bool retVal = false;
				string errMsg = "";
				System.IO.StreamWriter sw;

				try
				{ 
					// CreateText overwrites the INI file. A failure to open it lands in the outer
					// catch, which formats its own message key with the file name and exception
					// text.
					sw = System.IO.File.CreateText(Instr.GetIniFileName());
					try
					{
					    // Incoming \n separators are converted to the platform newline, so "a\nb"
					    // is written as a and b separated by the host's line ending.
					    sw.Write(execMsg.GetFileContent().Replace("\n", System.Environment.NewLine));
						retVal = true;
					}
					catch(System.Exception ex)
					{
						errMsg = string.Format(Instrument.resManager.GetString("ERR_MsgInstrument5"),
							Instr.GetIniFileName(), 
							ex.Message);
					}

					sw.Close();
				}
				catch(System.Exception ex)
				{
					errMsg = string.Format(Instrument.resManager.GetString("ERR_MsgInstrument4"), 
						Instr.GetIniFileName(), 
						ex.Message); 
				}

				// After a successful write, retVal is true. A failure to open or to write leaves
				// it false, with errMsg formatted from the file name and the exception message.
				XmlMsgWriteConfigurationResult msg = new XmlMsgWriteConfigurationResult(MsgId, 
					Sender, 
					retVal,
					errMsg);
                try
                {
                    if (mcs2Instr != null)
                    {
                        mcs2Instr.PostXMLMessage(msg);
                    }
                }
                catch (System.Exception)
                {
                }
			}

			return true; 
		}
	}

	/// <summary>
	/// FACTS asks module to start create
	/// </summary>
	public class TMsgCreate:FACTSMsg
	{
        public TMsgCreate(long   pMsgId,
                          string pSender,
                          MCSToInstrument pMcs2Instr,
                          Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgCreate();
		}


		public override bool Execute() 
		{
			// Passes the instrument's Create result back as the Execute result; the result is true
			// when there is no instrument.
			return (Instr == null) || Instr.Create();
		}


	}


	/// <summary>
	/// FACTS asks module to reload INI file variables
	/// </summary>
	public class TMsgLoadINIVars:FACTSMsg
	{
        public TMsgLoadINIVars(long   pMsgId,
                               string pSender,
                               MCSToInstrument pMcs2Instr,
                               Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgLoadINIVars();
		}


		public override bool Execute() 
		{
			bool bretVal = false;
			if (Instr != null)
			{
				// The reply reports the reload result, or false when there is no instrument.
				bretVal = Instr.LoadINIVars();
			}

			try
			{
	            XmlMsgLoadINIVarsResult msg = 
	                new XmlMsgLoadINIVarsResult(MsgId, Sender, bretVal);
                if (mcs2Instr != null)
                {
                    mcs2Instr.PostXMLMessage(msg);
                }
            }
            catch (System.Exception)
            {
            }
			return true;
		}
	}


	/// <summary>
	/// FACTS asks to log a user on
	/// </summary>
	public class TMsgUserLogon:FACTSMsg
	{
        public TMsgUserLogon(long   pMsgId,
                             string pSender,
                             string pContent,
                             MCSToInstrument pMcs2Instr,
                             Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
		{
			m_XmlMsg = new XmlMsgUserLogon(pContent);
		}


		public override bool Execute() 
		{
			XmlMsgUserLogon execMsg = (XmlMsgUserLogon)m_XmlMsg;
			if (Instr != null)
			{
				// Credentials from the parsed message go to the instrument, whose return value is
				// not used; no reply is posted.
				Instr.UserLogon(execMsg.UserName, execMsg.PassWord);
			}
			return true;
		}
	}


	/// <summary>
	/// FACTS wants to know if macro requires parameter window
	/// </summary>
	public class TMsgNeedParamWnd:FACTSMsg
	{
        public TMsgNeedParamWnd(long   pMsgId,
                                string pSender,
                                string pContent,
                                MCSToInstrument pMcs2Instr,
                                Instrument pInstr) :
            base(pMsgId, pSender, pMcs2Instr, pInstr)
        {
            m_XmlMsg = new XmlMsgNeedParamWnd();
			m_XmlMsg.Content = pContent;

        }


		public override bool Execute() 
		{
			XmlMsgNeedParamWnd execMsg = (XmlMsgNeedParamWnd)m_XmlMsg;
			bool bretVal = false;
			bool isScriptMacro = false;
			if (Instr != null)
			{
				string macro = execMsg.GetMacro();
                // Looks up the macro's index in the instrument's macro list and passes it, with
                // the name, to both checks.
                int macroIndex = Instr.GetAllMacros().GetMacroIndex(macro);
				bretVal = Instr.NeedParamWnd(macro, macroIndex);
				// Script-macro status is queried only when a parameter window is needed, so the
				// reply's second flag is always false whenever the first is false.
				if (bretVal == true)
				{
					isScriptMacro = Instr.IsScriptMacro(macro, macroIndex);
				}
			}
			
			try
			{
				XmlMsgNeedParamWndResult msg = 
						new XmlMsgNeedParamWndResult(MsgId, Sender, bretVal, isScriptMacro);
                if (mcs2Instr != null)
                {
                    mcs2Instr.PostXMLMessage(msg);
                }
			}
            catch (System.Exception)
            {
            }
        return true;
		}
	}

}
