/*
 * Carries one runnable together with the shared result fields. The constructor requires a non-null
 * runnable, but the setter can replace it later.
 */
using System;
using Garlario.TELDARA.Global;

namespace Garlario.TELDARA.Shared.Parameters
{
	[Serializable()]
	public class SingleRunnableParameter: ReturnParameter
	{
        private RunnableBase _runnable = null;
		public RunnableBase Runnable
		{
			get{ return _runnable; }
			set{ _runnable = value; }
		}
		
		//************************************
		// for this you MUST have a valid Runnanableparaemeter!!
		public SingleRunnableParameter(
			EvoConstants.TestResultType testResult, 
			string resultStr, 
			string errorStr, 
			string exceptionDataStr,
			RunnableBase runnable):base(testResult, resultStr, errorStr, exceptionDataStr)
		{
			// Checked only after the base constructor, so a NOT_SPECIFIED result is reported
			// first.
			if(runnable ==  null)
			{
				throw new ArgumentNullException("Parameter 'runnnable' must not be null.");
			}
			_runnable = runnable;
		}//..ctor
	}//class SingleRunnableParameter
}
