/*
 * Adds a list of variable details to a single-runnable result. The base constructors check the
 * test result first and then the runnable, and only after that is the list argument checked. The
 * shorter constructor passes a new empty list, so InfoList always starts as a list that can be
 * filled.
 */
using System;
using System.Collections.Generic;
using Garlario.TELDARA.Global;

namespace Garlario.TELDARA.Shared.Parameters
{
	//*************************
	[Serializable()]
	public class VariableInfoParameter: SingleRunnableParameter
	{
		private List<VariableInfo> _infoList = new List<VariableInfo>();
		public List<VariableInfo> InfoList 
		{
			// Has no setter, but callers can still change the list's contents through the returned
			// reference.
			get {return _infoList;}
		}
		public VariableInfoParameter(
			EvoConstants.TestResultType testResult, 
			string resultStr, 
			string errorStr, 
			string exceptionDataStr,
			List<VariableInfo> varInfos,
			RunnableBase runnable):base(testResult, resultStr, errorStr, exceptionDataStr, runnable)
		{
			// A null runnable or a NOT_SPECIFIED result is reported before this check.
			if(varInfos ==  null)
			{
				throw new ArgumentNullException("Parameter 'varInfos' must not be null.");
			}
			// Copies the entries, so later changes to the caller's list do not affect InfoList.
			_infoList.AddRange(varInfos);
		}//..ctor
		public VariableInfoParameter(
			EvoConstants.TestResultType testResult,
			string resultStr,
			string errorStr,
			string exceptionDataStr,
			RunnableBase runnable):
			this(testResult, resultStr, errorStr, exceptionDataStr, new List<VariableInfo>(), runnable)
		{
		}//..ctor
	}//class VariableInfoParameter
}
