/*
 * A per-session WCF service reports jobs, the current run and the system state to remote clients,
 * and all sessions share the same static adapter, job dictionary and run. InitEVOAdapter opens the
 * service hosts, creates an empty job dictionary and creates the E2Adapter, and it must run before
 * Start, because Start's polling reaches through _e2Adapter. Start then loops forever on the
 * calling thread: it attaches SPlanner_PlanChanged once the scheduler planner exists and calls
 * UpdateJobHistory every 2000 ms. UpdateJobHistory creates or deletes a URL shortcut as
 * subscribers come and go, then mirrors either the scheduler's processes or the UI state machine
 * into the dictionary. Each detected change goes out through a WCFEventHost handler, while the
 * query methods read the same shared data.
 */
using SCHEDULERLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Security.Authentication;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Garlario.LoggerWrapper;
using Garlario.TELDARA.Global;
using Garlario.TELDARA.Shared.Parameters;
using Garlario.TELDARA.Shared;
using Garlario.TELDARA.EvoSystemAdapter.E2State;
using Garlario.TELDARA.EvoSystemAdapter.Adapters;
using Garlario.TELDARA.EvoSystemAdapter.Scheduling.EVOWare2;
using Garlario.TELDARA.EVOwareAdapter;
using System.Drawing.Drawing2D;
using Garlario.NamedPipe;

namespace Garlario.TELDARA.SystemAdapter
{
    /// <summary>
    /// WCF creates one instance per client session, but the jobs, run, adapter and flags are
    /// static, so every session sees the same data. Only _JobCounter, _currentUser and
    /// _internetShortcutCreated belong to a single instance.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class EVOAdapter : ISystemAdapter
    {
        #region Private Data Members
        /// <summary>
        /// Stays null until InitEVOAdapter assigns it. UpdateJobHistory checks for null and only
        /// logs a warning, while GetSystemState reaches the null inside its try block and reports
        /// INDEFINITE.
        /// </summary>
        private static E2Adapter _e2Adapter;
        /// <summary>
        /// In scheduler mode the keys are process run ids converted to strings. Standard mode acts
        /// only when the dictionary holds exactly one entry, which it reads under the key "0".
        /// </summary>
        private static Dictionary<string, Job> _jobs;
        /// <summary>
        /// Shared by all sessions. The first constructed instance creates it, and
        /// SPlanner_PlanChanged moves its end time and progress.
        /// </summary>
        private static Run _actualRun;
        private static ServiceHost serviceHost = null;

        /// <summary>
        /// Set through IsBeginRunReceived. The next standard-mode poll consumes it: it resets the
        /// job id to "0", forces one change event, then clears the flag.
        /// </summary>
        private static bool _isBeginRunReceived = false;
        private static bool _isRunning = false;
        private static System.Windows.Forms.Timer _updateJobsTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Incremented once for each new scheduler job that this instance adds. It is never reset.
        /// </summary>
        private uint _JobCounter = 0;
        /// <summary>
        /// Holds the last user name that GetCurrentUserName fetched successfully, so a failed
        /// lookup returns the previous value, or empty in a new session.
        /// </summary>
        private string _currentUser = string.Empty;
        private static readonly object _padlockE2Adapter = new object();

        /// <summary>
        /// HandleInstrumentId rewrites a parsed serial number below this value into a combined id
        /// that includes the CPU id. A number at or above it is passed on unchanged.
        /// </summary>
        private static int _minValidInstrumentSerialNumber = 705000001;
        /// <summary>
        /// Records whether this instance has written the shortcut file, so creation and deletion
        /// each happen once per change in subscriptions rather than on every poll.
        /// </summary>
        private bool _internetShortcutCreated = false;

        /// <summary>
        /// When false, HandleInstrumentId skips every named-pipe query and sends an empty
        /// instrument id, still followed by the version fields.
        /// </summary>
        private static bool _needInstrumentId = false;
        #endregion

        #region Public Data Members
        public static E2Adapter E2Adapter
        {
            get { return _e2Adapter; }
            set { _e2Adapter = value; }
        }

        public static Dictionary<string, Job> Joblist
        {
            get { return _jobs; }
            set { _jobs = value; }
        }

        public static Run ActualRun
        {
            get { return _actualRun; }
            set { _actualRun = value; }
        }

        public static bool IsBeginRunReceived
        {
            get { return _isBeginRunReceived; }
            set { _isBeginRunReceived = value; }
        }

        public static bool IsRunning
        {
            get { return _isRunning; }
            set { _isRunning = value; }
        }

        public static bool NeedInstrumentId
        {
            get { return _needInstrumentId; }
            set { _needInstrumentId = value; }
        }

        #endregion

        /// <summary>
        /// WCF runs this for every session. The ?? keeps an existing run, so only the first call
        /// creates the INDEFINITE placeholder with empty name and id and MinValue times.
        /// </summary>
        public EVOAdapter()
        {
            _actualRun = _actualRun ?? new Run()
            {
                ActualSystemState = SystemState.INDEFINITE,
                Name = string.Empty,
                Id = string.Empty,
                Progress = 0,
                StartTime = DateTime.MinValue,
                EndTime = DateTime.MinValue
            };
        }

        #region Public Methods
        /// <summary>
        /// Empties the shared dictionary in place, so other holders of the reference see it empty.
        /// It does nothing if InitEVOAdapter has not yet created the dictionary.
        /// </summary>
        public static void ClearJobHistory()
        {
            if (_jobs != null) _jobs.Clear();
        }

        // this function is called when a new plan is produced
        private void SPlanner_PlanChanged(DateTime CurrentTime, DateTime ExpectedDuration, int Progress)
        {
            // Only the hour, minute and second of ExpectedDuration are used, so any day part is
            // dropped. For example, 01:30:00 becomes a 90-minute span, which is compared with the
            // run's current EndTime minus StartTime; events go out only when this span or the
            // progress differs.
            TimeSpan expDuration = new TimeSpan(ExpectedDuration.Hour, ExpectedDuration.Minute, ExpectedDuration.Second);
            TimeSpan actDuration = _actualRun.EndTime - _actualRun.StartTime;

            if ((expDuration != actDuration) || (Progress != _actualRun.Progress))
            {
                Log.LogDebug(string.Format("PlanChanged, CurrentTime:{0}, ExpectedDuration:{1}, Progress:{2}", CurrentTime.ToString(), ExpectedDuration.ToString(), Progress.ToString()));

                // Only STARTED and ENTERED jobs are moved. Each gets its own StartTime plus the
                // whole expected duration; for example, a job started at 10:00 with 00:45:00
                // expected ends at 10:45.
                foreach (Job job in _jobs.Values)
                {
                    if (job.ActualJobState == Job.JobState.STARTED || job.ActualJobState == Job.JobState.ENTERED)
                    {
                        job.EndTime = job.StartTime.AddSeconds(ExpectedDuration.TimeOfDay.TotalSeconds);

                        // Each job event has its own try block, so a failing subscriber for one
                        // job does not stop the remaining jobs or the run event that follows.
                        try
                        {
                            JobEventArgs args = new JobEventArgs()
                            {
                                Job = job
                            };
                            WCFEventHost.JobHandler(this, args);
                        }
                        catch (Exception e)
                        {
                            Log.LogError("Failed to raise newJob event", e);
                        }
                    }
                }

                try
                {
                    // Storing the new end and progress makes the next plan with the same
                    // whole-second duration and progress compare equal at the check above, so it
                    // raises nothing.
                    _actualRun.EndTime = _actualRun.StartTime.AddSeconds(ExpectedDuration.TimeOfDay.TotalSeconds);
                    _actualRun.Progress = Progress;

                    RunEventArgs args = new RunEventArgs()
                    {
                        ChangedRun = _actualRun
                    };
                    WCFEventHost.RunHandler(this, args);
                }
                catch (Exception e)
                {
                    Log.LogError("Failed to raise newRun event", e);
                }
            }
        }

        /// <summary>
        /// The service hosts open before the dictionary and adapter exist, so a client call
        /// arriving that early can find _jobs null. Each call replaces the dictionary, which
        /// discards earlier job history.
        /// </summary>
        public void InitEVOAdapter()
        {
            StartWCFServer();
            _jobs = new Dictionary<string, Job>();

            Log.LogDebug("Create E2Adapter");
            _e2Adapter = new E2Adapter(null, "TELDARA Driver");
            while (_e2Adapter == null)
            {
                Log.LogInfo("Failed to init E2Adapter.");
                Thread.Sleep(3000);
                _e2Adapter = new E2Adapter(null, "TELDARA Driver");
            }
        }

        /// <summary>
        /// Polls the jobs every JOB_POLL_INTERVAL ms on the calling thread (the driver's background
        /// worker) and follows the planner's plan changes once the scheduler is attached.
        /// </summary>
        public void Start()
        {
            // The planner may not exist yet when polling begins, so it is checked on every cycle,
            // and the local flag makes the handler attach only once per Start call.
            bool planChangedAttached = false;
            while (true)
            {
                try
                {
                    if (!planChangedAttached && _e2Adapter.EVOsystem.SchedulerPlanner != null)
                    {
                        _e2Adapter.EVOsystem.SchedulerPlanner.PlanChanged += SPlanner_PlanChanged;
                        planChangedAttached = true;
                    }
                    // Any exception, including a null adapter, is logged and the loop continues.
                    // The sleep runs either way, so failures retry every JOB_POLL_INTERVAL ms and
                    // Start never returns.
                    UpdateJobHistory();
                }
                catch (Exception e)
                {
                    Log.LogError("Job update failed", e);
                }
                Thread.Sleep(JOB_POLL_INTERVAL);
            }
        }

        private const int JOB_POLL_INTERVAL = 2000;

        /// <summary>
        /// Queries WMI for Win32_Processor instances and returns the ProcessorId of the first one.
        /// The result is empty when no instance exists; a null property throws into the caller's
        /// catch.
        /// </summary>
        private static string GetCPUID()
        {
            string cpuID = string.Empty;
            ManagementClass mc = new ManagementClass("win32_processor");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                // cpuID is still empty on the first pass, so this branch always runs once and the
                // break stops after the first processor.
                if (cpuID == "")
                {
                    cpuID = mo.Properties["processorID"].Value.ToString();
                    break;
                }
            }
            return cpuID;
        }

        #region WCF Server

        /// <summary>
        /// The event host starts only if the service host opened, because any exception jumps to
        /// the catch, which logs the failure and shows the message dialog.
        /// </summary>
        public static void StartWCFServer()
        {
            Log.LogDebug("Starting WCF servers");
            try
            {
                // The host is created for this type, so WCF creates a new EVOAdapter per session;
                // only the first construction creates the shared _actualRun.
                serviceHost = new ServiceHost(typeof(EVOAdapter));
                serviceHost.Open();

                WCFEventHost.StartWCFServer();
            }
            catch (Exception exc)
            {
                string message = TELDARA_EVOwareDriver_Strings.TELDARA_EVO_001_006;
                Log.LogError(message, exc);
                CEDWrapper.ShowInfo("TELDARA_EVO_001_006", message);
            }
        }

        /// <summary>
        /// Nulling the host makes a repeated call skip Close. The event host is stopped on every
        /// call.
        /// </summary>
        public static void StopWCFServer()
        {
            Log.LogDebug("Stopping WCF servers");

            if (serviceHost != null)
            {
                serviceHost.Close();
                serviceHost = null;
            }
            WCFEventHost.StopWCFServer();
        }
        #endregion

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public Job GetJob(string jobId)
        {
            if (Joblist.ContainsKey(jobId))
                return Joblist[jobId];
            else
                return null;
        }

        /// <summary>
        /// Takes the first URI from the event host and reads the data directory from a value under
        /// HKLM. It writes database\tools\TELDARAWebsite.url, overwriting any existing file, as two
        /// lines: the section header and "URL=" followed by the URI.
        /// </summary>
        private void CreateInternetShortcut()
        {
            try
            {
                Log.LogDebug("create Internet Shortcut");

                List<string> uris = WCFEventHost.GetDisplaySystemURIs();

                if (uris.Count > 0)
                {
                    string uri = uris[0];
                    string shortcutName = "TELDARAWebsite";
                    string evowareBaseDirKey = @"SOFTWARE\Garlario\Evoware";

                    Microsoft.Win32.RegistryKey evowareBaseRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(evowareBaseDirKey);
                    string dataDirectory = evowareBaseRegistryKey.GetValue("EVOwareData").ToString();
                    string path = System.IO.Path.Combine(dataDirectory, "database\\tools\\" + shortcutName + ".url");
                    using (FileStream file = System.IO.File.Create(path))
                    {
                        string content = "[InternetShortcut]\r\n";
                        content += "URL=" + uri;
                        Byte[] info = new UTF8Encoding(true).GetBytes(content);
                        file.Write(info, 0, info.Length);
                    }
                }
                else
                {
                    Log.LogDebug("GetDisplaySystemURIs returned no items");
                }
            }
            catch (Exception exc)
            {
                Log.LogError("Failed to create Internet Shortcut", exc);
            }
        }

        /// <summary>
        /// Builds the same path as CreateInternetShortcut. File.Delete does not throw when the file
        /// is absent, so only registry or access failures reach the log.
        /// </summary>
        private void DeleteInternetShortcut()
        {
            try
            {
                Log.LogDebug("Delete Internet Shortcut");
                string shortcutName = "TELDARAWebsite";
                string evowareBaseDirKey = @"SOFTWARE\Garlario\Evoware";

                Microsoft.Win32.RegistryKey evowareBaseRegistryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(evowareBaseDirKey);
                string dataDirectory = evowareBaseRegistryKey.GetValue("EVOwareData").ToString();
                string path = System.IO.Path.Combine(dataDirectory, "database\\tools\\" + shortcutName + ".url");
                System.IO.File.Delete(path);
            }
            catch (Exception exc)
            {
                Log.LogError("Failed to delete Internet Shortcut", exc);
            }
        }

        /// <summary>
        /// Sends a fixed command over the named pipe and returns true only for a non-empty reply
        /// ending in "-S". Any other reply means not simulated.
        /// </summary>
        public bool IsSimulationMode()
        {
            bool result = false;
            string retPipe = EVOwareNamedPipeWrapper.ContactNamedPipe("COMMAND;M1RFV");

            if (retPipe != string.Empty)
            {
                if (retPipe.EndsWith("-S"))
                {
                    return true;
                }
            }

            return result;
        }

        public static bool IsEvoConnectedAndUsable()
        {
            bool result = false;
            string retPipe = EVOwareNamedPipeWrapper.ContactNamedPipe("GetSystemInfo;");
            Log.LogDebug("retPipe:" + retPipe);
            // The reply needs at least eight fields, because indexes 5 and 7 are read; a
            // shorter reply counts as not usable.
            string[] retPipeSplitted = retPipe.Split(';');
            // Example: a reply split into eight fields with "0" first, field 5 other than "0" and
            // field 7 other than "1" returns true. The same reply with field 7 equal to "1"
            // returns false.
            if (retPipeSplitted.Length > 7)
            {
                Log.LogDebug("retPipeSplitted0:" + retPipeSplitted[0]);
                Log.LogDebug("retPipeSplitted5:" + retPipeSplitted[5]);
                Log.LogDebug("retPipeSplitted7:" + retPipeSplitted[7]);
                if (retPipeSplitted[0] == "0") //EVOware response is alive
                {
                    //5 = means "Standby"
                    //7 = system busy, running (1 yes, 0 no)
                    if ((retPipeSplitted[5] != "0") && (retPipeSplitted[7] != "1"))
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Runs on every poll from Start and returns the live shared dictionary rather than a copy.
        /// </summary>
        public Dictionary<string, Job> UpdateJobHistory()
        {
            if (_e2Adapter != null)
            {
                // Subscribers exist only when the callback is set and the count is above zero. On
                // the first poll that sees them, the shortcut is created, then the instrument id
                // is sent, then the current user.
                if (WCFEventHost.InfoBrokerCallback != null && WCFEventHost.GetNumberOfSubscriptions() > 0)
                {
                    if (!_internetShortcutCreated)
                    {
                        Log.LogDebug("Infobroker has subscribed");
                        CreateInternetShortcut();
                        _internetShortcutCreated = true;
                        Log.LogInfo("Internet shortcut created");
                        HandleInstrumentId();
                        HandleCurrentUser();
                    }
                }
                else
                {
                    // Runs once when the subscribers disappear, because the flag is cleared
                    // afterwards.
                    if (_internetShortcutCreated)
                    {
                        Log.LogDebug("Infobroker has unsubscribed");
                        DeleteInternetShortcut();
                        _internetShortcutCreated = false;
                        Log.LogInfo("Internet shortcut deleted");
                    }
                }

                Log.LogDebug("UpdateJobHistory");

                // A mode other than standard is read from the scheduler's process list. Standard
                // mode is read from the UI state machine.
                if (!_e2Adapter.EVOsystem.IsEvowareInStandardMode())
                {
                    Log.LogDebug("UpdateJobHistory PLUS");

                    List<SProcess> processes = _e2Adapter.GetProcesses();
                    Log.LogDebug("Number of processes:" + processes.Count);

                    foreach (SProcess sProcess in processes)
                    {
                        // Each process becomes a fresh Job. Processes that later vanish from the
                        // list stay in the dictionary with their last state.
                        Job currentJob = GetJobFromProcess(sProcess);

                        string jobId = currentJob.Id;
                        Log.LogDebug("jobId:" + jobId.ToString());
                        if (_jobs.ContainsKey(jobId))
                        {
                            // A known id only compares states. The fresh job's placeholder times
                            // are ignored there.
                            UpdateJob(jobId, currentJob);
                        }
                        else
                        {
                            // A new job gets a provisional one-minute span from now.
                            // SPlanner_PlanChanged later replaces it with the planned duration.
                            currentJob.StartTime = DateTime.Now;
                            currentJob.EndTime = currentJob.StartTime.AddMinutes(1);
                            _jobs.Add(jobId, currentJob);

                            _JobCounter++;

                            try
                            {
                                JobEventArgs args = new JobEventArgs() { Job = currentJob };
                                WCFEventHost.JobHandler(this, args);
                            }
                            catch (Exception e)
                            {
                                Log.LogError("Failed to raise newJob event", e);
                            }
                        }
                    }
                }
                else
                {
                    Log.LogDebug("UpdateJobHistory STD");

                    // Standard mode acts only on a single stored job. If that entry has a key
                    // other than "0", the indexer throws and Start logs it.
                    if (_jobs.Count == 1)
                    {
                        bool jobChanged = false;

                        Job actualJob = _jobs["0"];

                        if (_isBeginRunReceived)
                        {
                            actualJob.Id = "0";
                            jobChanged = true;
                            _isBeginRunReceived = false;
                        }

                        // Running maps to STARTED, finished to FINISHED and paused to SUSPENDED.
                        // Any other state leaves the job untouched, and only running and paused
                        // stretch the end time.
                        E2UiStateBase actState = _e2Adapter.StateMachine.GetCurrentState();

                        if (actState is RunRunningState)
                        {
                            if (actualJob.ActualJobState != Job.JobState.STARTED)
                            {
                                actualJob.ActualJobState = Job.JobState.STARTED;
                                jobChanged = true;
                            }

                            ProlongateScriptDurationIfNecessary(actualJob, ref jobChanged);
                        }
                        else if (actState is RunFinishedState)
                        {
                            if (actualJob.ActualJobState != Job.JobState.FINISHED)
                            {
                                actualJob.ActualJobState = Job.JobState.FINISHED;
                                jobChanged = true;
                            }
                        }
                        else if (actState is RunPausedState)
                        {
                            if (actualJob.ActualJobState != Job.JobState.SUSPENDED)
                            {
                                actualJob.ActualJobState = Job.JobState.SUSPENDED;
                                jobChanged = true;
                            }

                            ProlongateScriptDurationIfNecessary(actualJob, ref jobChanged);
                        }

                        // At most one event per poll, however many fields changed.
                        if (jobChanged)
                        {
                            try
                            {
                                JobEventArgs args = new JobEventArgs() { Job = actualJob };
                                WCFEventHost.JobHandler(this, args);
                            }
                            catch (Exception e)
                            {
                                Log.LogError("Failed to raise newJob event", e);
                            }
                        }
                    }
                }
            }
            else
            {
                Log.LogWarn("E2Adapter not initialized");
            }

            return _jobs;
        }

        /// <summary>
        /// Raises the user event only when the fetched name differs from the one last published, so
        /// repeated calls with the same user send nothing. A non-success result changes nothing and
        /// logs nothing.
        /// </summary>
        public void HandleCurrentUser()
        {
            Log.LogDebug("GetCurrentUserName");
            try
            {
                StringParameter result = E2Adapter.GetCurrentUser();
                if (result.Result == EvoConstants.TestResultType.SUCCESS)
                {
                    if (result.DataStr != WCFEventHost.CurrentUserName)
                    {
                        WCFEventHost.CurrentUserName = result.DataStr;
                        WCFEventHost.UserHandler(this, WCFEventHost.CurrentUserName);
                    }
                }
            }
            catch (Exception exc)
            {
                Log.LogError("Error in method:GetCurrentUserName", exc);
            }

            Log.LogDebug("GetCurrentUserName:" + WCFEventHost.CurrentUserName);
        }

        /// <summary>
        /// Builds "instrumentId$version$assemblyVersion" and sends it through InstrumentIdHandler.
        /// Any exception, including one from the reply parsing or GetCPUID, skips the send
        /// entirely.
        /// </summary>
        public void HandleInstrumentId()
        {
            try
            {
                string instrumentId = string.Empty;

                if (NeedInstrumentId)
                {
                    // The checks run in order: usable first, then simulation, then the id query.
                    // The first two leave the id empty, which later fails to parse and takes the
                    // error branch.
                    if (!IsEvoConnectedAndUsable())
                    {
                        Log.LogDebug("EVOware is not connected and usable.");
                        instrumentId = string.Empty;
                    }
                    else if (IsSimulationMode())
                    {
                        Log.LogDebug("EVOware is in simulation mode.");
                        instrumentId = string.Empty;
                    }
                    else
                    {
                        string retPipe = EVOwareNamedPipeWrapper.ContactNamedPipe("COMMAND;M1RFV2");
                        Log.LogDebug("COMMAND;M1RFV2 result:" + retPipe);

                        // A usable reply must start with '0', and the id is its second
                        // ';'-separated field. A reply of just "0" has no second field, so the
                        // index throws into the outer catch and nothing is sent.
                        if ((retPipe.Length <= 0) || (retPipe[0] != '0'))
                        {
                            instrumentId = string.Empty;
                        }
                        else
                        {
                            instrumentId = retPipe.Split(';')[1];
                        }
                    }

                    Log.LogDebug("InstrumentId: " + instrumentId);
                    bool valid = false;
                    int snr = -1;
                    // Example: "12345" parses and is below the threshold, so it becomes
                    // "InstrumentID_12345_CPUID_" plus the processor id. A number at or above the
                    // threshold keeps its plain text, and negative numbers also take the combined
                    // form.
                    if (Int32.TryParse(instrumentId, out snr))
                    {
                        if (snr < _minValidInstrumentSerialNumber)
                        {
                            valid = true;
                            instrumentId = "InstrumentID_" + snr + "_CPUID_" + GetCPUID();
                            Log.LogInfo("InstrumentID: " + instrumentId);
                        }
                        else
                        {
                            valid = true;
                        }
                    }
                    else
                    {
                        // Also reached for the empty ids from the not-usable and simulation
                        // branches. A second simulation check decides between showing the dialog
                        // and only logging.
                        string ErrorMessage = TELDARA_EVOwareDriver_Strings.TELDARA_EVO_001_002;
                        Log.LogError(ErrorMessage);
                        valid = false;

                        try
                        {
                            if (!IsSimulationMode())
                            {
                                CEDWrapper.ShowInfo("TELDARA_EVO_001_002", ErrorMessage);
                            }
                            else
                            {
                                //dont spoil CI tests
                                Log.LogError("You are in simulation mode. Simulation mode is not supported for TELDARAOverInternet!");
                            }
                        }
                        catch (Exception exc)
                        {
                            Log.LogError("Error showing Errordialog", exc);
                        }
                    }

                    if (!valid)
                    {
                        instrumentId = string.Empty;
                    }
                }
                else
                {
                    instrumentId = string.Empty;
                }

                // A failed version lookup is logged but not fatal, so the version field may be
                // empty in the payload.
                string evowareVersion = string.Empty;
                bool runningInWin7orXP = true;
                bool success = EVOwareNamedPipeWrapper.GetEVOWareVersion(out evowareVersion, out runningInWin7orXP);
                if (!success)
                {
                    Log.LogError("Failed to get EVOWareVersion");
                }
                Log.LogDebug("EVOWareVersion: " + evowareVersion);

                string driverAssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                Log.LogDebug("driverAssemblyVersion: " + driverAssemblyVersion);

                // With an empty id the payload starts with "$", for example "$<version>$<assembly
                // version>".
                string result = string.Format("{0}${1}${2}", instrumentId, evowareVersion, driverAssemblyVersion);
                WCFEventHost.InstrumentIdHandler(this, result);
            }
            catch (Exception exc)
            {
                Log.LogError("Failed to get instrument id", exc);
            }
        }

        private void ProlongateScriptDurationIfNecessary(Job actual, ref bool jobChanged)
        {
            // Elapsed time since the job's StartTime, compared below against the span the job
            // currently expects.
            TimeSpan running = DateTime.Now.Subtract(actual.StartTime);
            //Add 12 extra second to measured runtime to prevent overpassing approx. end
            running = running.Add(new TimeSpan(0, 0, 12));

            TimeSpan expected = actual.EndTime.Subtract(actual.StartTime);

            // Example: a job from 10:00 expected until 10:10, at 10:09:50, has 9:50 plus 12 s,
            // which reaches 10:00, so the end moves to 10:20. A span of two hours would instead
            // get one hour added.
            if (running.Ticks >= expected.Ticks)
            {
                if (expected.TotalHours >= 1)
                {
                    actual.EndTime = actual.EndTime.Add(new TimeSpan(1, 0, 0));
                }
                else
                {
                    // Below one hour the span is doubled from the start. If EndTime equals
                    // StartTime the span stays zero, so EndTime does not move but jobChanged is
                    // still set on every call.
                    actual.EndTime = actual.StartTime.Add(new TimeSpan(expected.Ticks * 2));
                }

                jobChanged = true;
            }
        }

        /// <summary>
        /// Copies only the state onto the stored job and stamps its EndTime with now. The stored
        /// name and StartTime stay as first recorded, and the event carries the stored object.
        /// </summary>
        private void UpdateJob(string jobId, Job actualJob)
        {
            actualJob.Id = jobId;

            bool jobChanged = false;
            // Once a stored job is ABORTED it is frozen, so a process moving from suspended back
            // to running never changes it.
            if (_jobs[jobId].ActualJobState == Job.JobState.ABORTED)
                return; // don't propagate change state if aborted job
            if (_jobs[jobId].ActualJobState != actualJob.ActualJobState)
            {
                jobChanged = true;
                _jobs[jobId].ActualJobState = actualJob.ActualJobState;
                _jobs[jobId].EndTime = DateTime.Now;
            }

            if (jobChanged)
            {
                try
                {
                    JobEventArgs args = new JobEventArgs() { Job = _jobs[jobId] };
                    WCFEventHost.JobHandler(this, args);
                }
                catch (Exception e)
                {
                    Log.LogError("Failed to raise newJob event", e);
                }
            }
        }

        private Job GetJobFromProcess(SProcess sProcess)
        {
            Job currentJob = new Job();
            currentJob.Id = sProcess.ProcessRunId.ToString();
            currentJob.Name = sProcess.ProcessName;
            currentJob.StartTime = DateTime.Now;
            currentJob.EndTime = DateTime.Now;

            // Both suspending and suspended map to ABORTED, prepared maps to ENTERED, and any
            // status not listed becomes INDEFINITE.
            switch (sProcess.SchedulerState)
            {
                case SC_ProcessStatus.PRSTA_ES_Running:
                    currentJob.ActualJobState = Job.JobState.STARTED;
                    break;
                case SC_ProcessStatus.PRSTA_ES_Suspending:
                    currentJob.ActualJobState = Job.JobState.ABORTED;
                    break;
                case SC_ProcessStatus.PRSTA_ES_Terminated:
                    currentJob.ActualJobState = Job.JobState.FINISHED;
                    break;
                case SC_ProcessStatus.PRSTA_ES_Prepared:
                    currentJob.ActualJobState = Job.JobState.ENTERED;
                    break;
                case SC_ProcessStatus.PRSTA_ES_Suspended:
                    currentJob.ActualJobState = Job.JobState.ABORTED;
                    break;
                default:
                    currentJob.ActualJobState = Job.JobState.INDEFINITE;
                    break;
            }
            return currentJob;
        }

        /// <summary>
        /// Returns the first STARTED job in dictionary enumeration order, or null if none is
        /// started.
        /// </summary>
        public Job GetRunningJob()
        {
            foreach (Job currentJob in _jobs.Values)
            {
                if (currentJob.ActualJobState == Job.JobState.STARTED)
                {
                    return currentJob;
                }
            }
            return null;
        }

        public string GetApplicationName()
        {
            return "Freedom EVOware";
        }

        /// <summary>
        /// Unlike HandleCurrentUser, this raises no event and stores the name only in this
        /// session's instance.
        /// </summary>
        public string GetCurrentUserName()
        {
            Log.LogDebug("GetCurrentUserName");
            try
            {
                StringParameter result = _e2Adapter.GetCurrentUser();
                if (result.Result == EvoConstants.TestResultType.SUCCESS)
                {
                    _currentUser = result.DataStr;
                }
                else
                    Log.LogError("Failed to GetCurrentUserName" + result.ResultStr);
            }
            catch (Exception exc)
            {
                Log.LogError("Error in method:GetCurrentUserName", exc);
            }

            Log.LogDebug("GetCurrentUserName:" + _currentUser);
            return _currentUser;
        }

        /// <summary>
        /// Copies the values into a new array, so the caller gets its own array that still holds
        /// the shared Job objects. It returns an empty array when the dictionary does not exist.
        /// </summary>
        public Job[] GetAllJobs()
        {
            Log.LogDebug("GetAllJobs");
            Job[] jobs = new Job[0];
            try
            {
                if (_jobs != null)
                {
                    Dictionary<string, Job>.ValueCollection.Enumerator jobsEnumerator = _jobs.Values.GetEnumerator();
                    jobs = new Job[_jobs.Values.Count];

                    for (int i = 0; i < _jobs.Values.Count; i++)
                    {
                        jobsEnumerator.MoveNext();
                        jobs[i] = jobsEnumerator.Current;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError("Failed to get jobs", e);
            }

            Log.LogDebug("GetAllJobs finished. Jobs:" + jobs.Length);
            return jobs;
        }

        /// <summary>
        /// These message queries always return empty arrays.
        /// </summary>
        public Message[] GetAllInfos()
        {
            Log.LogDebug("GetAllInfos");
            return new Message[] { };
        }

        public Message[] GetAllWarnings()
        {
            Log.LogDebug("GetAllWarnings");
            return new Message[] { };
        }

        public Message[] GetAllErrors()
        {
            Log.LogDebug("GetAllErrors");
            return new Message[] { };
        }

        public Message[] GetAllComments()
        {
            Log.LogDebug("GetAllComments");
            return new Message[] { };
        }

        /// <summary>
        /// Pause, stop and continue report success without contacting the system.
        /// </summary>
        public ReturnParameter PauseSystem()
        {
            ReturnParameter pausePar = new ReturnParameter() { Success = true };
            return pausePar;
        }

        public ReturnParameter StopSystem()
        {
            ReturnParameter abortPar = new ReturnParameter() { Success = true };
            return abortPar;
        }

        public ReturnParameter ContinueSystem()
        {
            ReturnParameter resumePar = new ReturnParameter() { Success = true };
            return resumePar;
        }

        /// <summary>
        /// GetSystemState uses this to report ERRORSTATE in scheduler mode. It returns false when
        /// no dictionary exists.
        /// </summary>
        public bool IsAnyJobStopped()
        {
            if (_jobs != null)
            {
                foreach (Job job in _jobs.Values)
                {
                    if (job.ActualJobState == Job.JobState.ABORTED)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public Run GetRun()
        {
            Log.LogDebug("GetRun");
            return _actualRun;
        }

        public SystemState GetSystemState()
        {
            Log.LogDebug("GetSystemState");
            SystemState state = SystemState.INDEFINITE;
            // A pending user prompt overrides every other source and reports WAITING.
            if (WCFEventHost.IsUserPromptPending)
            {
                state = SystemState.WAITING;
                Log.LogDebug("GetSystemState: " + state.ToString());
                return state;
            }
            try
            {
                // Idle, ready and finished all count as READY. Aborted and initialize count as
                // ERRORSTATE.
                if (_e2Adapter.EVOsystem.IsEvowareInStandardMode())
                {
                    var actState = _e2Adapter.StateMachine.GetCurrentState();
                    if ( actState.Type.Equals(E2UiStateType.SYSTEM_IDLE) || actState.Type.Equals(E2UiStateType.RUN_READY)
                    ||   actState.Type.Equals(E2UiStateType.RUN_FINISHED) )
                    {
                        state = SystemState.READY;
                    }
                    else if (actState.Type.Equals(E2UiStateType.RUN_PAUSED))
                    {
                        state = SystemState.SUSPENDED;
                    }
                    else if (actState.Type.Equals(E2UiStateType.RUN_RUNNING))
                    {
                        state = SystemState.RUNNING;
                    }
                    else if (actState.Type.Equals(E2UiStateType.RESUMING))
                    {
                        state = SystemState.RUNNING;
                    }
                    else if (actState.Type.Equals(E2UiStateType.INITIALIZE) || actState.Type.Equals(E2UiStateType.RUN_ABORTED))
                    {
                        state = SystemState.ERRORSTATE;
                    }
                    else if (actState.Type.Equals(E2UiStateType.PAUSING))
                    {
                        state = SystemState.SUSPENDING;
                    }
                    else
                    {
                        // Any state type not listed above is reported as RUNNING.
                        state = SystemState.RUNNING;
                    }
                }
                else
                {
                    // A new scheduler object is created on every call to read the planner's
                    // current status.
                    Main scheduler = new MainClass();
                    Planner planner = scheduler.GetPlanner();
                    SC_PlannerStatus currentPlannerStatus = planner.Status;

                    // The status is tested as bit flags, and PlanComplete is checked first, so a
                    // status with both flags set reports READY.
                    if ((Convert.ToUInt32(currentPlannerStatus) & Convert.ToUInt32(SC_PlannerStatus.PLSTA_PlanComplete)) != 0)
                    {
                        state = SystemState.READY;
                    }
                    else if ((Convert.ToUInt32(currentPlannerStatus) & Convert.ToUInt32(SC_PlannerStatus.PLSTA_StopComplete)) != 0)
                    {
                        state = SystemState.SUSPENDED;
                    }
                    else if (IsAnyJobStopped())
                    {
                        state = SystemState.ERRORSTATE;
                    }
                    else
                    {
                        state = SystemState.RUNNING;
                    }
                }

                Log.LogDebug("GetSystemState: " + state.ToString());
                return state;
            }
            catch (Exception e)
            {
                Log.LogError("Failed to GetSystemState", e);
            }
            // Reached only through the catch, so any failure while reading the state is reported
            // as INDEFINITE.
            state = SystemState.INDEFINITE;
            Log.LogDebug("GetSystemState: " + state.ToString());
            return state;
        }
        #endregion
    }
}
