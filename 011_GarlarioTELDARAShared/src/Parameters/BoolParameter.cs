/*
 * Carries a true/false outcome together with the shared result fields; the base constructor
 * rejects a NOT_SPECIFIED test result before the flag is stored.
 */
using System;
using Garlario.TELDARA.Global;

namespace Garlario.TELDARA.Shared.Parameters
{
	//**************************************************************************
	[Serializable()]
	public class BoolParameter: ReturnParameter
	{
		private bool _data;
		/// <summary>
		/// Has a setter, so the flag can be changed after construction.
		/// </summary>
		public bool Data
		{
			get{ return _data; }
			set{ _data = value;}
		}
        public BoolParameter(
            EvoConstants.TestResultType testResult,
            string resultStr,
            string errorStr,
            string exceptionDataStr,
            bool data)
            : base(testResult, resultStr, errorStr, exceptionDataStr)
        {
            _data = data;
        }
    }//class BoolParameter
}
