/*
 * Acts as a COM-visible EVOware instrument driver with one script macro, SendNotification, which
 * it turns into a TELDARA message. Building the driver sets the log level and thread culture, then
 * starts a background thread that creates and starts the shared EVOAdapter. At design time
 * OpenParameterWindow decodes the Base64 macro parameter, lets the user edit it in a dialog and
 * encodes it again. At run time ExecuteMacro derives a script id and calls
 * ExecuteSendNotificationMacro, which decodes the same format, fills in ~variables~, finds the
 * related job and hands the message on. Both paths write the recipient, text, severity and channel
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EvoInstrument;
using System.ServiceModel.Description;
using System.ServiceModel;
using System.Collections;
using System.Configuration;
using System.Windows.Forms;
using System.Threading;
using Garlario.MCS.Contract.Message;
using Message = Garlario.TELDARA.SystemAdapter.Message;
using Garlario.ErrorHandling;
using Garlario.TELDARA.SystemAdapter;
using Garlario.NamedPipe;
using Garlario.LoggerWrapper;

namespace Garlario.TELDARA.EVOwareAdapter
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("EB301B6A-9DDD-49ac-B9D8-9DD85EF48860")]
    [System.Runtime.InteropServices.ProgId("Garlario.TELDARA.EVOwareAdapter")]
    public class Driver : Instrument
    {
        #region Members

        /// <summary>
        /// Only the background worker thread assigns this. The notification macro reads it for the
        /// current user and for jobs, and it stays null until that thread has created it.
        /// </summary>
        static EVOAdapter _evoAdpt;

        #endregion

        #region Constructors and Destructors

        public Driver()
        {
            // Any exception during setup is logged instead of thrown, so the driver object is
            // still created if logging, culture or the thread start fails.
            try
            {
                Application.EnableVisualStyles();

                #region Logging

                Log.ChannelName = "Garlario/EVOware/TELDARA/TELDARA Driver";
                Log.UserName = CurrentUserName;

                try
                {
                    // Reads the level key of the LogLevel config section. A missing section or key
                    // throws, and the catch below then sets Debug level.
                    Hashtable result = (Hashtable)ConfigurationSettings.GetConfig("LogLevel");
                    // The value is upper-cased first, so the match ignores case: "warning" becomes
                    // "WARNING" and selects Warning.
                    string lvlStr = result["level"].ToString().ToUpper();
                    switch (lvlStr)
                    {

                        case "DEBUG":
                            Log.LogLevel = Log.SeverityLevel.Debug;
                            break;

                        case "INFO":
                            Log.LogLevel = Log.SeverityLevel.Info;
                            break;

                        case "WARNING":
                            Log.LogLevel = Log.SeverityLevel.Warning;
                            break;

                        case "ERROR":
                            Log.LogLevel = Log.SeverityLevel.Error;
                            break;

                        default:
                            Log.LogLevel = Log.SeverityLevel.Fatal;
                            break;
                    }
                    Log.LogInfo("Log level from config file:" + lvlStr);
                }
                catch (Exception e)
                {
                    //Default when not configured in App.Config
                    Log.LogLevel = Log.SeverityLevel.Debug;
                    Log.LogWarn("Failed to read log level from config file", e);
                }

                Log.LogInfo("Logging starts");
                #endregion

                // Takes EVOware's UI culture string so this thread formats and localises as
                // EVOware does. ExecuteMacro repeats this for the thread that calls it.
                string CurrentCulture = Garlario.Utilities.Misc.EvowareBroker.GetInstance().EvowareCurrentUICulture;
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(CurrentCulture);
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(CurrentCulture);

                // Both lists start empty so they are non-null before any parameter has been
                // parsed.
                _recipients = new List<string>();
                _channels = new List<string>();

                // Adapter setup runs on a background thread so the constructor returns without
                // waiting. IsBackground lets the process exit without joining this thread.
                Thread teldaraBackgroundThread = new Thread(new ThreadStart(TeldaraBackgroundWorkerThreadProc));
                teldaraBackgroundThread.Name = "TELDARA EVOware Adapter Background Worker";
                teldaraBackgroundThread.IsBackground = true;
                teldaraBackgroundThread.Start();


            }
            catch (Exception e)
            {
                Log.LogError("Exception in driver constructor:", e);
            }

        }

        /// <summary>
        /// Stops the WCF server through a static call when the garbage collector finalizes a driver
        /// instance.
        /// </summary>
        ~Driver()
        {
            EVOAdapter.StopWCFServer();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Creates, initialises and starts the shared adapter in that order. If InitEVOAdapter or
        /// Start throws, the error is logged and _evoAdpt is already assigned but not fully
        /// started.
        /// </summary>
        public static void TeldaraBackgroundWorkerThreadProc()
        {
            try
            {
                _evoAdpt = new EVOAdapter();
                _evoAdpt.InitEVOAdapter();
                _evoAdpt.Start();
            }
            catch (Exception e)
            {
                Log.LogError("TeldaraBackgroundWorkerThreadProc:", e);
            }

        }
        #endregion

        #region private methods

        #region send notification

        /// <summary>
        /// Parsed macro fields shared by OpenParameterWindow and ExecuteSendNotificationMacro. Each
        /// call replaces them, so they hold whatever was parsed last.
        /// </summary>
        List<string> _recipients;
        List<string> _channels;

        string _messageText = String.Empty;
        string _severity = String.Empty;

        /// <summary>
        /// Decodes a Base64 UTF-8 parameter of the form recipients*text*severity*channels, with '#'
        /// between recipients and between channels; "R1#R2*Run done*Information*EMAIL" gives two
        /// recipients and one channel. It fills in ~variables~, builds a TELDARAMessage and passes
        /// it to WCFEventHost.MessageHandler. Bad Base64 or a wrong field count throws to
        /// ExecuteMacro. Errors after parsing are only logged, and the method then returns true.
        /// </summary>
        private bool ExecuteSendNotificationMacro(string parameter, int pProcessId, int pScriptId)
        {
            Log.LogDebug("ExecuteSendNotificationMacro:" + parameter + ", " + pProcessId);

            const char delimiter = '*';
            const char recipientDelimiter = '#';
            const char channelNameDelimiter = '#';

            //receive and convert parameter
            byte[] tmpBytes = Convert.FromBase64String(parameter);
            string paraString = Encoding.UTF8.GetString(tmpBytes);
            string[] separatedParams = paraString.Split(delimiter);

            // Text containing '*' splits into more than four parts and is rejected here, as is a
            // parameter with fewer fields.
            if (separatedParams.Length != 4)
            {
                throw new ApplicationException("Wrong number of parameters for macro."); 
            }

            //Parameter 0: recipients
            string[] recipientsArray = separatedParams[0].Split(recipientDelimiter);
            _recipients = new List<string>();
            foreach (string s in recipientsArray)
            {
                _recipients.Add(s);
            }

            //Parameter 1: messageText
            _messageText = separatedParams[1];

            //Variable Replacement
            char varDelim = '~';
            try
            {
                // Replaces ~name~ pairs one at a time, left to right. For "Run ~A~ done" with A =
                // 5, the result is "Run 5 done". The loop stops at the first unmatched '~', an
                // empty value or a pipe error, so later variables stay unreplaced. A '~' at index
                // 0 is also seen as a start.
                while (true)
                {
                    int start = _messageText.IndexOf(varDelim);
                    if (start >= 0)
                    {
                        int next = _messageText.IndexOf(varDelim, start + 1);
                        if (next > 0)
                        {
                            int varCallLength = next - start + 1;
                            //variable found: get string
                            string varcall = _messageText.Substring(start, varCallLength);
                            Log.LogDebug(String.Format("Variable found:{0}", varcall));
                            // Strips every '~', leaving the bare name to look up in the script
                            // given by pScriptId.
                            string varname = varcall.Replace("~", string.Empty);
                            string varvalue = string.Empty;
                            bool ret = EVOwareNamedPipeWrapper.GetScriptVariable(varname, out varvalue, pScriptId);
                            if (ret != false)
                            {
                                if (varvalue != string.Empty)
                                {
                                    // Replace swaps every copy of the same ~name~ pair, so a
                                    // variable used twice is looked up once.
                                    _messageText = _messageText.Replace(varcall, varvalue);
                                    Log.LogDebug(String.Format("Variable replaced:{0}, value:{1}", varcall, varvalue));
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                Log.LogError("Pipe Command returned error");
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Replacements made before the failure are kept, and the message is still sent.
                Log.LogError("Error in Variable replacement:", ex);
            }


            //Parameter 2: severity
            _severity = separatedParams[2];

            //Parameter 3: ChannelNames
            string[] channelNameArray = separatedParams[3].Split(channelNameDelimiter);

            _channels = new List<string>();

            _channels.AddRange(channelNameArray);

            try
            {
                Message msg = new TELDARAMessage();

                ((TELDARAMessage)msg).ChannelNames = _channels.ToArray();

                // "Current Operator" is a placeholder. It is removed, and the user name the
                // adapter reports is added only if it is non-empty and not already listed.
                if (_recipients.Contains("Current Operator"))
                {
                    _recipients.Remove("Current Operator");
                    string tmpUser = _evoAdpt.GetCurrentUserName();
                    if ((tmpUser != string.Empty) && (!_recipients.Contains(tmpUser)))
                    {
                        _recipients.Add(tmpUser);
                    }
                }
                string loggingString = string.Empty;
                foreach (string recipient in _recipients)
                {
                    loggingString = loggingString + recipient + ", ";
                }
                Log.LogDebug("Recipients:" + loggingString);
                ((TELDARAMessage)msg).RecipientUserNames = _recipients.ToArray();
                // The severity text must match a SeverityType member name exactly, since
                // ignoreCase is false. Otherwise Enum.Parse throws and the message is not sent,
                // though the method still returns true.
                Message.SeverityType tmpSeverityType = (Message.SeverityType)Enum.Parse(typeof(Message.SeverityType), _severity, false);
                msg.Severity = tmpSeverityType;

                msg.MessageType = Message.EventType.Message;

                Log.LogDebug("Find related job to message:" + pProcessId);
                //See if TELDARA already knows the ProcessId
                if (pProcessId > 0)
                {
                    // Makes up to 10 attempts, about one second apart. Each attempt looks up the
                    // process id as a job id first and falls back to any running job. After about
                    // ten seconds the message goes out with RelatedJob possibly still null.
                    for (int i = 0; i < 10; ++i)
                    {
                        msg.RelatedJob = _evoAdpt.GetJob(pProcessId.ToString());
                        if (msg.RelatedJob == null)
                        {
                            msg.RelatedJob = _evoAdpt.GetRunningJob();
                        }
                        if (msg.RelatedJob != null)
                        {
                            break;
                        }
                        Log.LogDebug("Waiting for begin run MCS message to create job with id:" + pProcessId + ", iteration:" + i);
                        System.Threading.Thread.Sleep(1000); //Wait for bein/end messages
                    }
                    if (msg.RelatedJob != null)
                    {
                        Log.LogDebug("Job found:" + msg.RelatedJob.Id + ", " + msg.RelatedJob.Name);
                    }
                }
                else
                {
                    // Without a positive process id only the running job is used, with no waiting.
                    msg.RelatedJob = _evoAdpt.GetRunningJob();
                }

                msg.TimeStamp = DateTime.Now;

                msg.Content = _messageText;

                //raise message event to be displayed in GUI & tell observers
                MessageEventArgs messageEventArgs = new MessageEventArgs();
                messageEventArgs.Content = msg;

                WCFEventHost.MessageHandler(this, messageEventArgs);

            }
            catch (Exception e)
            {
                Log.LogError("Failed to raise newMessage event", e);
            }
            return true;
        }
        #endregion

        #endregion

        #region Instrument Implementation

        /// <summary>
        /// ExecuteMacro matches a macro by checking that its name ends with this member's name.
        /// </summary>
        public enum Macros
        {
            SendNotification,
        };

        public override InstrumentType GetInstrumentType()
        {
            return InstrumentType.IT_OTHER;
        }

        public override bool LoadINIVars()
        {
            base.LoadINIVars();
            return true;
        }

        public override void InitializeModule()
        {
            base.InitializeModule();
        }

        public override bool IsInitialized()
        {
            return base.IsInitialized();
        }

        public override void ShutdownModule()
        {
            base.ShutdownModule();
        }

        public override bool IsShutdown()
        {
            return base.IsShutdown();

        }

        /// <summary>
        /// Reports the outcome to EVOware through SendFeedback and returns 0. A macro whose name
        /// does not end in SendNotification does no work and is reported as FB_OK_AND_COMPLETED.
        /// </summary>
        public override int ExecuteMacro(EvoInstrument.FACTSMsg msg, EvoInstrument.ExecutionData pExecutionData, int pDuration, String pProcessName, int pProcessId, String pMacroId)
        {
            Log.LogDebug("ExecuteMacro");

            // Points the shared protocol sender at this driver so SendInformation has an
            // instrument to send through.
            FactsProtocolSender.Instance.Driver = this;

            String CurrentCulture = Garlario.Utilities.Misc.EvowareBroker.GetInstance().EvowareCurrentUICulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(CurrentCulture);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(CurrentCulture);

            int tmpScriptId = 0;
            // Derives the script id from PID: PID 64535 gives 0 and PID 65534 gives 999. Any
            // result outside 0 to 999 leaves the id at 0.
            int tmpIntId = pExecutionData.PID - 64534 - 1;
            if ((tmpIntId >= 0) && (tmpIntId < 1000))
            {
                tmpScriptId = tmpIntId;
            }

            Log.LogDebug("Using scriptId " + tmpScriptId);

            try
            {
                bool bRet = true;
                bool sendError = true;

                FactsProtocolSender.Instance.SendError = sendError;

                if (bRet)
                {
                    if (pExecutionData.Macro.EndsWith(Macros.SendNotification.ToString()))
                    {
                        // PID serves as the process id for the job lookup, and the derived id
                        // serves for the variable lookup.
                        bRet = ExecuteSendNotificationMacro(pExecutionData.ParameterString, pExecutionData.PID, tmpScriptId);
                    }

                    if (bRet)
                    {
                        SendFeedback(msg, pExecutionData.PID, FBState.FB_OK_AND_COMPLETED);
                    }
                    else
                    {
                        SendFeedback(msg, pExecutionData.PID, FBState.FB_OK_WITH_ERROR);
                    }
                }
                else
                {
                    SendFeedback(msg, pExecutionData.PID, FBState.FB_ERROR_AND_COMPLETED);
                }

            }
            catch (Exception e)
            {
                // Parse failures from the macro, such as bad Base64 or a wrong field count, end
                // here as FB_ERROR_AND_COMPLETED.
                SendFeedback(msg, pExecutionData.PID, FBState.FB_ERROR_AND_COMPLETED);
                Log.LogError("Failed to ExecuteMacro:", e);
            }

            return 0;
        }

        public override void EmergencyStop()
        {
            base.EmergencyStop();
        }

        public override void Timeout()
        {
            base.Timeout();
        }

        public override bool IsScriptMacro(String macroName, Int32 idx)
        {
            return true;
        }

        /// <summary>
        /// Returns true for every macro, but OpenParameterWindow shows its dialog only for index 0.
        /// </summary>
        public override bool NeedParamWnd(String macroName, Int32 idx)
        {
            return true;
        }

        /// <summary>
        /// Edits the SendNotification parameter in place. It decodes an existing Base64 value or
        /// starts from defaults, then shows SendNotificationParameterForm. On OK it rebuilds the
        /// recipients*text*severity*channels string and Base64-encodes it back into parameter. It
        /// returns true only when idx is 0 and the dialog ends with OK. In every other case
        /// parameter is left unchanged.
        /// </summary>
        public override bool OpenParameterWindow(System.Windows.Forms.IWin32Window parent, ref String macroName, Int32 idx, ref String parameter, ref Int64 duration)
        {
            try
            {
                const char delimiter = '*';
                const char recipientDelimiter = '#';
                const char channelNameDelimiter = '#';

                // An empty parameter means a new macro, so defaults apply: no recipients, empty
                // text, Information severity and the EMAIL channel.
                if (parameter.Length > 0)
                {
                    //receive and convert parameter
                    byte[] tmpBytes = Convert.FromBase64String(parameter);
                    string paraString = Encoding.UTF8.GetString(tmpBytes);
                    string[] separatedParams = paraString.Split(delimiter);

                    if (separatedParams.Length != 4)
                    {
                        throw new ApplicationException("Wrong number of parameters for macro.");
                    }

                    //Parameter 0: recipients
                    string[] recipientsArray = separatedParams[0].Split(recipientDelimiter);
                    _recipients = new List<string>();
                    foreach (string s in recipientsArray)
                    {
                        _recipients.Add(s);
                    }

                    //Parameter 1: messageText
                    _messageText = separatedParams[1];

                    //Parameter 2: severity
                    _severity = separatedParams[2];

                    //Parameter 3: ChannelNames
                    string[] channelNameArray = separatedParams[3].Split(channelNameDelimiter);
                    _channels = new List<string>();
                    foreach (string s in channelNameArray)
                    {
                        _channels.Add(s);
                    }
                }
                else
                {
                    _recipients = new List<string>();
                    _messageText = String.Empty;
                    _severity = "Information";
                    _channels = new List<string>();
                    _channels.Add("EMAIL");
                }
                bool retVal = false;
                if (idx == 0)
                {
                    // The dialog offers only the channels the event host reports.
                    List<string> availableChannels = new List<string>();
                    availableChannels = WCFEventHost.GetAvailableChannels();
                    foreach (String channelName in availableChannels)
                    {
                        Log.LogDebug("channelName: " + channelName);
                    }

                    SendNotificationParameterForm paramWindow = new SendNotificationParameterForm(_recipients, _channels, availableChannels);

                    paramWindow.MessageText = _messageText;
                    paramWindow.Severity = _severity;

                    if (paramWindow.ShowDialog(parent) == System.Windows.Forms.DialogResult.OK)
                    {
                        //Create string with selected parameters
                        _recipients = paramWindow.Recipients;
                        _messageText = paramWindow.MessageText;
                        _severity = paramWindow.Severity;
                        _channels = paramWindow.ChannelNames;

                        retVal = true;
                        string paraString = string.Empty;
                        foreach (string recipient in _recipients)
                        {
                            // Separators go only between items, so recipients R1 and R2 become
                            // "R1#R2" with no trailing '#'.
                            if (paraString.Length > 0)
                            {
                                paraString += recipientDelimiter;
                            }
                            paraString += recipient;
                        }
                        // The '*' separators are added even when a field is empty, so the result
                        // has the four fields ExecuteSendNotificationMacro expects unless the text
                        // itself contains '*'.
                        paraString += delimiter + _messageText;
                        paraString += delimiter + _severity;
                        string tmpChannelString = string.Empty;
                        foreach (string channel in _channels)
                        {
                            if (tmpChannelString.Length > 0)
                            {
                                tmpChannelString += channelNameDelimiter;
                            }
                            tmpChannelString += channel;
                        }
                        paraString += delimiter + tmpChannelString;

                        // convert string to byte array
                        byte[] contentBytes = System.Text.Encoding.UTF8.GetBytes(paraString);

                        // convert byte array to Base64 string
                        parameter = Convert.ToBase64String(contentBytes, 0, contentBytes.Length);
                    }
                }
                return retVal;
            }
            catch (Exception e)
            {
                // Bad Base64 or a wrong field count in an existing parameter ends up here, and the
                // dialog is not shown.
                Log.LogError("Error during OpenParameterWindow", e);
                return false;
            }
        }
        #endregion
    }
}
