using System;
using Garlario.TELDARA.Shared.Parameters;

namespace Garlario.TELDARA.EvoSystemAdapter.E2State
{
    /// <summary>
    /// Screen state for a pause request, matched only by the PlusRunTime pause-request screen name.
    /// </summary>
    public class RunPausedRequestedState : E2UiStateBase
    {
        #region Public constants.

        /// <summary>
        /// Gets the continue button.
        /// </summary>
        public const string CONTINUE_BUTTON = "Run";

        /// <summary>
        /// Gets the abort button.
        /// </summary>
        public const string ABORT_BUTTON = "Stop";

        public const string QUERYID_BUTTON_STD = "QueryScriptID";
        public const string QUERYSCRIPTNAME_BUTTON = "QueryScriptName";

        #endregion

        #region Constructor.

        public RunPausedRequestedState(E2StateMachine stateMachine) : base(stateMachine)
        {
            _allowedStateNames.Add("PlusRunTime_PausedRequest");

            // The type is RunPausedRequested, so this state reports a pending pause request
            // rather than a completed pause.
            _type = E2UiStateType.RunPausedRequested;
        }

        #endregion

        #region Protected methods.

        /// <summary>
        /// Reached only when the current state is already of this type; no transition is tried.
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
