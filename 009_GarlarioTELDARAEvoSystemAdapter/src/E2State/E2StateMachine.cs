using System;
using System.Collections.Generic;
using Garlario.TELDARA.Global;
using static Garlario.TELDARA.Global.EvoConstants;
using Garlario.TELDARA.EvoSystemAdapter.Systems;
using Garlario.LoggerWrapper;


namespace Garlario.TELDARA.EvoSystemAdapter.E2State
{
    /// <summary>
    /// Monitor-Pattern for E2 environment. Can be retrieved any time from the
    /// SystemAdapter.
    /// Evoware knows these states PlusPostInitRun, StdPlusTime_None, PlusMainRun_WaitForInit, PlusFileSelection,
    /// PlusRunTime_WaitForRun, PlusStartupSelection, PlusRunTime_Started, PlusRunTime_Finished,
    /// PlusRunTime_Cancelled
    /// </summary>
    public class E2StateMachine
    {
        public const string S_LOGIN = "Login";

        public const string S_STARTUPSELECTION_STD = "StdStartupSelection";

        public const string S_STARTUPSELECTION_PLUS = "PlusStartupSelection";

        public const string S_FILESELECTION_STD = "StdFileSelection";

        //NOTE: PlusPostInitRun is non-public because it only lasts an artifact state.
        public const string S_FILESELECTION_PLUS = "PlusFileSelection"; 

        public const string S_RUNIDLE_STD = "StdRunTime_Idle";

        public const string S_RUNIDLE_PLUS = "PlusRunTime_Started";

        public const string S_RUNINITIALIZING_STD = "StdRunTime_Initialization";

        public const string S_RUNINITIALIZING_PLUS = "PlusRunTime_Initialization";

        public const string S_RUNRUNNING_STD = "StdRunTime_Running";

        public const string S_RUNRUNNING_PLUS = "PlusRunTime_Running";

        public const string S_RUNPAUSED_STD = "StdRunTime_Paused";

        public const string S_RUNPAUSED_PLUS = "PlusRunTime_Paused";

        public const string S_RUNFINISHED_STD = "StdRunTime_Finished";

        public const string S_RUNFINISHED_PLUS = "PlusRunTime_Finished";

        public const string S_RUNPAUSEDREQUESTED_PLUS = "PlusRunTime_PausedRequest";
        public const string S_RUNSTOPREQUESTED_PLUS = "PlusRunTime_StopRequest";
        public const string S_RUNSTOPPED_PLUS = "PlusRunTime_Stopped";
        public const string S_EDITOR_STD = "StdEditor";

        public const string S_EDITOR_PLUS = "PlusEditor";

        public const string S_CONFIGURE = "Configure";

        public const string S_WAIT_FOR_RUN_PLUS = "PlusRunTime_WaitForRun";

        public const string S_CANCELLED_PLUS = "PlusRunTime_Cancelled";

        public const string S_TIME_NONE = "StdPlusTime_None";

        public const string S_BUSY = "Busy";

        /// <summary>
        /// name to UiState instance mapping for the listing of stored
        /// state name constants
        /// </summary>
        private Dictionary<string, E2UiStateBase> _nameToStateDictionary = new Dictionary<string, E2UiStateBase>();
        public Dictionary<string, E2UiStateBase> NameToStateDictionary
        {
            get { return _nameToStateDictionary; }
        }    

        /// <summary>
        /// this instance is returned whenever the state machine has to return a value, but
        /// doesn't know which state is current because e.g. the state machine can't reach or
        /// doesn't know about the state the system is currently in.
        /// </summary>
        private E2UiStateBase _invalidState = null;
        public E2UiStateBase InvalidStateInstance
        {
            get { return _invalidState; }
        }

        private E2System _system = null;

        public E2System E2System
        {
            get { return _system; }
        }

        private readonly object _padlockGetCurrentState = new object();

        /// <summary>
        /// Every handler registers each of its own state names; a name claimed by two handlers
        /// makes Dictionary.Add throw, so names must be unique across handlers.
        /// </summary>
        public E2StateMachine()
        {
            E2UiStateBase stateHandler = new LoginState(this);

            foreach (string validStateName in stateHandler.AllowedStateNames)
            {
                _nameToStateDictionary.Add(validStateName, stateHandler);
            }

            stateHandler = new StartupSelectionState(this);

            foreach (string validStateName in stateHandler.AllowedStateNames)
            {
                _nameToStateDictionary.Add(validStateName, stateHandler);
            }

            stateHandler = new FileSelectionState(this);

            foreach (string validStateName in stateHandler.AllowedStateNames)
            {
                _nameToStateDictionary.Add(validStateName, stateHandler);
            }

            stateHandler = new RunIdleState(this);

            foreach (string validStateName in stateHandler.AllowedStateNames)
            {
                _nameToStateDictionary.Add(validStateName, stateHandler);
            }


            stateHandler = new RunInitializationState(this);

            foreach (string validStateName in stateHandler.AllowedStateNames)
            {
                _nameToStateDictionary.Add(validStateName, stateHandler);
            }

            stateHandler = new RunRunningState(this);

            foreach (string validStateName in stateHandler.AllowedStateNames)
            {
                _nameToStateDictionary.Add(validStateName, stateHandler);
            }

            stateHandler = new RunPausedState(this);

            foreach (string validStateName in stateHandler.AllowedStateNames)
            {
                _nameToStateDictionary.Add(validStateName, stateHandler);
            }

            stateHandler = new RunPausedRequestedState(this);

            foreach (string validStateName in stateHandler.AllowedStateNames)
            {
                _nameToStateDictionary.Add(validStateName, stateHandler);
            }
            
            stateHandler = new RunStopRequestedState(this);

            foreach (string validStateName in stateHandler.AllowedStateNames)
            {
                _nameToStateDictionary.Add(validStateName, stateHandler);
            }

            stateHandler = new RunStoppedState(this);

            foreach (string validStateName in stateHandler.AllowedStateNames)
            {
                _nameToStateDictionary.Add(validStateName, stateHandler);
            }

            stateHandler = new RunFinishedState(this);

            foreach (string validStateName in stateHandler.AllowedStateNames)
            {
                _nameToStateDictionary.Add(validStateName, stateHandler);
            }

            // The invalid state is kept out of the dictionary so it is never found by name, only
            // returned as a fallback.
            _invalidState = new InvalidState(this);
        }

        public E2UiStateType GetStateTypeResponsibleFor(string targetStateName)
        {
            return this.GetStateResponsibleFor(targetStateName).Type;
        }
        /// <summary>
        /// Throws EvoSystemNotRunningException when the status is zero or no state name is
        /// reported; an unknown non-empty name returns the invalid state instead.
        /// </summary>
        public E2UiStateBase GetCurrentState()
        {
          string stateName = string.Empty;
          EvoSysState evoSysState = 0;

          // Requires SetE2System to have been called first; otherwise _system is null and this
          // throws.
          lock (_padlockGetCurrentState)  //we can't allow to call GetEvoSysStatus and to parse its output for longer than we need, so use a mutex
          {
            evoSysState = _system.GetEvoSysStatus(out stateName);
          }

          if (evoSysState != 0)
          {
            if (stateName != string.Empty)
            {
              E2UiStateBase currentUiState = GetStateResponsibleFor(stateName);
              return currentUiState;
            }
            throw new EvoSystemNotRunningException("GetCurrentState(): invalid EvowareUiState " + stateName + " detected.", evoSysState);
          }
          throw new EvoSystemNotRunningException("GetCurrentState(): invalid EvoSysState " + evoSysState + " detected.", evoSysState);
        }

        /// <summary>
        /// Same result as ContainsKey, by a linear scan over the keys with an ordinal,
        /// case-sensitive comparison.
        /// </summary>
        public bool IsResponsibleStateAvailableFor(string targetStateName)
        {
            bool result = false;
            foreach (string s in _nameToStateDictionary.Keys)
            {
                if (s.Equals(targetStateName))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Each state handler that is responsible for a specific set os states, can acknowlegde this by
        /// passing each name it can handle to this function.
        /// </summary>
        /// <param name="targetStateName">Names of the target state.</param>
        /// <returns>state indicator of the target state</returns>
        public E2UiStateBase GetStateResponsibleFor(string targetStateName)
        {
            // Unknown names, including those of screens like login or startup selection with no
            // registered handler, map to the invalid state rather than throwing.
            E2UiStateBase result = _invalidState;

            if (_nameToStateDictionary.ContainsKey(targetStateName))
            {
                result = _nameToStateDictionary[targetStateName];
            }
            else
            {
                Log.LogDebug("No state is responsible for '" + targetStateName + "'. Returning invalid state!");
            }

            return result;
        }
        /// <summary>
        /// New since Evoware 2.5. Checks if a state that belongs to the passed target state-name
        /// is currently available (some states are available only within a limited time window).
        /// </summary>
        /// <param name="targetStateName"></param>
        /// <returns></returns>
        public EvoSysState IsAvailableForRemoteOperation(string targetStateName)
        {
            // Returns Busy for the listed screen types and UnexpectedState for everything else,
            // including the invalid state.
            EvoSysState ret = EvoSysState.UnexpectedState;
            E2UiStateType stateType = GetStateTypeResponsibleFor(targetStateName);
            switch(stateType)
            {
                case E2UiStateType.StartupSelection:
                case E2UiStateType.FileSelection:
                case E2UiStateType.RunIdle:
                case E2UiStateType.RunInitialization:
                case E2UiStateType.RunRunning:
                case E2UiStateType.RunPaused:
                case E2UiStateType.RunFinished:
                    ret = EvoSysState.Busy;
                    break;
                default:
                    break;
            }
            return ret;
        }
        /// <summary>
        /// This method is being called to allow the state machine to
        /// discover the E2System that will be modified as result of
        /// its operation.
        /// </summary>
        /// <param name="system"></param>
        public void SetE2System(E2System system)
        {
            // Every registered handler and the invalid state must point to the same system, so
            // this must run before any state is queried.
            foreach(E2UiStateBase state in _nameToStateDictionary.Values)
            {
                state.E2System = system;
            }
            _invalidState.E2System = system;
            _system = system;
        }
  }
}
