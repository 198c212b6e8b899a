/*
 * Represents the startup selection state. Both the standard and plus selection names map to the
 * StartupSelection type, and it provides separate run button strings for each variant plus an exit
 * button string.
 */
using System;
using Garlario.TELDARA.Shared.Parameters;

namespace Garlario.TELDARA.EvoSystemAdapter.E2State {
	/// <summary>
	/// Summary description for StartupSelectionState.
	/// </summary>
	public class StartupSelectionState : E2UiStateBase {
		public const string RUN_BUTTON_STD = "RunScript";
		public const string RUN_BUTTON_PLUS = "RunProcess";
		public const string EXIT_BUTTON = "Exit";

		public StartupSelectionState(E2StateMachine stateMachine) : base(stateMachine) {
			_allowedStateNames.Add("StdStartupSelection");
			_allowedStateNames.Add("PlusStartupSelection");
			_type = E2UiStateType.StartupSelection;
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
