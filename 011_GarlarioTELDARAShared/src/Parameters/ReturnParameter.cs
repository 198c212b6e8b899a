using System;
using Garlario.TELDARA.Global;

namespace Garlario.TELDARA.Shared.Parameters
{

    //**************************************************************************
    // . base calss for services paramters
	[Serializable()]
	public class ReturnParameter
	{
		//operation result
		protected EvoConstants.TestResultType _result = EvoConstants.TestResultType.NOT_SPECIFIED;
		/// <summary>
		/// Read-only from outside; only the constructor or a subclass sets it, so every result
		/// built through the public constructor carries a specified outcome.
		/// </summary>
		public EvoConstants.TestResultType Result
		{
			get { return this._result; }
		}
		//operation result description: text bjelow two digit code
		protected string _resultStr = string.Empty;
		public string ResultStr
		{
			get { return _resultStr; }
			set { this._resultStr = value; }
		}
		// error description inn english
		protected string _errorStr = string.Empty;
		public string ErrorStr
		{
			get { return _errorStr; }
			set { _errorStr = value; }
		}
		// exceptionMessage as they arrised
		protected string _exceptionDataStr = string.Empty;
		public string ExceptionStr
		{
			get { return _exceptionDataStr; }
			set { _exceptionDataStr = value; }
		}
		//system stat as dectecetd by TELDARA
		protected EvoConstants.EvoSysState _detectedEvoSysState = EvoConstants.EvoSysState.NOT_YET_DETECTED;
		public EvoConstants.EvoSysState DetectedEvoSysState
		{
			get { return _detectedEvoSysState; } 
			set { _detectedEvoSysState = value; }
		}
		//****************************************************
		// ONLY thsi Costructor SHOULD be publiuc use for all childs
		public ReturnParameter(EvoConstants.TestResultType testResult, string resultStr, string errorStr, string exceptionDataStr)
		{
			// NOT_SPECIFIED is the field default, so rejecting it here lets callers tell a real
			// outcome from an object that was never filled in.
			if(testResult.Equals(EvoConstants.TestResultType.NOT_SPECIFIED))
			{
				string msg = "Parameter 'testResult' must NOT have value '"+ testResult.ToString() + "'.";
				throw new  System.ArgumentException(msg);
			}
			this._result = testResult;
			// Null or empty strings leave the string.Empty default in place, so these properties
			// never return null after construction.
			if (string.IsNullOrEmpty(resultStr) == false)
			{
				this._resultStr = resultStr;
			}
			if (string.IsNullOrEmpty(errorStr) == false)
			{
				this._errorStr = errorStr;
			}
			if (string.IsNullOrEmpty(exceptionDataStr) == false)
			{
				this._exceptionDataStr = exceptionDataStr;
			}
		}//..ctor
		//hide it...
		protected ReturnParameter(){}//..ctor
	}//class ReturnParameter
}
