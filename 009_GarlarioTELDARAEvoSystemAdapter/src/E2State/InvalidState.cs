using System;
using Garlario.TELDARA.EvoSystemAdapter.Utils;
using Garlario.TELDARA.Global;
using Garlario.TELDARA.Shared.Parameters;
using Garlario.TELDARA.EvoSystemAdapter.E2State;

namespace Garlario.TELDARA.EvoSystemAdapter.E2State
{
    /// <summary>
    /// If at some point we won't be able to find out what state we are in, we'll assume this state.
    /// This is the worst case assumption.
    /// </summary>
    public class InvalidState : E2UiStateBase
    {
        public InvalidState(E2StateMachine stateMachine)
            : base(stateMachine)
        {
            // Catch-all type, used when the current UI state cannot be determined.
            _type = E2UiStateType.CatchAllInvalid;
        }
        protected override bool TryToReach(E2UiStateBase currentState, RunnableBase runnable)
        {
            bool result = false;
            // This state counts as reached only when the machine is already in it; nothing drives
            // a transition into it.
            if (this.GetType().Equals(currentState.GetType()))
            {
                result = true;
            }
            return result;
        }
    }
}
