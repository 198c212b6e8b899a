/*
 * Connects this adapter to EVOware: the constructor links a new state machine and system object to
 * each other, sets the MCS device name, turns off XML validation for outgoing messages, subscribes
 * to EVOware UI status messages and only then creates the SchedulerProphet. Incoming UI status
 * messages update the system's current UI state, except for "busy". GetCurrentUser reports the
 * taken-over login unless the system is busy, and GetProcesses hands process scanning to the
 * SchedulerProphet.
 */
#region Using directives.

using System;
using System.Collections.Generic;
using Garlario.TELDARA.EvoSystemAdapter.Scheduling.EVOWare2;
using Garlario.TELDARA.EvoSystemAdapter.Systems;
using Garlario.TELDARA.EvoSystemAdapter.E2State;
using Garlario.TELDARA.Shared;
using Garlario.TELDARA.Shared.Parameters;
using Garlario.TELDARA.Global;
using Garlario.LoggerWrapper;
using Garlario.MCS;
using Garlario.MCS.CommonMessages;
using Garlario.MCS.Messages.Standard;
using Garlario.MCS.Messages.Standard.EVOware;
using Garlario.UserManagement.Security;

#endregion

namespace Garlario.TELDARA.EvoSystemAdapter.Adapters
{
    public class E2Adapter : IEvoAdapter
    {
        #region Properties

        public SchedulerProphet SchedulerProphet
        {
            get { return _schedulerProphet; }
            set { _schedulerProphet = value; }
        }

        public E2System EVOsystem { get { return _system; } }
        public E2StateMachine StateMachine { get { return _stateMachine; } }

        #endregion

        #region Fields

        private E2System _system = null;
        private E2StateMachine _stateMachine = null;
        private SchedulerProphet _schedulerProphet = null;

        // Try to reduce code by simply following the state machine.
        private EVOwareUIStatus _evoUiStatus = null;

        private bool _allStopped = false;
        private string _stdScriptName = string.Empty;

        #endregion

        #region Constructor.

        public E2Adapter(ICedForwarder forwarder, string ownDeviceName)
        {
            // Initialize EVOware system.
            _stateMachine = new E2StateMachine();
            // The system receives the state machine, and the next line hands the system back to
            // the state machine, so each can reach the other; the state machine must exist first.
            _system = new E2System(_stateMachine);
            _stateMachine.SetE2System(_system);

            // Set McsDeviceName.
            DevicenameSetter.SetMcsDeviceName("CNSE2ADAPTER");

            // Avoid automatic UseXMLValidating = true for sending messages.
            Interface.Instance.SchemaLocationProvider.UseXMLValidating = false;

            // Subscribe to MCS messages.
            SubscribeToMcsMessages();

            // Initialize SchedulerProphet. (After MCS messages!)
            _schedulerProphet = new SchedulerProphet();
        }

        #endregion

        #region Public methods.

        public StringParameter GetCurrentUser()
        {
            StringParameter result;

            string loginName = string.Empty;
            string strResult = string.Empty;
            string additionalErrorInformation = string.Empty;
            EvoConstants.TestResultType resultCode = EvoConstants.TestResultType.SUCCESS;

            // The status is read once here; only Busy is rejected, and every other state goes on
            // to take over the login.
            EvoConstants.EvoSysState evoSysState = this._system.GetEvoSysStatus();

            // Check for correct state.
            if (evoSysState == EvoConstants.EvoSysState.Busy)
            {
                resultCode = EvoConstants.TestResultType.UnableToExecute;
                strResult = "EVOWare is not in the correct state to get runnables information.";
                result = new StringParameter(resultCode, loginName, strResult, additionalErrorInformation);
            }
            else
            {
                // "login" cannot be null, otherwise exception!
                string login = string.Empty;
                // A null result means no user could be taken over; the call still yields a result
                // below, just with an empty login and UnableToExecute.
                MembershipUser user = Membership.TakeOverLogin("DepositLoginEvoware", false);
                // Enter this branch when no user could be taken over.
                if (user == null)
                {
                    resultCode = EvoConstants.TestResultType.UnableToExecute;
                    string errMsg = string.Format((string)LanguageDependantStrings_Posix.EVO_ESA_001_002, "GetCurrentUser()");
                    Log.LogError(errMsg);

                    try
                    {
                        // Any exception from building or sending this message is swallowed, so a
                        // failure here never stops the result from being returned.
                        FactsProtocol factsProtocol = new FactsProtocol("TELDARA", "", errMsg, FactsProtocol.T_FACTSPROTOCOL_STATUS.STATUS_FAILED, "", "", "", LanguageDependantStrings_Posix.EVO_ESA_001_002.Key, new FactsProtocol.TimeLong(), new FactsProtocol.TimeLong());
                        factsProtocol.Send();
                    }
                    catch 
                    {
                        // nothing to do if we can't send an FACTS message
                        // TELDARA message logging will write an error anyway.
                    }
                }

                // Stays empty if TakeOverLogin returned no user.
                login = user != null ? user.UserName : login;
                // loginName is never filled and stays empty; the taken-over user name is passed
                // separately as the fifth argument.
                result = new StringParameter(resultCode, loginName, strResult, additionalErrorInformation, login);
            }

            return result;
        }

        public List<SProcess> GetProcesses()
        {            
            // Returns the prophet's list as is, with no filtering or copying here.
            List<SProcess> list = _schedulerProphet.ScanProcesses();
            return list;
        }

        #endregion

        #region Protected methods

        private void ProlongateScriptDurationIfNecessary(RunnableBase actual)
        {
            // Example: expected 30 min, started 29 min 55 s ago, so 29:55 + 12 s = 30:07 reaches
            // the limit and, being under an hour, the duration doubles to 60 min. With an expected
            // 2 h and 2 h elapsed, one hour is added, giving 3 h.
            TimeSpan runningTime = System.DateTime.Now.Subtract(actual.StartTime);
            // Need a certain amount of additional time to parse protocol file in any case.
            runningTime = runningTime.Add(new TimeSpan(0, 0, 12));

            // Add one hour for every hour that passed.
            if (runningTime.Ticks >= actual.ExpectedDuration.Ticks)
            {
                if (actual.ExpectedDuration.TotalHours >= 1)
                    actual.ExpectedDuration = actual.ExpectedDuration.Add(new TimeSpan(1, 0, 0));
                else
                    actual.ExpectedDuration = new TimeSpan(2 * actual.ExpectedDuration.Ticks);
            }
        }

        #endregion

        #region Private methods.

        /// <summary>
        /// Subscribes to MCS messages.
        /// </summary>
        private void SubscribeToMcsMessages()
        {
            // The result of Subscribe is kept in _evoUiStatus so UnsubscribeFromMcsMessages can
            // later call Unsubscribe on it; each incoming message is routed to OnEVOWareUIStatus.
            _evoUiStatus = (EVOwareUIStatus)new EVOwareUIStatus().Subscribe(OnEVOWareUIStatus);
        }

        /// <summary>
        /// Unsubscribe from MCS messages.
        /// </summary>
        private void UnsubscribeFromMcsMessages()
        {
            // first unsubscribe, then set to null.
            if (_evoUiStatus != null)
            {
                _evoUiStatus.Unsubscribe();
                _evoUiStatus = null;

                // Clears the cached UI state, because no further status messages will arrive to
                // refresh it.
                _system.CurrentEvowareUiState = "";
            }
        }

        private void OnBeginRun(Message msg)
        {
        }

        private void OnEVOWareUIStatus(Message message)
        {
            EVOwareUIStatus msg = (EVOwareUIStatus)message;
            Log.LogDebug("OnEVOWareUIStatus:" + msg.Status);

            // The check trims the status and ignores case, so " Busy " is skipped as well and the
            // previous state is kept; any other status is stored exactly as received, untrimmed.
            if (!msg.Status.Trim().ToLower().Equals("busy"))
            {
                _system.CurrentEvowareUiState = msg.Status;
            }
        }

        #endregion
    }
}
