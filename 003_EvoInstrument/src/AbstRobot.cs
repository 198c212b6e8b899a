/*
 * Adds robot commands to the instrument's request/reply mechanism. Each method builds a request,
 * waits for the typed reply through WaitForResult and returns the reply's result flag.
 * ExecuteCommand uses the caller's timeout; the slot and delete calls pass 0, which selects the
 * configured default.
 */
#region Using
using Garlario.ErrorHandling;
#endregion

namespace EvoInstrument
{
	public class AbstRobot :AbstInstrument
	{
		public AbstRobot(string name, string computerName, string prefix)
			:base(name, computerName, prefix)
		{
		}

		/// <summary>
		/// A timeout of 0 also falls back to the configured ResponseTimeout.
		/// </summary>
		public bool ExecuteCommand(string command, int timeout)
		{
			XmlMsgRobotExecute msg = new XmlMsgRobotExecute(command);
			XmlMsgResult result = new XmlMsgRobotExecuteResult();

			WaitForResult(msg, ref result, timeout);
			XmlMsgRobotExecuteResult resultMsg = (XmlMsgRobotExecuteResult)result;

			return resultMsg.GetResult();
		}

		public bool SetSlot(string obj, string slot, string pValue)
		{
			XmlMsgRobotSetSlot msg = new XmlMsgRobotSetSlot(obj, slot, pValue);
			XmlMsgResult result = new XmlMsgRobotSetSlotResult();

			WaitForResult(msg, ref result, 0);
			XmlMsgRobotSetSlotResult resultMsg = (XmlMsgRobotSetSlotResult)result;
			
			return resultMsg.GetResult();
		}

		public bool GetSlot(string obj, string slot, ref string pValue)
		{
			XmlMsgRobotGetSlot msg = new XmlMsgRobotGetSlot(obj, slot);
			XmlMsgResult result = new XmlMsgRobotGetSlotResult();

			WaitForResult(msg, ref result, 0);
			XmlMsgRobotGetSlotResult resultMsg = (XmlMsgRobotGetSlotResult)result;
			
			// The slot's value is copied out before the result flag is returned.
			pValue = resultMsg.GetValue();

			return resultMsg.GetResult();
		}

		public bool Delete(string obj)
		{
			XmlMsgRobotDelete msg = new XmlMsgRobotDelete(obj);
			XmlMsgResult result = new XmlMsgRobotDeleteResult();

			WaitForResult(msg, ref result, 0);
			XmlMsgRobotDeleteResult resultMsg = (XmlMsgRobotDeleteResult)result;
			
			return resultMsg.GetResult();		
		}
	}
}
