/*
 * Represents the stopped run state. Both the stopped and the cancelled plus runtime names lead to
 * the same RunStopped type, which exposes run, stop and query button strings.
 */
using System;
using Garlario.TELDARA.Shared.Parameters;

namespace Garlario.TELDARA.EvoSystemAdapter.E2State {
	/// <summary>
	/// Summary description for RunStoppedState.
	/// </summary>
	public class RunStoppedState : E2UiStateBase {
		#region UI-Controls Strings
		public const string CONTINUE_BUTTON = "Run";
		public const string ABORT_BUTTON = "Stop";
		public const string QUERYID_BUTTON_STD = "QueryScriptID";
		public const string QUERYSCRIPTNAME_BUTTON = "QueryScriptName";
		#endregion
		
		public RunStoppedState(E2StateMachine stateMachine) : base(stateMachine) {
			// A cancelled run is registered here as well, so it is treated like a stopped run.
			_allowedStateNames.Add("PlusRunTime_Stopped");
			_allowedStateNames.Add("PlusRunTime_Cancelled");
			_type = E2UiStateType.RunStopped;
		}

		/// <summary>
		/// Reports true only when the current state has exactly this runtime type.
		/// </summary>
		protected override bool TryToReach(E2UiStateBase currentState, RunnableBase runnable) {
			bool handled = false;

			if(this.GetType().Equals(currentState.GetType())) {
				handled = true;
			}

			return handled;
		}
		
		
	}
}
