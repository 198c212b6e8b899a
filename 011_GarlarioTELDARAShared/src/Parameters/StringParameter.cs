/*
 * Carries a text payload together with the shared result fields. The full constructor rejects a
 * null payload, and the shorter one passes string.Empty to it, so a newly built instance never has
 * a null DataStr. The setter does no check.
 */
using System;
using Garlario.TELDARA.Global;

namespace Garlario.TELDARA.Shared.Parameters
{
	//**************************************************************************
	[Serializable()]
	public class StringParameter: ReturnParameter
	{
		private string _dataStr = string.Empty;
		public string DataStr
		{
			get{ return _dataStr; }
			set{ _dataStr = value;}
		}
		public StringParameter(
			EvoConstants.TestResultType testResult, 
			string resultStr, 
			string errorStr, 
			string exceptionDataStr,
			string dataStr):base(testResult, resultStr, errorStr, exceptionDataStr)
		{
			// An empty string is accepted; only null is rejected.
			if(dataStr ==  null)
			{
				throw new ArgumentNullException("Parameter 'dataStr' must not be null.");
			}
			_dataStr = dataStr;
		}//..ctor
		//no one can insert INVALID data tro DataStr!
		public StringParameter(
			EvoConstants.TestResultType testResult, 
			string resultStr, 
			string errorStr, 
			string exceptionDataStr):
			this(testResult, resultStr, errorStr, exceptionDataStr, string.Empty)
		{
		}//..ctor
	}//class StringParameter
}
