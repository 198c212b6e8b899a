/*
 * Models the idle run screen and groups several other screens with it, so E2StateMachine maps
 * seven state names to this one handler. TryToReach reports success only when this handler is
 * already current, and it writes each result to the console.
 */
using System;
using Garlario.TELDARA.Global;
using Garlario.TELDARA.Shared.Parameters;
using Garlario.TELDARA.EvoSystemAdapter.Systems;

namespace Garlario.TELDARA.EvoSystemAdapter.E2State
{
    public class RunIdleState : E2UiStateBase
    {
        public const string QUERYID_BUTTON_STD = "QueryScriptID";

        public const string QUERYID_BUTTON_PLUS = "QueryProcessID";

        public const string RUN_BUTTON = "Run";

        public const string SETQUERYVARIABLE_BUTTON = "SetQueryVariable";

        public const string CANCEL_BUTTON = "Cancel";

        public RunIdleState(E2StateMachine stateMachine)
        : base(stateMachine)
        {
            _allowedStateNames.Add(E2StateMachine.S_RUNIDLE_STD);
            _allowedStateNames.Add(E2StateMachine.S_RUNIDLE_PLUS);
            // The editor, configure, wait-for-run and time-none screens are treated as idle too,
            // so GetCurrentState returns this instance while any of them is showing.
            _allowedStateNames.Add(E2StateMachine.S_EDITOR_STD);
            _allowedStateNames.Add(E2StateMachine.S_EDITOR_PLUS);
            _allowedStateNames.Add(E2StateMachine.S_CONFIGURE);
            _allowedStateNames.Add(E2StateMachine.S_WAIT_FOR_RUN_PLUS);
            _allowedStateNames.Add(E2StateMachine.S_TIME_NONE);
            _type = E2UiStateType.RunIdle;
        }

        protected override bool TryToReach(E2UiStateBase currentState, RunnableBase runnable)
        {
            bool retVal = false;

            if (GetType().Equals(currentState.GetType()))
            {
              retVal = true;
            }
            // Writes to standard output rather than the logger, for example
            // "RunIdleState.TryToReach(FileSelectionState) returning False".
            System.Console.WriteLine(""+this.GetType().Name + ".TryToReach(" + currentState.GetType().Name + ") returning " + retVal); 
            return retVal;
        }
    }
}
