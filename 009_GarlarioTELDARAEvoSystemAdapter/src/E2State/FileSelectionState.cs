/*
 * Models the file selection screen as one state handler. The state machine registers this instance
 * under both the standard and plus file selection names, and reaching it never triggers an action;
 * it only confirms that the screen is already showing.
 */
using System;
using Garlario.TELDARA.Global;
using Garlario.TELDARA.Shared.Parameters;
using Garlario.TELDARA.EvoSystemAdapter.Systems;
using Garlario.LoggerWrapper;

namespace Garlario.TELDARA.EvoSystemAdapter.E2State
{
    public class FileSelectionState : E2UiStateBase
    {
        public const string CANCEL_BUTTON = "Cancel";

        public const string BACK_BUTTON = "Back";

        public const string CHOOSE_BUTTON_STD = "ChooseScript";

        public const string CHOOSE_BUTTON_PLUS = "ChooseProcess";

        public FileSelectionState(E2StateMachine stateMachine)
        : base(stateMachine)
        {
          // Each name added here becomes a dictionary key in E2StateMachine, so a name also
          // claimed by another handler makes that constructor throw.
          _allowedStateNames.Add(E2StateMachine.S_FILESELECTION_STD);
          _allowedStateNames.Add(E2StateMachine.S_FILESELECTION_PLUS);
          _type = E2UiStateType.FileSelection;
        }

        protected override bool TryToReach(E2UiStateBase currentState, RunnableBase runnable)
        {
            //Neither StartupSelectionState nor RunIdleState can transposit to FileSelection
            //We don't expect any events from FileSelectionState
            bool result = false;
          
            // Compares runtime types, so this succeeds only while the machine already reports this
            // state.
            if (GetType().Equals(currentState.GetType()))
            {
              result = true;
            }
            else
            {
              //do nothing
            }
            return result;
        }
  }
}
