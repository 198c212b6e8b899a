using System;

namespace EvoInstrument
{
	/// <summary>
	/// Info about a FACTS Tool
	/// </summary>
	public class ToolClientInfo
	{
		/// <summary>
		/// Name of Client
		/// </summary>
		public string clientName;

		/// <summary>
		/// current Action
		/// </summary>
		public LastAction lastAction;


		/// <summary>
		/// Every new client starts with LastAction.None until an action is recorded.
		/// </summary>
		public ToolClientInfo(string name)
		{
			clientName = name;
			lastAction = LastAction.None;
		}

	}
}
