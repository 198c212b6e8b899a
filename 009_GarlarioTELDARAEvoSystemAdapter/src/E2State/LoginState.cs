using System;
using Garlario.TELDARA.Shared.Parameters;

namespace Garlario.TELDARA.EvoSystemAdapter.E2State
{
    /// <summary>
    /// State that models the login progress of EVOware.
    /// </summary>
    public class LoginState : E2UiStateBase
    {
        #region Constructor.

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginState"/> class.
        /// </summary>
        /// <param name="stateMachine">The state machine.</param>
        public LoginState(E2StateMachine stateMachine) : base(stateMachine)
        {
            // The UI state name reported for the login screen.
            _allowedStateNames.Add("Login");
            _type = E2UiStateType.Login;
        }

        #endregion

        #region Protected methods.

        /// <summary>
        /// Returns true only when the machine is already in this state; nothing is done to get
        /// there from elsewhere.
        /// </summary>
        protected override bool TryToReach(E2UiStateBase currentState, RunnableBase runnable)
        {
            bool reached = false;

            // the done button can be pressed at any time, we don't care what the current state is.
            if (GetType().Equals(currentState.GetType()))
            {
                reached = true;
            }

            // If state is different then we can't try to reach given state.
            // This might happen however, e.g. in that case when a script as is already
            // running and a new one is about to be started in EVOware.

            return reached;
        }

        #endregion
    }
}
