/*
 * Models the finished-run screen as a state handler that E2StateMachine registers under the
 * standard and plus finished names. TryToReach only confirms that this state is current and never
 * drives the system toward it.
 */
using System;
using Garlario.TELDARA.Global;
using Garlario.TELDARA.Shared.Parameters;
using Garlario.TELDARA.EvoSystemAdapter.Systems;
using Garlario.TELDARA.EvoSystemAdapter.Scheduling.EVOWare2;
using Garlario.TELDARA.EvoSystemAdapter;
using Garlario.LoggerWrapper;

namespace Garlario.TELDARA.EvoSystemAdapter.E2State
{
    /// <summary>
    /// PlusRuntime_Finished isn't present during startup and thus only occurs in a 
    /// linear state graph if a prior PlusRuntime_Running was present.
    /// </summary>
    public class RunFinishedState : E2UiStateBase
    {
        public const string RERUN_BUTTON = "New";

        public const string CANCEL_BUTTON = "Cancel";

        public const string RECOVER_BUTTON = "Recover";

        public RunFinishedState(E2StateMachine stateMachine)
            : base(stateMachine)
        {
            // Both names resolve to this single instance through GetStateResponsibleFor.
            // IsAvailableForRemoteOperation reports Busy for either name because of the
            // RunFinished type set below.
            _allowedStateNames.Add(E2StateMachine.S_RUNFINISHED_STD);
            _allowedStateNames.Add(E2StateMachine.S_RUNFINISHED_PLUS);
            _type = E2UiStateType.RunFinished;
        }

        protected override bool TryToReach(E2UiStateBase currentState, RunnableBase runnable)
        {
            bool result = false;

            // Example: if the current state is a RunRunningState, the types differ and the method
            // returns false.
            if (GetType().Equals(currentState.GetType()))
            {
              result = true;
            }
            else
            {
            }
            return result;
        }
    }
}
