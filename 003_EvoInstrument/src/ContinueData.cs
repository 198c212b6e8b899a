/*
 * Holds a message's pending follow-up: NextTime(span) sets an ID-tagged due time relative to local
 * now and clears Done, and setting Done true resets the due time to DateTime.MinValue.
 */
using System;

namespace EvoInstrument
{
	public class ContinueData
	{
		public ContinueData()
		{
		}

		private DateTime NextCall;
		private bool IsDone = true;
		private int    mID;


		public DateTime NextTime(TimeSpan timespan)
		{
			NextCall = DateTime.Now + timespan;
			IsDone   = false;
			return NextCall;
		}

		public DateTime NextTime()
		{
			return NextCall;
		}

		public bool Done
		{
			get
			{
				return IsDone;
			}
			set
			{
				IsDone = value;
				if (IsDone)
				{
					NextCall = DateTime.MinValue;
				}
			}
		}

		public int ID
		{
			set
			{
				mID = value;
			}
			get
			{
				return mID;
			}
		}

	}


}
