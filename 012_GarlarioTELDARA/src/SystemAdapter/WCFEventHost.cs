/*
 * Receives run, protocol, comment and error-dialog messages from the MCS message bus and
 * republishes them as Message, Run and Job objects to a client connected through a duplex WCF
 * callback. StartWCFServer opens the service host, and each client session constructs an instance
 * whose constructor subscribes the bus handlers once per process. SubscribeEvents then stores the
 * calling client's callback channel. The bus handlers build frontend objects and pass them to the
 * static MessageHandler, RunHandler and JobHandler, which publish through that callback under one
 * shared lock, or log a warning while no client has subscribed. Prompt IDs, subscriptions and the
 * callback are static and shared across sessions.
 */
namespace Garlario.TELDARA.SystemAdapter
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.ServiceModel;
    using EVOApiErrorMsg;
    using Garlario.TELDARA.EvoSystemAdapter;
    using Garlario.TELDARA.EVOwareAdapter;
    using Garlario.LoggerWrapper;
    using Garlario.MCS;
    using Garlario.MCS.CommonMessages;
    using Garlario.MCS.Messages.CommonErrorDialog;
    using Garlario.MCS.Messages.Standard.EVOware;
    using Driver = Garlario.MCS.Messages.Standard.EVOware.Error.Question.Driver;
    using E2State = Garlario.TELDARA.EvoSystemAdapter.E2State;
    using Garlario.MCS.Contract.Message;
    using Garlario.MCS.Messages.Standard.EVOware.Error;
    using Garlario.MCS.Messages.Standard.EVOware.Error.Answer;
    using Garlario.MCS.Messages.Standard.EVOware.Error.Question;
    using McsMessage = Garlario.MCS.Messages.Standard.Message;

    /// <summary>
    /// PerSession gives each client session its own instance and its own constructor run. That is
    /// why everything that must outlive one session, such as the callback channel and the bus
    /// subscriptions, is held in static fields.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    internal class WCFEventHost : ISystemAdapterEvents
    {
        /// <summary>
        /// The host of the events wcf contract
        /// </summary>
        private static ServiceHost serviceHostEvents = null;

        // MCS Messages
        private const string DATETIME_FORMATSTRING = "yyyy.MM.dd HH:mm:ss";
        /// <summary>
        /// Each subscription below is created at most once per process. The null check in
        /// SubscribeToMcsMessages skips any that is already set, so later session instances do not
        /// add a second handler.
        /// </summary>
        private static FactsProtocol _factsProtocolHandler = null;
        private static RunnableComment _runnableCommentHandler = null;
        private static BeginRun _beginRun = null;
        private static EndRun _endRun = null;

        private static string _currentUserName = string.Empty;
        public static string CurrentUserName
        {
            get { return _currentUserName; }
            set { _currentUserName = value; }
        }

        /// <summary>
        /// Per-instance run outcome flags: OnFactsProtocol raises them, OnBeginRun clears them and
        /// OnEndRun reads them. The bus handlers are bound to the instance that made the
        /// subscriptions, so these are that first instance's flags, not the current session's.
        /// </summary>
        private bool _warningOccured = false;
        private bool _errorOccured = false;

        /// <summary>
        /// IDs of prompts still waiting for an answer: a question's MsgID or a CED challenge's
        /// SyncId. Each is removed when the matching Response.OriginMsgGuid or CedResponse SyncId
        /// arrives. A List keeps duplicates, so an ID added twice needs two answers before the
        /// count drops to zero.
        /// </summary>
        private static List<string> _pendingUserPromptIDs = new List<string>();
        /// <summary>
        /// Besides holding the subscription, a non-null _cedChallange tells the constructor that
        /// the error-message subscriptions have already been made.
        /// </summary>
        private static CedChallenge _cedChallange = null;
        private static CedResponse _cedResponse = null;

        /// <summary>
        /// SubscribeToMcsErrorMessages stores the error and question subscriptions here. All of
        /// them except Response are routed to OnErrorMessage.
        /// </summary>
        private static Barcode _barcodeError = null;
        private static Clot _clotError = null;
        private static Detect _detectError = null;
        private static Diluter _dilutorError = null;
        private static DiluterCheck _dilutorCheckError = null;
        private static DitiFetch _ditiFetckError = null;
        private static DitiLost _ditiLostError = null;
        private static DitiMounted _ditiMountedError = null;
        private static DitiTemo _ditiTemoError = null;
        private static DoorLock _doorLockError = null;
        private static Driver _driverError = null;
        private static Grip _gripError = null;
        private static Initialize _initializeError = null;
        private static Instrument _instrumentError = null;
        private static LAC _lacError = null;
        private static MsgBox _msgBoxError = null;
        private static Stacker _stackerError = null;
        private static VacuumWaste _vacuumWasteError = null;
        private static WRC _wrcError = null;
        private static UserPrompt _userPrompt = null;
        private static SetVariablePrompt _setVariablePrompt = null;
        private static Response _responseError = null;

        /// <summary>
        /// The padlock
        /// </summary>
        private static readonly object _padlockE2Adapter = new object();
        /// <summary>
        /// Callback channel of the client that called SubscribeEvents most recently; each new
        /// subscription overwrites it. It stays null until the first subscription, and every
        /// publish helper checks it or calls through it while holding _padlockE2Adapter.
        /// </summary>
        private static ISystemAdapterEventsCallback _infoBrokerCallback = null;

        public WCFEventHost()
        {
            // Runs once per client session. The device name and the validation setting are applied
            // again on every construction, while the subscription helpers make each bus
            // subscription only once per process.
            Log.LogDebug("Creating instance of WCFEventHost");
            // Set Device name
            DevicenameSetter.SetMcsDeviceName("CNSEVOware");

            // turns off validation of server messages because schema access (intranet) could take time
            Interface.Instance.SchemaLocationProvider.UseXMLValidating = false;

            // Subscribe
            this.SubscribeToMcsMessages();
            // _cedChallange is the first field SubscribeToMcsErrorMessages assigns. If that first
            // subscription throws, the next session retries the whole set. If a later one throws,
            // _cedChallange is already set, so the remaining error types are not subscribed again.
            if (_cedChallange == null)
            {
                try
                {
                    this.SubscribeToMcsErrorMessages();
                }
                catch (Exception ex)
                {
                    Log.LogError("Failed to subscribe to MCS-Error-messages", ex);
                }
            }
        }

        public static void StartWCFServer()
        {
            try
            {
                // The service type, not an instance, is passed, so WCF creates the instances
                // itself according to the PerSession behaviour.
                serviceHostEvents = new ServiceHost(typeof(WCFEventHost));
                serviceHostEvents.Open();
            }
            catch (Exception e)
            {
                // A failure to open the host is not rethrown: it is logged and shown to the
                // operator through CEDWrapper under the same string key.
                string msg = TELDARA_EVOwareDriver_Strings.TELDARA_EVO_001_006;
                Log.LogError(msg, e);
                CEDWrapper.ShowInfo("TELDARA_EVO_001_006", msg);
            }
        }

        public static void StopWCFServer()
        {
            // Nulling the field makes a second call a no-op and lets StartWCFServer create a fresh
            // host afterwards.
            if (serviceHostEvents != null)
            {
                serviceHostEvents.Close();
                serviceHostEvents = null;
            }
        }

        public Job GetJob(string jobId)
        {
            // Returns null for an unknown ID instead of throwing. OnFactsProtocol relies on this
            // when a ProcessId has no matching job.
            if (EVOAdapter.Joblist.ContainsKey(jobId))
            {
                return EVOAdapter.Joblist[jobId];
            }
            else
            {
                return null;
            }
        }

        public Job GetRunningJobByName(string jobName)
        {
            // Returns the first job, in the dictionary's enumeration order, whose Name matches
            // exactly and whose state is Running. Idle or Stopped jobs with that name are skipped.
            // Null means there is no running match, and callers then publish the message without a
            // related job.
            foreach (Job running in EVOAdapter.Joblist.Values)
            {
                if ((running.Name == jobName) && (running.ActualJobState == Job.JobState.Running))
                {
                    return running;
                }
            }
            return null;
        }

        #region Subscription Handling

        private void SubscribeToMcsMessages()
        {
            // Each subscription is guarded separately, so those already made are kept. If one
            // throws, the later ones in this block are skipped for this instance, but they stay
            // null and are retried when the next session constructs an instance.
            try
            {
                // Subscribe
                if (_factsProtocolHandler == null)
                    _factsProtocolHandler = (FactsProtocol)new FactsProtocol().Subscribe(OnFactsProtocol);
                if (_beginRun == null)
                    _beginRun = (BeginRun)new BeginRun().Subscribe(OnBeginRun);
                if (_endRun == null)
                    _endRun = (EndRun)new EndRun().Subscribe(OnEndRun);
                if (_runnableCommentHandler == null)
                    _runnableCommentHandler = (RunnableComment)new RunnableComment().Subscribe(OnRunnableComment);
            }
            catch (Exception e)
            {
                Log.LogError("Failed to subscribe to MCS-messages", e);
            }
        }

        private void SubscribeToMcsErrorMessages()
        {
            // Every question type from Barcode to SetVariablePrompt shares OnErrorMessage, which
            // reads only the QuestionMessageBase fields, while answers come in through Response
            // and CedResponse. Unspecified is passed as the target receiver device for every type.
            _cedChallange = (CedChallenge)new CedChallenge().Subscribe(OnCEDChallenge);
            _cedResponse = (CedResponse)new CedResponse().Subscribe(OnCEDResponse);
            _barcodeError = (Barcode)new Barcode(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _clotError = (Clot)new Clot(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _detectError = (Detect)new Detect(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _dilutorError = (Diluter)new Diluter(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _dilutorCheckError = (DiluterCheck)new DiluterCheck(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _ditiFetckError = (DitiFetch)new DitiFetch(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _ditiLostError = (DitiLost)new DitiLost(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _ditiMountedError = (DitiMounted)new DitiMounted(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _ditiTemoError = (DitiTemo)new DitiTemo(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _doorLockError = (DoorLock)new DoorLock(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _driverError = (Driver)new Driver(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _gripError = (Grip)new Grip(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _initializeError = (Initialize)new Initialize(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _instrumentError = (Instrument)new Instrument(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _lacError = (LAC)new LAC(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _msgBoxError = (MsgBox)new MsgBox(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _stackerError = (Stacker)new Stacker(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _vacuumWasteError = (VacuumWaste)new VacuumWaste(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _wrcError = (WRC)new WRC(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _userPrompt = (UserPrompt)new UserPrompt(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _setVariablePrompt = (SetVariablePrompt)new SetVariablePrompt(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessage);
            _responseError = (Response)new Response(ErrorMessageBase.TargetReceiverDevice.Unspecified).Subscribe(OnErrorMessageResponse);
        }

        public static bool IsUserPromptPending
        {
            // True while at least one prompt ID awaits its answer; a null list also counts as
            // pending. Example: after a CED challenge with SyncId A and a question with MsgID B,
            // answering A leaves the count at 1, so this stays true until B's response arrives.
            get { return (_pendingUserPromptIDs == null || _pendingUserPromptIDs.Count > 0); }
        }

        /// <summary>
        /// Handles errors
        /// </summary>
        /// <param name="msg"></param>
        private void OnErrorMessage(McsMessage msg)
        {
            // Questions that arrive outside a run are ignored and are not recorded as pending. The
            // script name falls back to the process name when it is empty. The MsgID becomes the
            // pending key that OnErrorMessageResponse later removes through OriginMsgGuid.
            if (EVOAdapter.IsRunning)
            {
                QuestionMessageBase questionMessageBase = (QuestionMessageBase)msg;
                string scriptName = questionMessageBase.ScriptName == string.Empty ? questionMessageBase.ProcessName : questionMessageBase.ScriptName;
                this.UserPromptOccurred(scriptName, Message.SeverityType.Information, questionMessageBase.DisplayString, questionMessageBase.MsgID);
            }
        }

        private void OnErrorMessageResponse(McsMessage msg)
        {
            if (EVOAdapter.IsRunning)
            {
                Response response = (Response)msg;
                string scriptName = response.ScriptName == string.Empty ? response.ProcessName : response.ScriptName;
                // An Ok answer is reported with no text; any other option is spelled out, and free
                // text is appended only when it is not blank. Example: an option other than Ok
                // with ResponseInformation "tube replaced" yields "Button '<option>' was
                // pressed.", a line break, then "Additional user Input: tube replaced". If
                // ResponseInformation holds only spaces, just the first sentence is sent.
                if (response.ErrorOption == ErrorResponseOption.Ok)
                {
                    this.UserPromptHandled(scriptName, Message.SeverityType.Information, string.Empty, response.OriginMsgGuid);
                }
                else
                {
                    string userInput = "Button '" + response.ErrorOption.ToString() + "' was pressed.";
                    if (response.ResponseInformation.Trim() != string.Empty)
                    {
                        userInput += Environment.NewLine;
                        userInput = userInput + "Additional user Input: " + response.ResponseInformation;
                    }
                    this.UserPromptHandled(scriptName, Message.SeverityType.Information, userInput, response.OriginMsgGuid);
                }
            }
        }

        /// <summary>
        /// Handles the CEDChallenge (CommonErrorDialogBox)
        /// </summary>
        /// <param name="msg"></param>
        private void OnCEDChallenge(McsMessage msg)
        {
            // Only challenges during a run are forwarded. The CED level sets the prompt's
            // severity: accept gives Information, abort Warning, fatal Error, and any other level
            // Information. These severities reach only the frontend message; they do not set the
            // run outcome flags, which only OnFactsProtocol raises.
            if (EVOAdapter.IsRunning)
            {
                CedChallenge cedChallenge = (CedChallenge)msg;
                string scriptName = cedChallenge.ScriptName == string.Empty ? cedChallenge.ProcessName : cedChallenge.ScriptName;
                Message.SeverityType messageSeverity = Message.SeverityType.Unknown;
                switch (cedChallenge.Payload.CedLevel)
                {
                    case CedChallenge.CedLevel.accept:
                        messageSeverity = Message.SeverityType.Information;
                        break;
                    case CedChallenge.CedLevel.abort:
                        messageSeverity = Message.SeverityType.Warning;
                        break;
                    case CedChallenge.CedLevel.fatal:
                        messageSeverity = Message.SeverityType.Error;
                        break;
                    default:
                        messageSeverity = Message.SeverityType.Information;
                        break;
                }

                // SyncId is the pending key; OnCEDResponse removes it when a response with the
                // same SyncId arrives.
                this.UserPromptOccurred(scriptName, messageSeverity, cedChallenge.Payload.Description, cedChallenge.Payload.SyncId);
            }
        }

        private void OnCEDResponse(McsMessage msg)
        {
            if (EVOAdapter.IsRunning)
            {
                CedResponse cedResponse = (CedResponse)msg;
                string scriptName = cedResponse.ScriptName == string.Empty ? cedResponse.ProcessName : cedResponse.ScriptName;
                // The text reports which user answered. The severity is Information whatever the
                // level of the original challenge was.
                this.UserPromptHandled(scriptName, Message.SeverityType.Information, "User " + cedResponse.Payload.Username + " has answered.", cedResponse.Payload.SyncId);
            }
        }

        private void UserPromptOccurred(string p_scriptName, Message.SeverityType p_severity, string p_errorMessage, string p_uniqueIdentifier)
        {
            Log.LogDebug("Got UserPromptOccurred");
            // The ID is recorded before publishing, so IsUserPromptPending reports the prompt even
            // when no client is subscribed or the publish throws.
            _pendingUserPromptIDs.Add(p_uniqueIdentifier);
            try
            {
                // send a warning message to all frontends
                Message newMessage = new Message();
                newMessage.Severity = p_severity;
                newMessage.MessageType = Message.EventType.UserInputRequired;
                // Null when no Running job has this script name; the message is then published
                // without a related job.
                newMessage.RelatedJob = this.GetRunningJobByName(p_scriptName);
                newMessage.TimeStamp = DateTime.Now;
                newMessage.Content = "EVOware is waiting for Input: " + p_errorMessage;

                MessageEventArgs eventArgs = new MessageEventArgs();
                eventArgs.Content = newMessage;
                MessageHandler(this, eventArgs);
            }
            catch (Exception e)
            {
                Log.LogError("Failed to raise newMessage event", e);
            }
        }

        private void UserPromptHandled(string p_scriptName, Message.SeverityType p_severity, string p_errorMessage, string p_uniqueIdentifier)
        {
            Log.LogDebug("Got UserPromptHandled");
            // An unknown or already removed ID is only logged, and the continuation message is
            // still published. Remove drops only one occurrence of a duplicated ID.
            if (!_pendingUserPromptIDs.Remove(p_uniqueIdentifier))
            {
                Log.LogWarn("Received response for unknown Error '" + p_uniqueIdentifier + "'!");
            }

            try
            {
                // send a warning message to all frontends
                Message newMessage = new Message();
                newMessage.Severity = p_severity;
                // The continuation is sent with event type Unknown, unlike the UserInputRequired
                // type of the matching prompt.
                newMessage.MessageType = Message.EventType.Unknown;
                newMessage.RelatedJob = this.GetRunningJobByName(p_scriptName);
                newMessage.TimeStamp = DateTime.Now;
                newMessage.Content = "EVOware continues after user input: " + p_errorMessage;

                MessageEventArgs eventArgs = new MessageEventArgs();
                eventArgs.Content = newMessage;
                MessageHandler(this, eventArgs);
            }
            catch (Exception e)
            {
                Log.LogError("Failed to raise newMessage event", e);
            }
        }

        /// <summary>
        /// Handles Environment BeginRun Messages
        /// </summary>
        /// <param name="msg"></param>
        private void OnBeginRun(McsMessage msg)
        {
            try
            {
                Log.LogDebug("OnBeginRun:" + msg.ToString());
                // IsRunning is set first, so prompts and comments that arrive while the run is
                // being set up are already forwarded. The outcome flags are cleared so that
                // warnings from a previous run do not affect this run's end message.
                EVOAdapter.IsRunning = true;
                EVOAdapter.ClearJobHistory();

                _warningOccured = false;
                _errorOccured = false;
                // The client is told to clear its message and job lists before the new run is
                // announced. The call holds the same lock as all other callback traffic.
                if (_infoBrokerCallback != null)
                {
                    lock (WCFEventHost._padlockE2Adapter)
                    {
                        Log.LogDebug("ResetMessageAndJobLists");
                        _infoBrokerCallback.ResetMessageAndJobLists();
                    }
                }
                else
                {
                    Log.LogWarn("ResetMessageAndJobLists:no subscribers");
                }

                try
                {
                    // Name and Id are both "Run " followed by the local time in the year.month.day
                    // hour:minute:second pattern, so two runs starting within the same second
                    // share an ID. EndTime is set to StartTime plus one minute, and Progress
                    // starts at 0.
                    string runId = "Run " + DateTime.Now.ToString(DATETIME_FORMATSTRING);
                    RunEventArgs eventArgs = new RunEventArgs();
                    Run newRunObj = new Run();
                    newRunObj.ActualSystemState = SystemState.Running;
                    newRunObj.Name = runId;
                    newRunObj.Id = runId;
                    newRunObj.Progress = 0;
                    newRunObj.StartTime = DateTime.Now;
                    newRunObj.EndTime = newRunObj.StartTime.AddMinutes(1);
                    eventArgs.ChangedRun = newRunObj;
                    // ActualRun is updated only when RunHandler reports that the run was
                    // published, which needs a client callback. With no subscriber, or if
                    // publishing throws, the previous ActualRun stays in place.
                    if (RunHandler(this, eventArgs))
                    {
                        EVOAdapter.ActualRun = newRunObj;
                    }
                }
                catch (Exception e)
                {
                    Log.LogError("Failed to raise newSystemState event:", e);
                }

                // In standard mode a running job is added so that comments about the run's
                // procedure have a job to attach to. GetRunningJobByName can then find that job by
                // its procedure name.
                if (EVOAdapter.E2Adapter.EVOsystem.IsEvowareInStandardMode())
                {
                    BeginRun runMsg = (BeginRun)msg;
                    #region Add a "pseudo job info" to allow the sending of comments to FA regarding the procedure for the run
                    //create an e.state run running 
                    E2State.RunRunningState runRunningState = (E2State.RunRunningState)EVOAdapter.E2Adapter.StateMachine.NameToStateDictionary["StdRunTime_Running"];
                    // create a new job 
                    int procedureOrder = 0;
                    string procedureName = System.IO.Path.GetFileNameWithoutExtension(runMsg.ProcessName);
                    // The job name is ProcessName without directory or extension; for example, a
                    // path ending in Mix.esc gives the job name Mix. Dictionary.Add throws if key
                    // "0" is still present. The outer catch then logs it, and the rest of this
                    // method, including IsBeginRunReceived and the start message, is skipped.
                    Job job = new Job() { Id = procedureOrder.ToString(), Name = procedureName, ActualJobState = Job.JobState.Running, StartTime = DateTime.Now };
                    job.EndTime = job.StartTime.AddMinutes(1);
                    // add it to the dictionary...
                    EVOAdapter.Joblist.Add("0", job);
                    #endregion
                }

                // Set after the run object and any standard-mode job exist, so code that reads
                // this flag finds them already created.
                EVOAdapter.IsBeginRunReceived = true;

                #region Send start message
                Message.SeverityType messageSeverity = Message.SeverityType.Information;
                Message.EventType eventType = Message.EventType.RunStart;
                string runMessage = "Run started";
                try
                {
                    // send a warning message to all frontends
                    Message newMessage = new Message();
                    newMessage.Severity = messageSeverity;
                    newMessage.MessageType = eventType;
                    newMessage.RelatedJob = null;
                    // The start message carries the bus message's receive time, not the local time
                    // used for the run ID.
                    newMessage.TimeStamp = msg.ReceiveTime;
                    newMessage.Content = runMessage;

                    MessageEventArgs eventArgs = new MessageEventArgs();
                    eventArgs.Content = newMessage;
                    MessageHandler(this, eventArgs);
                }
                catch (Exception e)
                {
                    Log.LogError("Failed to raise newMessage event", e);
                }
                #endregion
            }
            catch (Exception e)
            {
                Log.LogError("Error in method:OnBeginRun", e);
            }
        }

        /// <summary>
        /// Handles Environment endRun Messages
        /// </summary>
        /// <param name="msg"></param>
        private void OnEndRun(McsMessage msg)
        {
            try
            {
                Log.LogDebug("OnEndRun");
                // IsRunning is cleared first, so prompts, answers and comments that arrive after
                // the end are no longer forwarded.
                EVOAdapter.IsRunning = false;
                EndRun endMsg = (EndRun)msg;

                Message.SeverityType messageSeverity = Message.SeverityType.Information;
                Message.EventType eventType = Message.EventType.Unknown;
                string endMessage = "";
                // Errors take precedence over warnings. A run with one USER_QUESTION fact
                // (Warning) and one UNKNOWN_ERROR fact (Error) ends with "Your Run completed with
                // Errors" and event type ApplicationError. The flags are not reset here, only at
                // the next BeginRun.
                if (_errorOccured)
                {
                    messageSeverity = Message.SeverityType.Error;
                    eventType = Message.EventType.ApplicationError;
                    endMessage = "Your Run completed with Errors";
                }
                else if (_warningOccured)
                {
                    messageSeverity = Message.SeverityType.Warning;
                    eventType = Message.EventType.RunWarning;
                    endMessage = "Your Run completed with Warnings";
                }
                else
                {
                    messageSeverity = Message.SeverityType.Information;
                    eventType = Message.EventType.RunSuccess;
                    endMessage = "Your Run completed successfully";
                }

                try
                {
                    // send a warning message to all frontends
                    Message newMessage = new Message();
                    newMessage.Severity = messageSeverity;
                    newMessage.MessageType = eventType;
                    newMessage.RelatedJob = null;
                    newMessage.TimeStamp = endMsg.ReceiveTime;
                    newMessage.Content = endMessage;

                    MessageEventArgs eventArgs = new MessageEventArgs();
                    eventArgs.Content = newMessage;
                    MessageHandler(this, eventArgs);
                }
                catch (Exception e)
                {
                    Log.LogError("Failed to raise newMessage event", e);
                }
            }
            catch (Exception e)
            {
                Log.LogError("Error in method:OnBeginRun", e);
            }
        }

        private void OnRunnableComment(McsMessage msg)
        {
            // The comment is logged even outside a run but is published only while IsRunning is
            // set. Unlike the prompt handlers, this one prefers the process name and falls back to
            // the script name.
            RunnableComment comment = (RunnableComment)msg;
            Log.LogDebug("Got RunnableComment: " + comment.Comment);
            if (EVOAdapter.IsRunning)
            {
                try
                {
                    // send a warning message to all frontends
                    Message newMessage = new Message();
                    // Comments are published at Debug severity and never change the run outcome
                    // flags.
                    newMessage.Severity = Message.SeverityType.Debug;
                    newMessage.MessageType = Message.EventType.Unknown;
                    string runnableComponent = msg.ProcessName;
                    if (runnableComponent == string.Empty)
                    {
                        runnableComponent = msg.ScriptName;
                    }
                    newMessage.RelatedJob = this.GetRunningJobByName(runnableComponent);
                    newMessage.TimeStamp = msg.ReceiveTime;
                    newMessage.Content = comment.Comment;

                    MessageEventArgs eventArgs = new MessageEventArgs();
                    eventArgs.Content = newMessage;
                    MessageHandler(this, eventArgs);
                }
                catch (Exception e)
                {
                    Log.LogError("Failed to raise newMessage event", e);
                }
            }
        }

        /// <summary>
        /// Handles factUpdate Messages
        /// </summary>
        /// <param name="msg"></param>
        private void OnFactsProtocol(McsMessage msg)
        {
            try
            {
                Log.LogDebug("Got FactsProtocol:" + msg.ToString());
                FactsProtocol factsMessage = (FactsProtocol)msg;

                // Each status sets the severity, the event type and whether to publish. Only
                // published messages with Warning or Error severity later raise the run outcome
                // flags. Statuses not listed fall to default and are not published.
                bool messageToSend = false;
                Message.SeverityType messageSeverity = Message.SeverityType.Information;
                Message.EventType eventType = Message.EventType.Unknown;

                switch (factsMessage.Status)
                {
                    case FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_PROCESS_REPORT:

                        // In standard mode process reports are never published here. Otherwise
                        // only Scheduler reports are published: text starting with "Start Process"
                        // becomes RunStart, and text starting with "Process" and ending with
                        // "finished successfully!" becomes RunSuccess. Other texts are dropped.
                        if (EVOAdapter.E2Adapter.EVOsystem.IsEvowareInStandardMode())
                        {
                            messageSeverity = Message.SeverityType.Information;
                            eventType = Message.EventType.Unknown;
                            // in case TELDARA: in standard mode, process reports will be sent by run start/stop/success
                            // they have to occur as comments...
                        }
                        else
                        {
                            if (factsMessage.Module == "Scheduler")
                            {
                                // Job is started
                                if (factsMessage.Msg.StartsWith("Start Process"))
                                {
                                    messageSeverity = Message.SeverityType.Information;
                                    eventType = Message.EventType.RunStart;
                                    messageToSend = true;
                                }
                                // Job is Ended(normally)
                                else if (factsMessage.Msg.StartsWith("Process") && factsMessage.Msg.EndsWith("finished successfully!"))
                                {
                                    messageSeverity = Message.SeverityType.Information;
                                    eventType = Message.EventType.RunSuccess;
                                    messageToSend = true;
                                }
                            }
                        }
                        break;
                    case FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_INVALID_ARGUMENT_ERROR:
                        messageSeverity = Message.SeverityType.Error;
                        eventType = Message.EventType.Unknown;
                        messageToSend = true;
                        break;
                    case FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_INVALID_FORMAT_ERROR:
                        messageSeverity = Message.SeverityType.Error;
                        eventType = Message.EventType.Unknown;
                        messageToSend = true;
                        break;
                    case FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_INVALID_MODULE_ERROR:
                        messageSeverity = Message.SeverityType.Error;
                        eventType = Message.EventType.Unknown;
                        messageToSend = true;
                        break;
                    case FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_PROCESSING_ABORTED:
                        messageSeverity = Message.SeverityType.Error;
                        eventType = Message.EventType.Unknown;
                        messageToSend = true;
                        break;
                    //NOTE(TELDARA):In standard mode, we're not receiving 
                    //          EVO_SCH_000_000 reports (mail says no quit received)
                    //          This is ok, as run control will be not be in state shutdown
                    //          until all processings are really ended.
                    //          The quit (of scheduler) is not done in standard mode!
                    case FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_ROBOT_STATUS:
                        // Outside standard mode, a Scheduler robot status containing that code
                        // marks every Running or Idle job as Stopped and publishes each job change
                        // separately; a failed publish is logged and the loop continues. Whatever
                        // the mode or text, every robot status is then published as an
                        // ApplicationError with Error severity, which raises _errorOccured.
                        if (!EVOAdapter.E2Adapter.EVOsystem.IsEvowareInStandardMode())
                        {
                            if (factsMessage.Module == "Scheduler")
                            {
                                if (factsMessage.Msg.Contains("EVO_SCH_000_000"))
                                {
                                    #region set all running and idle jobs to stopped (TELDARA-stop)
                                    Log.LogDebug("Set all running and idle jobs to stopped");
                                    foreach (Job job in EVOAdapter.Joblist.Values)
                                    {
                                        if (job.ActualJobState == Job.JobState.Running || job.ActualJobState == Job.JobState.Idle)
                                        {
                                            job.ActualJobState = Job.JobState.Stopped;
                                            Log.LogDebug("jobs to stopped:" + job.Id);
                                            try
                                            {
                                                JobEventArgs eventObj = new JobEventArgs();
                                                eventObj.Job = job;
                                                JobHandler(this, eventObj);
                                            }
                                            catch (Exception e)
                                            {
                                                Log.LogError("Failed to raise newJob event", e);
                                            }
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                        messageSeverity = Message.SeverityType.Error;
                        eventType = Message.EventType.ApplicationError;
                        messageToSend = true;
                        break;
                    case FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_UNKNOWN_ERROR:
                        messageSeverity = Message.SeverityType.Error;
                        eventType = Message.EventType.SevereError;
                        messageToSend = true;
                        break;
                    // A user question is the only status published with Warning severity, so it
                    // alone raises _warningOccured.
                    case FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_USER_QUESTION:
                        messageSeverity = Message.SeverityType.Warning;
                        eventType = Message.EventType.Unknown;
                        messageToSend = true;
                        break;
                    case FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_QUESTION_ANSWERED:
                        messageSeverity = Message.SeverityType.Information;
                        eventType = Message.EventType.RunSuccess;
                        messageToSend = false; // result messages are used for this informations...
                        break;
                    // Both process-error statuses are published with Information severity, so
                    // neither raises the run outcome flags. The error status maps to ErrorRecovery
                    // and the recovery status maps to RunStop.
                    case FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_PROCESS_ERROR:
                        messageSeverity = Message.SeverityType.Information;
                        eventType = Message.EventType.ErrorRecovery;
                        messageToSend = true;
                        break;
                    case FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_PROCESS_ERROR_RECOVERY:
                        messageSeverity = Message.SeverityType.Information;
                        eventType = Message.EventType.RunStop;
                        messageToSend = true;
                        break;
                    case FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_END_OF_DEVICE_COMMUNICATION:
                        messageSeverity = Message.SeverityType.Information;
                        eventType = Message.EventType.ApplicationStopped;
                        messageToSend = true;
                        break;
                    default:
                        messageSeverity = Message.SeverityType.Unknown;
                        eventType = Message.EventType.Unknown;
                        break;
                }

                if (messageToSend)
                {
                    try
                    {
                        // send a warning message to all frontends
                        Message newMessage = new Message();
                        newMessage.Severity = messageSeverity;
                        newMessage.MessageType = eventType;
                        Job relatedJob = null;
                        // A non-empty ProcessId is looked up as a job key. An empty or unknown ID
                        // leaves the message without a related job.
                        if (factsMessage.ProcessId != string.Empty)
                        {
                            relatedJob = this.GetJob(factsMessage.ProcessId);
                        }
                        newMessage.RelatedJob = relatedJob;
                        newMessage.TimeStamp = msg.ReceiveTime;
                        newMessage.Content = factsMessage.Msg;

                        MessageEventArgs eventArgs = new MessageEventArgs();
                        eventArgs.Content = newMessage;
                        MessageHandler(this, eventArgs);
                    }
                    catch (Exception e)
                    {
                        Log.LogError("Failed to raise newMessage event", e);
                    }

                    // The flags are raised after the publish attempt even when publishing failed,
                    // so the end-of-run summary still counts the fact.
                    if (messageSeverity == Message.SeverityType.Warning)
                        _warningOccured = true;
                    else if (messageSeverity == Message.SeverityType.Error)
                        _errorOccured = true;
                }
            }
            catch (Exception e)
            {
                Log.LogError("Error in method:OnFactsProtocol", e);
            }
        }

        #endregion

        #region ISystemAdapter Members
        /// <summary>
        /// Static and shared by all sessions. Assigning it replaces the client that every publish
        /// helper sends to, just as SubscribeEvents does.
        /// </summary>
        public static ISystemAdapterEventsCallback InfoBrokerCallback
        {
            get { return _infoBrokerCallback; }
            set { _infoBrokerCallback = value; }
        }

        public void SubscribeEvents(bool needInstrumentId)
        {
            string strInfo = "Info Broker has subscribed for events, need Id: " + needInstrumentId;
            Log.LogInfo(strInfo);
            // Under the lock, the previous handler delegates are removed first, so repeated
            // subscriptions do not pile up in the subscriber lists. The calling session's callback
            // channel then replaces any earlier client, so only the most recent subscriber
            // receives publications. Example: after two SubscribeEvents calls from different
            // clients, with nothing else added to the message event, GetNumberOfSubscriptions
            // returns 1 and messages go only to the second client.
            lock (_padlockE2Adapter)
            {
                try
                {
                    this.ResetEvents();
                }
                catch (Exception e)
                {
                    Log.LogDebug("Failed to ResetEvents", e);
                }
                // OperationContext.Current is available only during a service call, so this must
                // run inside the SubscribeEvents operation of a duplex session.
                _infoBrokerCallback = OperationContext.Current.GetCallbackChannel<ISystemAdapterEventsCallback>();
                _messageEventHandler = new MessageEventHandler(MessageHandler);
                _messageEventSubscribers += _messageEventHandler;
                _RunEventHandler = new RunEventHandler(RunHandler);
                _runEventSubscribers += _RunEventHandler;
                _JobEventHandler = new JobEventHandler(JobHandler);
                _jobEventSubscribers += _JobEventHandler;
                EVOAdapter.NeedInstrumentId = needInstrumentId;
            }
        }

        public void ResetEvents()
        {
            // Removing a delegate that was never added, or removing from a null list, leaves the
            // list unchanged. The publish helpers check _infoBrokerCallback rather than these
            // lists, so this does not stop MessageHandler, RunHandler or JobHandler from sending
            // to a stored callback.
            _messageEventSubscribers -= _messageEventHandler;
            _runEventSubscribers -= _RunEventHandler;
            _jobEventSubscribers -= _JobEventHandler;
        }

        public void UnsubscribeEvents()
        {
            Log.LogDebug("Info Broker has unsubscribed");
            this.ResetEvents();
        }

        #endregion

        #region Events
        // delegate declarations
        public delegate void MessageEventHandler(object sender, MessageEventArgs e);
        /// <summary>
        /// RunEventHandler returns bool so that OnBeginRun can tell whether the run reached a
        /// client before recording it as ActualRun.
        /// </summary>
        public delegate bool RunEventHandler(object sender, RunEventArgs e);
        public delegate void JobEventHandler(object sender, JobEventArgs e);

        // event declarations
        private static MessageEventHandler _messageEventSubscribers;
        private static RunEventHandler _runEventSubscribers;
        private static JobEventHandler _jobEventSubscribers;
        /// <summary>
        /// The delegates most recently added by SubscribeEvents, kept so that ResetEvents can
        /// remove the same handlers again.
        /// </summary>
        private static MessageEventHandler _messageEventHandler = null;
        private static RunEventHandler _RunEventHandler = null;
        private static JobEventHandler _JobEventHandler = null;

        /// <summary>
        /// Counts only message-event subscribers; run and job subscribers are not included, and a
        /// null list counts as zero.
        /// </summary>
        public static int GetNumberOfSubscriptions()
        {
            int size = 0;
            if (_messageEventSubscribers != null)
            {
                size = _messageEventSubscribers.GetInvocationList().Length;
            }
            return size;
        }

        #region User Event
        /// <summary>
        /// Unlike the bus handlers, this publishes without a try block, so an exception from the
        /// callback reaches the caller of UserHandler. Without a subscribed client it only logs a
        /// warning.
        /// </summary>
        public static void UserHandler(object sender, string newUserName)
        {
            if (_infoBrokerCallback != null)
            {
                lock (WCFEventHost._padlockE2Adapter)
                {
                    Log.LogDebug("PublishUser");
                    _infoBrokerCallback.PublishUser(newUserName);
                    Log.LogDebug("PublishUser finished");
                }
            }
            else
            {
                Log.LogWarn("UserHandler:no subscribers");
            }
        }
        #endregion

        #region InstrumentId Event
        /// <summary>
        /// Same pattern as UserHandler: it publishes under the shared lock when a client is
        /// subscribed and otherwise logs a warning. Callback exceptions propagate to the caller.
        /// </summary>
        public static void InstrumentIdHandler(object sender, string newInstrumentId)
        {
            if (_infoBrokerCallback != null)
            {
                lock (WCFEventHost._padlockE2Adapter)
                {
                    Log.LogDebug("PublishInstrumentId");
                    _infoBrokerCallback.PublishInstrumentId(newInstrumentId);
                    Log.LogDebug("PublishInstrumentId finished");
                }
            }
            else
            {
                Log.LogWarn("InstrumentIdHandler:no subscribers");
            }
        }
        #endregion

        #region Message Event
        public static event MessageEventHandler _messageEvent
        {
            // Synchronized on a static accessor locks on the WCFEventHost type, so concurrent adds
            // and removes through this event do not lose each other's delegates.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _messageEventSubscribers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _messageEventSubscribers -= value; }
        }

        /// <summary>
        /// The null check happens outside the lock, and the callback is read again inside it. A
        /// TELDARAMessage goes to its own callback operation, and every other message goes through
        /// PublishMessage.
        /// </summary>
        public static void MessageHandler(object sender, MessageEventArgs e)
        {
            if (_infoBrokerCallback != null)
            {
                lock (WCFEventHost._padlockE2Adapter)
                {
                    // A callback exception is not caught here. Every caller in this class wraps
                    // the call in its own try block and logs the failure.
                    if (e.Content is TELDARAMessage)
                    {
                        Log.LogDebug("PublishTELDARAMessage");
                        _infoBrokerCallback.PublishTELDARAMessage((TELDARAMessage)e.Content);
                        Log.LogDebug("PublishTELDARAMessage finished");
                    }
                    else
                    {
                        Log.LogDebug("PublishMessage");
                        _infoBrokerCallback.PublishMessage(e.Content);
                        Log.LogDebug("PublishMessage finished");
                    }
                }
            }
            else
            {
                Log.LogWarn("MessageHandler:no subscribers");
            }
        }
        #endregion

        #region Run Event
        /// <summary>
        /// Same synchronized accessor pattern as _messageEvent, applied to the run subscriber list.
        /// </summary>
        public static event RunEventHandler _RunEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _runEventSubscribers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _runEventSubscribers -= value; }
        }

        public static bool RunHandler(object sender, RunEventArgs e)
        {
            if (_infoBrokerCallback != null)
            {
                lock (WCFEventHost._padlockE2Adapter)
                {
                    // Returns true only after PublishRun completes. If the callback throws, the
                    // exception escapes and no value is returned; OnBeginRun's catch handles that
                    // case.
                    Log.LogDebug("PublishRunChange:" + e.ChangedRun.ActualSystemState.ToString());
                    _infoBrokerCallback.PublishRun(e.ChangedRun);
                    Log.LogDebug("PublishRunChange finished");
                    return true;
                }
            }
            else
            {
                Log.LogWarn("RunHandler:no subscribers");
                return false;
            }
        }
        #endregion

        #region Job Event
        /// <summary>
        /// Synchronized accessors for the job subscriber list, as for the message and run events.
        /// </summary>
        public static event JobEventHandler _JobEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _jobEventSubscribers += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _jobEventSubscribers -= value; }
        }

        /// <summary>
        /// Publishes one job change. OnFactsProtocol calls it once for each job it stops and
        /// catches any exception itself.
        /// </summary>
        public static void JobHandler(object sender, JobEventArgs e)
        {
            if (_infoBrokerCallback != null)
            {
                lock (WCFEventHost._padlockE2Adapter)
                {
                    Log.LogDebug("PublishJob");
                    _infoBrokerCallback.PublishJob(e.Job);
                    Log.LogDebug("PublishJob finished");
                }
            }
            else
            {
                Log.LogWarn("JobHandler:no subscribers");
            }
        }
        #endregion

        #endregion


        #region Get-Methods

        /// <summary>
        /// The lock is held for the whole remote call. With no subscribed client, the call on the
        /// null callback throws; that exception, like any callback failure, is logged as a warning
        /// and replaced by an empty list.
        /// </summary>
        public static List<string> GetAvailableChannels()
        {
            try
            {
                lock (WCFEventHost._padlockE2Adapter)
                {
                    Log.LogDebug("GetAvailableChannels");
                    return _infoBrokerCallback.GetAvailableChannels();
                }
            }
            catch (Exception e)
            {
                Log.LogWarn("Failed to call GetAvailableChannels", e);
            }
            return new List<string>();
        }

        /// <summary>
        /// Same fallback as GetAvailableChannels: any failure, including a missing client, yields
        /// an empty list instead of an exception.
        /// </summary>
        public static List<string> GetUsersForChannel(string channelName)
        {
            try
            {
                lock (WCFEventHost._padlockE2Adapter)
                {
                    Log.LogDebug("GetRecipientNamesOfChannel");
                    return _infoBrokerCallback.GetRecipientNamesOfChannel(channelName);
                }
            }
            catch (Exception e)
            {
                Log.LogWarn("Failed to call GetRecipientNamesOfChannel", e);
            }
            return new List<string>();
        }

        /// <summary>
        /// Same locking and fallback as the two methods above; a failed or impossible call returns
        /// an empty list.
        /// </summary>
        public static List<string> GetDisplaySystemURIs()
        {
            try
            {
                lock (WCFEventHost._padlockE2Adapter)
                {
                    Log.LogDebug("GetDisplaySystemURIs");
                    return _infoBrokerCallback.GetDisplaySystemURIs();
                }
            }
            catch (Exception e)
            {
                Log.LogWarn("Failed to call GetDisplaySystemURIs", e);
            }
            return new List<String>();
        }

        #endregion
    }
}
