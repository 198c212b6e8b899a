using System;
using Garlario.TELDARA.Shared.Parameters;

namespace Garlario.TELDARA.EvoSystemAdapter.E2State
{
    /// <summary>
    /// Screen state for the run initialization screen, matched by either of the two run-time
    /// initialization screen names.
    /// </summary>
    public class RunInitializationState : E2UiStateBase
    {
        #region Constructor.

        public RunInitializationState(E2StateMachine stateMachine) : base(stateMachine)
        {
            _allowedStateNames.Add("StdRunTime_Initialization");
            _allowedStateNames.Add("PlusRunTime_Initialization");

            _type = E2UiStateType.RunInitialization;
        }

        #endregion

        #region Protected methods.

        /// <summary>
        /// Reached only when the current state is already this state; no action is taken to move
        /// there from any other state.
        /// </summary>
        protected override bool TryToReach(E2UiStateBase currentState, RunnableBase runnable)
        {
            bool reached = false;

            // the done button can be pressed at any time, we don't care what the current state is.
            if (GetType().Equals(currentState.GetType()))
            {
                reached = true;
            }
            else
            {
                // the state is different so we can't try to reach it.
                // This might happen however, e.g. in that case when a script as is already
                // running and a new one is about to be started in EVOware.
            }

            return reached;
        }

        #endregion
    }
}
