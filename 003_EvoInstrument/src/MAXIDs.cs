/*
 * Holds two integer upper-bound constants and has no other behavior.
 */
namespace EvoInstrument
{
	public class MAXIDs
	{
		public const int MAX_PID = 64534;
		public const int MAX_SCRIPTID = 1000;
		public MAXIDs()
		{
		}
	}
}
