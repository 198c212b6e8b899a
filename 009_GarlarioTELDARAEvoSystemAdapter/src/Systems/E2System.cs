/*
 * Wraps a running EVOware instance: it detects the evoware process and its named pipe, attaches to
 * the scheduler's planner and loader once the UI is past its login, and sends door, lamp,
 * remote-mode, GUI-lock and script commands through EVOwareNamedPipeWrapper. IsLogonReady gates
 * the door, lamp, remote-mode and script calls; it uses GetEvoSysStatus and asks the
 * E2StateMachine which UI state the current window title belongs to, and the first time that is
 * not the login state it latches readiness and creates the scheduler objects. GetStatus merges the
 * planner status, planner error flags and, in standard mode, the script state into one SC_Status
 * bit set. The standard/plus flag in _startArgs is only refreshed by IsEvowareInStandardMode;
 * until that succeeds, script calls use the default of a new EvowareSwArgs. All padlocks are
 * static, so every instance shares them.
 */
using System;
using System.Diagnostics;
using System.Threading;
using SCHEDULERLib;
using Garlario.TELDARA.Global;
using Garlario.TELDARA.Shared;
using Garlario.TELDARA.Shared.Parameters;
using Garlario.TELDARA.EvoSystemAdapter.E2State;
using Garlario.LoggerWrapper;
using Garlario.NamedPipe;
using Garlario.MCS.Messages.Standard.EVOware;
using Garlario.TELDARA.EvoSystemAdapter.Utils;
using Garlario.Utilities.Misc;


namespace Garlario.TELDARA.EvoSystemAdapter.Systems
{
    public class E2System
    {
        public const int MAXSTARTUPWAITTIME = 300;

        /// <summary>
        /// Used only by IsLogonReady to map the current UI title to a state type; the constructor
        /// rejects null because that call has no null check.
        /// </summary>
        private E2StateMachine _stateMachine = null;
        /// <summary>
        /// Set by GetEvoSysStatus when it finds a running evoware process and cleared by Shutdown
        /// once that process has ended; while it is null, Shutdown only reports WARNING.
        /// </summary>
        private ApplicationProcess _evowareProcess = null;
        #region System.State Attributes


        /// <summary>
        /// Static like the other padlocks, so it serializes all instances; only GetEvoSysStatus
        /// takes it, around replacing _evowareProcess.
        /// </summary>
        private static readonly object _padlockEvowareProcess;
        /// <summary>
        /// Latches to true the first time IsLogonReady sees a running system whose UI title is not
        /// the login state; no code in this class sets it back to false.
        /// </summary>
        private bool _startupReady = false;
        /// <summary>
        /// Set together with the _startupReady latch and cleared by Logoff; once startup is ready,
        /// IsLogonReady returns this value.
        /// </summary>
        private bool _loggedOn = false;

        /// <summary>
        /// Created in IsLogonReady and set to null by Logoff; GetStatus adds
        /// SC_SCHEDULER_INVALID_RETURN_VALUE while a logged-on instance has no planner.
        /// </summary>
        private Planner _planner = null;
        private Loader _loader = null;

        /// <summary>
        /// Mirror of the last GUI lock state EVOware accepted; LockEvowareGui skips the pipe call
        /// when asked for the state already recorded here.
        /// </summary>
        private bool _evowareLocked = false;

        private static readonly object _padlockLogonLogoff;
        private static readonly object _padlockInit;
        private static readonly object _padlockPlanner;
        private static readonly object _padlockLoader;
        private static readonly object _padlockLockEvoware;
        private static readonly object _padlockPreviousSchedulerStatus;
        private static readonly object _padlockCurrentEvowareUiState;

        /// <summary>
        /// Last status GetSchedulerStatus obtained successfully, written under
        /// _padlockPreviousSchedulerStatus.
        /// </summary>
        private EvoConstants.SC_Status _previousSchedulerStatus;

        #endregion

        #region Public Properties
        /// <summary>
        /// Null before logon has been detected and again after Logoff.
        /// </summary>
        public Planner SchedulerPlanner
        {
            get { return _planner; }
        }

        public Loader SchedulerLoader
        {
            get { return _loader; }
        }
        


        /// <summary>
        /// Reflects only the last successful SetRemoteMode call; it starts false and is never read
        /// back from EVOware.
        /// </summary>
        public bool IsEvowareInRemoteMode
        {
            get { return _isInRemoteMode; }
        }

        public bool IsEvowareLocked 
        { 
            get { return _evowareLocked; }
        }

        public string CurrentEvowareUiState
        {
            get { return _currentEvowareUiState; }
            // Only the setter takes the lock; this value is what GetEvoSysStatus(out) returns and
            // what IsLogonReady classifies.
            set { lock (_padlockCurrentEvowareUiState) { _currentEvowareUiState = value; } }
        }

        #endregion
        /// <summary>
        /// Values count up from 0 in declaration order, so Ok is 1 and ErrorInNamedPipeAccess is 6.
        /// </summary>
        public enum ScriptState
        {
            // ordered by priority
            Unknown = 0,
            Ok,
            ScriptNotAvailable,
            ScriptsNotAvailableInPlusMode,
            NotLoggedOn,
            ErrorInReturnedValue,
            ErrorInNamedPipeAccess
        }

        /// <summary>
        /// Only UseEvoPlus is read; it decides whether script calls are allowed and is replaced
        /// when IsEvowareInStandardMode first reads the mode.
        /// </summary>
        private EvowareSwArgs _startArgs = new EvowareSwArgs();

        /// <summary>
        /// Once true, IsEvowareInStandardMode answers from _startArgs without asking EVOware again.
        /// </summary>
        private bool _EVOwareModeObtained = false;

        /// <summary>
        /// In remote mode, the user cannot interact with EVOware in the Gui.
        /// </summary>
        private bool _isInRemoteMode = false;

        ///<summary>
        /// Represents EVOwares UI window title
        ///</summary>
        private string _currentEvowareUiState = string.Empty;

        /// <summary>
        /// Constructor.
        /// </summary>
        public E2System(E2StateMachine stateMachine)
        {
            if (stateMachine == null)
            {
                throw new ArgumentNullException("Parameter 'stateMachine' must not be null.");
            }
            _stateMachine = stateMachine;
        }

        /// <summary>
        /// Creates the shared lock objects once for the type, before any instance or static member
        /// is used.
        /// </summary>
        static E2System()
        {
            _padlockEvowareProcess = new object();
            _padlockLogonLogoff = new object();
            _padlockInit = new object();
            _padlockPlanner = new object();
            _padlockLoader = new object();
            _padlockLockEvoware = new object();
            _padlockPreviousSchedulerStatus = new object();
            _padlockCurrentEvowareUiState = new object();

        }


        /// <summary>
        /// Logs with the exception, then sends the same text as an error facts protocol message
        /// under the given key.
        /// </summary>
        private void handleExceptionFacts(string logstr, Exception e, string key)
        {
            Log.LogError(logstr, e);
            sendFactsProtocol(logstr, key);
        }

        private void sendFactsProtocol(string facts, string key)
        {
            // Any exception while building or sending the message is swallowed, so reporting never
            // changes the result of the caller's error path.
            try
            {
                FactsProtocol factsProtocol = new FactsProtocol("TELDARA", "", facts, FactsProtocol.T_FACTSPROTOCOL_STATUS.ERROR, "", "", "", key, new FactsProtocol.TimeLong(), new FactsProtocol.TimeLong());
                factsProtocol.Send();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Just a wrapper around the named pipes wrapper.
        /// </summary>
        /// <param name="closeDoors"></param>
        /// <returns></returns>
        public NamedPipeReturnCodes SetDoorLocks(bool closeDoors)
        {
            // Returns ERROR without touching the pipe while logon is not ready.
            if (!IsLogonReady())
            {
                return NamedPipeReturnCodes.ERROR;
            }
            int ret = 0;
            EVOwareNamedPipeWrapper.SetDoorLocks(closeDoors, out ret);
            // The wrapper's integer code becomes the enum by parsing its decimal text; a number
            // with no named member still parses and comes back as an unnamed enum value.
            NamedPipeReturnCodes pipeRet = (NamedPipeReturnCodes)Enum.Parse(typeof(NamedPipeReturnCodes), ret.ToString());
            return pipeRet;
        }

        /// <summary>
        /// Just a wrapper around the named pipes wrapper. Note EVOware switchover
        /// takes about 5 seconds.
        /// </summary>
        /// <param name="setRemoteMode"></param>
        /// <returns></returns>
        public NamedPipeReturnCodes SetRemoteMode(bool useRemoteMode)
        {
            int ret;
            NamedPipeReturnCodes pipeRet;

            bool cont = IsLogonReady();
            if (!cont)
            {
                return NamedPipeReturnCodes.ERROR;
            }
            
            EVOwareNamedPipeWrapper.SetRemoteMode(useRemoteMode, out ret);
            pipeRet = (NamedPipeReturnCodes)Enum.Parse(typeof(NamedPipeReturnCodes), ret.ToString());
            
            // cont is false exactly when the pipe returned OK; only then is the requested mode
            // recorded, so a failed switch leaves _isInRemoteMode unchanged.
            cont = ! (pipeRet == NamedPipeReturnCodes.OK);
            if (!cont)
            {
                _isInRemoteMode = useRemoteMode;
            }
            return pipeRet;
        }

        public bool SetLamp(LampState newLampValue)
        {
            // Returns false while logon is not ready, otherwise whatever the pipe wrapper reports.
            if (!IsLogonReady())
            {
                return false;
            }

            return EVOwareNamedPipeWrapper.SetSignalLamp(newLampValue);
        }
        /// <summary>
        /// Makes a call to E2System.GetStatus() if available, otherwise returns 0.
        /// WARNING: EVOLCL sends Return code 10 if status code is SC_PLANNER_PLANNERBUSY only(TELDARA Status = SC_WORKING with no additional status)
        /// </summary>
        /// <returns></returns>
        public EvoConstants.SC_Status GetSchedulerStatus()
        {
            EvoConstants.SC_Status status;
            // GetStatus fails only when not logged on, so 0 here means no logon rather than a real
            // status; a successful result is stored before it is returned.
            if (GetStatus(out status))
            {
                lock (_padlockPreviousSchedulerStatus)
                {
                    _previousSchedulerStatus = status;
                }
                return _previousSchedulerStatus;
            }
            return (EvoConstants.SC_Status)0;
        }

        public ReturnParameter Logoff()
        {
            ReturnParameter returnPar = null;
            string resultStr = string.Empty;
            string comment = string.Empty;
            string exceptionString = string.Empty;

            EvoConstants.TestResultType evoResult = EvoConstants.TestResultType.SUCCESS;
            // Shares _padlockLogonLogoff with Shutdown, so the two cannot interleave, even across
            // instances.
            lock (_padlockLogonLogoff)
            {
                try
                {
                    // Locking and then unlocking after one second goes through LockEvowareGui,
                    // which skips a call when the recorded state already matches, so an already
                    // locked GUI only gets the unlock; both return values are ignored.
                    LockEvowareGui(true);
                    Thread.Sleep(1000);
                    LockEvowareGui(false);
                    // After this, GetStatus returns false, and if _startupReady had already
                    // latched, IsLogonReady stays false too, since _loggedOn is only set on the
                    // path taken while _startupReady is false.
                    _loggedOn = false;

                    _planner = null;
                    _loader = null;
                    
                    Log.LogWarn("E2System.Logoff() called.");
                }
                catch (Exception e)
                {
                    string facts = string.Format(LanguageDependantStrings_Posix.EVO_ESA_011_001, "ScanScheduler()");
                    handleExceptionFacts(facts, e, LanguageDependantStrings_Posix.EVO_ESA_011_001.Key);
                    // Only an exception turns the result into ERROR; otherwise Logoff reports
                    // SUCCESS.
                    evoResult = EvoConstants.TestResultType.ERROR;
                }
            }
            // resultStr, comment and exceptionString stay empty; only evoResult carries information.
            returnPar = new ReturnParameter(evoResult, resultStr, comment, exceptionString);
            return returnPar;
        }

        public ReturnParameter Shutdown()
        {
            ReturnParameter returnPar = null;
            string resultStr = string.Empty;
            string comment = string.Empty;
            string exceptionString = string.Empty;


            EvoConstants.TestResultType evoResult = EvoConstants.TestResultType.SUCCESS;

            lock (_padlockLogonLogoff)
            {

                // _evowareProcess is only known after GetEvoSysStatus has found the process;
                // without it nothing is sent to EVOware and the result is WARNING.
                if (_evowareProcess != null)
                {
                    try
                    {
                        // After EVOware accepts the shutdown request, this polls once a second and
                        // only leaves once ProcessRunning reports the process gone, all while
                        // holding _padlockLogonLogoff.
                        if (EVOwareNamedPipeWrapper.Shutdown())
                        {
                            // Evoware shutdown successfull

                            // wait till simulation process has been stopped
                            do
                            {
                                Thread.Sleep(1000);
                                Console.WriteLine("schnorchel ...");
                            } while (_evowareProcess.ProcessRunning());

                            // set process objects to null
                            _evowareProcess = null;
                            

                        }
                        else
                        {
                            // error
                            evoResult = EvoConstants.TestResultType.WARNING;

                            // A refused shutdown is a WARNING, logged and sent as facts, and
                            // _evowareProcess is kept.
                            string facts = string.Format(LanguageDependantStrings_Posix.EVO_ESA_002_006, "Shutdown()");
                            Log.LogError(facts);
                            sendFactsProtocol(facts, LanguageDependantStrings_Posix.EVO_ESA_002_006.Key);
                        }
                    }
                    catch (Exception e)
                    {

                        string facts = string.Format(LanguageDependantStrings_Posix.EVO_ESA_002_007, "Shutdown()");
                        handleExceptionFacts(facts, e, LanguageDependantStrings_Posix.EVO_ESA_002_007.Key);

                        // An exception from the pipe call or the wait makes the result ERROR and
                        // leaves _evowareProcess set.
                        evoResult = EvoConstants.TestResultType.ERROR;

                    }
                }
                else
                {
                    evoResult = EvoConstants.TestResultType.WARNING;
                }
            }


            returnPar = new ReturnParameter(evoResult, resultStr, comment, exceptionString);
            return returnPar;
        }

        public ReturnParameter CompleteShutdown()
        {
            ReturnParameter result = null;
            // Shutdown runs only when Logoff reported SUCCESS; otherwise Logoff's result is
            // returned and EVOware keeps running.
            result = Logoff();
            if (result.Result == EvoConstants.TestResultType.SUCCESS)
            {
                result = Shutdown();
            }

            return result;
        }

        /// <summary>
        /// Returns the state of the evoware system.
        /// </summary>
        /// <returns></returns>
        public EvoConstants.EvoSysState GetEvoSysStatus(out string currentState)
        {
            // The process and pipe check runs first; the title is then read without taking
            // _padlockCurrentEvowareUiState.
            EvoConstants.EvoSysState ret = GetEvoSysStatus();

            currentState = string.Empty;
            currentState = _currentEvowareUiState;

            return ret;
        }

        /// <summary>
        /// Returns the state of the evoware system.
        /// </summary>
        /// <returns></returns>
        public EvoConstants.EvoSysState GetEvoSysStatus()
        {
            EvoConstants.EvoSysState retState = new EvoConstants.EvoSysState();

            // A fresh ApplicationProcess is probed on each call; if evoware is found it becomes
            // the held process when none is held or the held one is no longer alive, so a
            // restarted EVOware is picked up on the next poll.
            ApplicationProcess runningProcess = new ApplicationProcess();
            if (runningProcess.ProcessRunning("evoware", true))
            {
                if (_evowareProcess == null)
                {
                    lock (_padlockEvowareProcess)
                    {
                        _evowareProcess = runningProcess;
                        // The start info points at evoware.exe in the directory from
                        // GetExecutablePath.
                        ProcessStartInfo psi = new ProcessStartInfo("evoware");
                        psi.FileName = "evoware.exe";
                        psi.WorkingDirectory = GetExecutablePath();
                        _evowareProcess.StartInfo = psi;
                    }
                }
                else
                {
                    if (_evowareProcess != null && !_evowareProcess.ProcessStillAlive())
                    {
                        lock (_padlockEvowareProcess)
                        {
                            _evowareProcess = runningProcess;
                            ProcessStartInfo psi = new ProcessStartInfo("evoware");
                            psi.FileName = "evoware.exe";
                            psi.WorkingDirectory = GetExecutablePath();
                            _evowareProcess.StartInfo = psi;
                        }
                    }
                }
                // A running process alone still counts as DOWN; RUN also needs the named pipe to
                // be accessible, which every pipe-based command here relies on.
                if (EVOwareNamedPipeWrapper.IsPipeAccessible())
                {
                    retState = EvoConstants.EvoSysState.RUN;
                }
                else
                {
                    retState = EvoConstants.EvoSysState.DOWN;
                }
            }
            else
            {
                retState = EvoConstants.EvoSysState.DOWN;
            }

            return retState;
        }

       
        /// <summary>
        /// Returns true if evoware is in standard mode.
        /// </summary>
        /// <returns></returns>
        public bool IsEvowareInStandardMode()
        {
            bool isStdMode;
            // Until the mode has been read once, each call asks EVOware, but only while its
            // process is running; a failure leaves _startArgs as it was and is retried on the next
            // call.
            if (!_EVOwareModeObtained)
            {   
                ApplicationProcess runningProcess = new ApplicationProcess();
                if (runningProcess.ProcessRunning("evoware", true))
                {
                    if (EVOwareNamedPipeWrapper.GetEvowareModeAtStartup(out isStdMode))
                    {
                        Log.LogDebug("New Startargs STD:" + isStdMode);

                        _startArgs = new EvowareSwArgs();
                        // EVOware reports whether it is in standard mode, and plus mode is stored
                        // as the inverse.
                        _startArgs.UseEvoPlus = !isStdMode;
                        _EVOwareModeObtained = true;
                    }
                    else
                    {
                        string facts = "Unable to get mode";
                        Log.LogError(facts);   
                    }
                }
                else
                {
                    Log.LogDebug("EVOware process not running.");
                }
            }

            Log.LogDebug("_startArgs.UseEvoPlus:" + _startArgs.UseEvoPlus);
            // The answer comes from _startArgs whether or not the query succeeded, so before the
            // first success it reflects the default EvowareSwArgs.
            return !_startArgs.UseEvoPlus;
        }


        /// <summary>
        /// Returns the state of the scheduler. MUST ONLY BE CALLED IF EVOWARE IS IN STANDARD MODE!
        /// </summary>
        /// <returns></returns>
        public EvoConstants.SC_Status GetStatusInStandardMode()
        {
            // Not being logged on yields 0; any logged-on call yields whatever bits GetStatus
            // assembled.
            EvoConstants.SC_Status state = 0;
            if (!GetStatus(out state))
            {
                state = 0;
            }

            return state;
        }

        /// <summary>
        /// Not yet supported by LCL server, dummy function.
        /// </summary>
        /// <param name="isInTouchPadMode"></param>
        /// <returns></returns>
        protected bool WrapGetTouchPadMode(out bool isInTouchPadMode)
        {
            // Always reports touch pad mode and success without contacting EVOware.
            isInTouchPadMode = true;
            return true;
        }

        /// <summary>
        /// Plus mode is rejected before logon is checked, and each rejection sets outState to 0.
        /// Otherwise the wrapper's text and code are combined: a known state name counts only
        /// together with OK, OUT_OF_RANGE or any other non-OK code gives ErrorInReturnedValue, and
        /// an unknown name with OK gives Ok with outState 0. For example, res true, text "busy" and
        /// code OK yield Ok with BUSY.
        /// </summary>
        protected ScriptState GetScriptStatus(long scriptId, out EvoConstants.SC_ScriptStatus outState)
        {
         
            if (_startArgs.UseEvoPlus)
            {
                outState = 0;
                return ScriptState.ScriptsNotAvailableInPlusMode;
            }

            if (!IsLogonReady())
            {
                outState = 0;
                return ScriptState.NotLoggedOn;
            }

            ScriptState ret = ScriptState.Ok;
            outState = 0;

            string retStr = string.Empty;
            int pipeRet;

            bool res = EVOwareNamedPipeWrapper.GetScriptState(scriptId, out retStr, out pipeRet);
            // Parsed before res is checked because both branches below inspect the code.
            NamedPipeReturnCodes pipeRetcode = (NamedPipeReturnCodes)Enum.Parse(typeof(NamedPipeReturnCodes), pipeRet.ToString());
            if (res)
            {
                // ToUpper makes the match case-insensitive, so "Idle" and "idle" both map to IDLE.
                if (retStr.ToUpper().Equals("IDLE") && pipeRetcode == NamedPipeReturnCodes.OK) 
                { 
                    outState = EvoConstants.SC_ScriptStatus.IDLE; 
                }
                else if (retStr.ToUpper().Equals("BUSY") && pipeRetcode == NamedPipeReturnCodes.OK)
                { 
                    outState = EvoConstants.SC_ScriptStatus.BUSY; 
                }
                else if (retStr.ToUpper().Equals("ABORTED") && pipeRetcode == NamedPipeReturnCodes.OK)
                { 
                    outState = EvoConstants.SC_ScriptStatus.ABORTED; 
                }
                else if (retStr.ToUpper().Equals("STOPPED") && pipeRetcode == NamedPipeReturnCodes.OK)  //for old bio
                { 
                    outState = EvoConstants.SC_ScriptStatus.STOPPED; 
                }
                else if (retStr.ToUpper().Equals("PIPETTING") && pipeRetcode == NamedPipeReturnCodes.OK)
                { 
                    outState = EvoConstants.SC_ScriptStatus.PIPETTING;
                }
                else if (retStr.ToUpper().Equals("ERROR") && pipeRetcode == NamedPipeReturnCodes.OK)
                { 
                    outState = EvoConstants.SC_ScriptStatus.ERROR; 
                }
                else if (retStr.ToUpper().Equals("SIMULATION") && pipeRetcode == NamedPipeReturnCodes.OK)
                { 
                    outState = EvoConstants.SC_ScriptStatus.SIMULATION; 
                }
                // also for old bio
                else if (pipeRetcode == NamedPipeReturnCodes.OUT_OF_RANGE)
                { 
                    outState = 0; ret = ScriptState.ErrorInReturnedValue; 
                }
                else
                {
                    if (pipeRetcode == NamedPipeReturnCodes.OK)
                    {
                        outState = 0;
                    }
                    else
                    {
                        outState = 0;
                        ret  = ScriptState.ErrorInReturnedValue; 
                    }
                }
            }
            else
            {
                // A failed call whose pipe is blocked by another thread counts as
                // ScriptNotAvailable, which GetStatus leaves without an error bit and
                // PrepareScript lets through; any other failure marks the state
                // ERROR_IN_NAMED_PIPE_ACCESS.
                if (pipeRetcode == NamedPipeReturnCodes.A_THREAD_IS_BLOCKING_THE_NAMED_PIPE)
                {
                    outState = 0;    
                    ret = ScriptState.ScriptNotAvailable;
                }
                else
                {
                    outState = EvoConstants.SC_ScriptStatus.ERROR_IN_NAMED_PIPE_ACCESS;
                    ret = ScriptState.ErrorInNamedPipeAccess;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns false only when not logged on; every other path, including an exception, returns
        /// true with outState holding the collected bits. The planner status is cast straight into
        /// SC_Status, then flags are added on top of it.
        /// </summary>
        protected bool GetStatus(out EvoConstants.SC_Status outState)
        {
            outState = 0;
            if (!_loggedOn)
            {
                return false;
            }

            try
            {
                if (_planner != null)
                {
                    SCHEDULERLib.SC_PlannerStatus st = _planner.Status;
                    // 500,0000
                    outState = (EvoConstants.SC_Status)st;

                    SCHEDULERLib.SC_PlannerError error = _planner.PlannerError;
                    // The error checks are independent ifs: a nonzero error adds SC_ERROR, and an
                    // error equal to one of the codes below adds its extra flag as well.
                    if (error != 0)
                    {
                        outState = outState | EvoConstants.SC_Status.SC_ERROR;
                    }
                    if (error == SCHEDULERLib.SC_PlannerError.ERROR_Z_INIT)
                    {
                        outState = outState | EvoConstants.SC_Status.SELECT_ROBOT_ARM;
                    }
                    if (error == SCHEDULERLib.SC_PlannerError.ERROR_FINGER_INIT)
                    {
                        outState = outState | EvoConstants.SC_Status.INIT_ARM;
                    }
                    if (error == SCHEDULERLib.SC_PlannerError.ERROR_GRIP_FL)
                    {
                        outState = outState | EvoConstants.SC_Status.GRIP_FLASK;
                    }
                    if (error == SCHEDULERLib.SC_PlannerError.ERROR_LIQUID)
                    {
                        outState = outState | EvoConstants.SC_Status.ROBOTARM_ERROR;
                    }
                    if (error == SCHEDULERLib.SC_PlannerError.ERROR_SITEOPEN)
                    {
                        outState = outState | EvoConstants.SC_Status.SC_WRONG_CONVEYOR_STATUS;
                    }

                    // The script state is only queried in standard mode; in plus mode
                    // GetScriptStatus would return ScriptsNotAvailableInPlusMode.
                    if (!_startArgs.UseEvoPlus)
                    {
                        // handle script status by named pipes wrapper
                        EvoConstants.SC_ScriptStatus scriptState;
                        // Every GetScriptStatus call in this class queries script id 0.
                        ScriptState retScriptAccess = GetScriptStatus(0, out scriptState);
                        if (retScriptAccess == ScriptState.Ok)
                        {
                            // transform local return code to external contracted return code
                            if (scriptState == EvoConstants.SC_ScriptStatus.IDLE)
                            {
                                outState = outState | EvoConstants.SC_Status.SC_IDLE;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.BUSY)
                            {
                                outState = outState | EvoConstants.SC_Status.SC_RUNNING;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.ABORTED)
                            {
                                outState = outState | EvoConstants.SC_Status.SC_STOP;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.STOPPED)
                            {
                                outState = outState | EvoConstants.SC_Status.SC_STOP;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.PIPETTING)
                            {
                                // PIPETTING maps to SC_MEASUREMENT_RUNNING here, as in the second
                                // query.
                                outState = outState | EvoConstants.SC_Status.SC_MEASUREMENT_RUNNING;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.ERROR)
                            {
                                outState = outState | EvoConstants.SC_Status.SC_ERROR;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.SIMULATION)
                            {
                                outState = outState | EvoConstants.SC_Status.SC_SIMULATION;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.ERROR_IN_NAMED_PIPE_ACCESS)
                            {
                                outState = EvoConstants.SC_Status.SC_SCHEDULER_INVALID_RETURN_VALUE;
                            }
                            else
                            {
                                outState = outState;
                            }
                        }
                        else if (retScriptAccess == ScriptState.ScriptNotAvailable)
                        {
                            // ScriptNotAvailable, a pipe blocked by another thread, leaves the
                            // bits as they are.
                            Console.WriteLine("GetStatus() STD branch: intentionally doing nothing.");
                        }
                        else
                        {
                            // script state cannot be determined by named pipe, report error
                            outState = outState | EvoConstants.SC_Status.SC_ERROR;
                        }
                    }


                    // Logon readiness is checked again after the planner has been read; if it is
                    // not ready, SC_OFFLINE is added to the bits already collected.
                    if (!IsLogonReady())
                    {
                        Console.WriteLine("GetStatus(): logon is not ready!");
                        outState = outState | EvoConstants.SC_Status.SC_OFFLINE;
                    }
                    else
                    {
                        // In standard mode the script state is read a second time with its return
                        // code ignored, so flags from both reads are combined;
                        // ERROR_IN_NAMED_PIPE_ACCESS, which only a failed pipe call produces,
                        // replaces the whole state with SC_SCHEDULER_INVALID_RETURN_VALUE and
                        // drops the planner bits.
                        if (!_startArgs.UseEvoPlus)
                        {
                            // logon is working use i scriptState to determine state of output
                            EvoConstants.SC_ScriptStatus scriptState = EvoConstants.SC_ScriptStatus.ERROR;
                            GetScriptStatus(0, out scriptState);

                            // transform local return code to external contracted return code
                            if (scriptState == EvoConstants.SC_ScriptStatus.IDLE)
                            {
                                outState = outState | EvoConstants.SC_Status.SC_IDLE;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.BUSY)
                            {
                                outState = outState | EvoConstants.SC_Status.SC_RUNNING;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.ABORTED)
                            {
                                outState = outState | EvoConstants.SC_Status.SC_STOP;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.STOPPED)
                            {
                                outState = outState | EvoConstants.SC_Status.SC_STOP;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.PIPETTING)
                            {
                                outState = outState | EvoConstants.SC_Status.SC_MEASUREMENT_RUNNING;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.ERROR)
                            {
                                outState = outState | EvoConstants.SC_Status.SC_ERROR;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.SIMULATION)
                            {
                                outState = outState | EvoConstants.SC_Status.SC_SIMULATION;
                            }
                            else if (scriptState == EvoConstants.SC_ScriptStatus.ERROR_IN_NAMED_PIPE_ACCESS)
                            {
                                outState = EvoConstants.SC_Status.SC_SCHEDULER_INVALID_RETURN_VALUE;
                            }
                            else
                            {
                                outState = outState;
                            }
                        }
                    }
                }
                else
                {
                    // Reached when logged on but without a planner, for example when creating the
                    // scheduler objects threw in IsLogonReady.
                    outState = outState | EvoConstants.SC_Status.SC_SCHEDULER_INVALID_RETURN_VALUE;
                }
            }
            catch (Exception ex)
            {
                string facts = string.Format(LanguageDependantStrings_Posix.EVO_ESA_002_010, "GetStatus()");
                handleExceptionFacts(facts, ex, LanguageDependantStrings_Posix.EVO_ESA_002_010.Key);

                // The method still returns true, with the invalid-return bit added to what had
                // been collected so far.
                outState = outState | EvoConstants.SC_Status.SC_SCHEDULER_INVALID_RETURN_VALUE;
            }



            return true;


        }
        /// <summary>
        /// Lock evoware's user interface parameter pages.
        /// </summary>
        /// <param name="lockEvoware"></param>
        /// <returns></returns>
        public bool LockEvowareGui(bool lockEvoware)
        {
            // Returns true without a pipe call when the recorded state already matches; on failure
            // the recorded state stays as it was, so a later call with the same argument tries
            // again.
            bool res = true;
            lock (_padlockLockEvoware)
            {
                if (lockEvoware != _evowareLocked)
                {
                    if (EVOwareNamedPipeWrapper.LockEvoware(lockEvoware))
                    {
                        _evowareLocked = lockEvoware;
                        res = true;
                    }
                    else
                    {
                        res = false;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns a script id via name.
        /// This is just a wrapper around evowarecs NamedPipeWrapper.
        /// Note that this method does not work if a script is executed.
        /// </summary>
        /// <returns></returns>
        public bool PrepareScript(string scriptName, out int scriptId, out NamedPipeReturnCodes pipeRet)
        {
            pipeRet = 0;

            // Plus mode is rejected before the name is checked, so a null name in plus mode throws
            // InvalidOperationException.
            if (_startArgs.UseEvoPlus)
            {
                throw new InvalidOperationException("Script " + scriptName + " not allowed in EVOWare plus mode.");
            }
            if (string.IsNullOrEmpty(scriptName))
            {
                throw new ArgumentException("Parameter scriptName must not be null or empty.");
            }
            // check script status whether it is IDLE or not

            EvoConstants.SC_ScriptStatus outState;
            ScriptState retcode = GetScriptStatus(0, out outState);

            // Preparation goes ahead when the script query returned ScriptNotAvailable, or
            // returned Ok with a state sharing a bit with IDLE, ABORTED or STOPPED. Every other
            // case, for example NotLoggedOn, returns false with scriptId -1 and pipeRet OK, so
            // pipeRet alone does not tell a refused preparation from a successful one.
            if (!((retcode != ScriptState.Ok || (outState & EvoConstants.SC_ScriptStatus.IDLE) != 0
                || (outState & EvoConstants.SC_ScriptStatus.ABORTED) != 0 || (outState & EvoConstants.SC_ScriptStatus.STOPPED) != 0)
                && (retcode == ScriptState.Ok || retcode == ScriptState.ScriptNotAvailable)))
            {
                scriptId = -1;
                pipeRet = NamedPipeReturnCodes.OK;
                Log.LogWarn("PrepareScript('" + scriptName + "' ): returning false since currentState is not IDLE (0x" + outState.ToString("X"));
                return false;
            }
        
            // The wrapper fills scriptId and pipeRet, and its result is returned unchanged.
            bool res = EVOwareNamedPipeWrapper.PrepareScript(scriptName, out scriptId, out pipeRet);

            return res;
        }

        public bool StartScriptInStd(string scriptName, int scriptId, out NamedPipeReturnCodes pipeRet)
        {
            // pipeRet stays 0 when logon is not ready and the method returns false.
            pipeRet = 0;

            if (_startArgs.UseEvoPlus)
            {
                throw new InvalidOperationException("StartScript(): Script " + scriptName + "with ID " + scriptId + " not allowed in EVOWare plus mode.");
            }
            if (!IsLogonReady())
            {
                Log.LogWarn("StartScript(): IsLogonReady returns false ??");
                return false;
            }

            // The script state is not checked here; the id is passed to the wrapper as given.
            bool bRes = EVOwareNamedPipeWrapper.StartScript(scriptId, 1, 0, out pipeRet);
            return bRes;
        }


        /// <summary>
        /// Returns true if logon procedure has been executed successfully.
        /// </summary>
        /// <returns></returns>
        protected bool IsLogonReady()
        {
            bool result = false;
            // The first call that sees RUN and a UI title the state machine does not attribute to
            // Login latches _startupReady, sets _loggedOn and attaches to the scheduler; later
            // calls skip all of this and just return _loggedOn. Before the latch, a system that is
            // not RUN returns false at once, and a RUN system still on its login window returns
            // false and is checked again on the next call.
            if (!_startupReady)
            {
                string stateBlock;
                if (GetEvoSysStatus(out stateBlock) == EvoConstants.EvoSysState.RUN)
                {
                    _startupReady = !(_stateMachine.GetStateTypeResponsibleFor(stateBlock) == E2UiStateType.Login);
                    if (_startupReady)
                    {
                        // Logged on once EVOware is past its login: attach to the scheduler.
                        _loggedOn = true;
                        try
                        {
                            // A failure here is only logged; _loggedOn is already true, so logon
                            // reads as ready while _planner and _loader may stay null.
                            Main main = new MainClass();
                            _planner = main.GetPlanner();
                            _loader = main.GetLoader();
                        }
                        catch (Exception e)
                        {
                            Log.LogError("IsLogonReady(): scheduler not available", e);
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            if (!_startupReady)
            {
                result = false;
            }
            else
            {
                // The process being ready is not enough; Logoff clears _loggedOn.
                result = _loggedOn;
            }

            return result;
        }

        /// <summary>
        /// Virtual so a derived class can supply the EVOware directory; the default asks
        /// EvowareBroker.GetInstance().
        /// </summary>
        protected virtual string GetExecutablePath()
        {
            string homeDir = EvowareBroker.GetInstance().EvowareHomeDirectory;
            return homeDir;
        }

       
    }    

}
