/*
 * Wraps a FeatureData object together with the shared result fields. The public constructor needs
 * a non-null data object, while the private parameterless one keeps outside code from building an
 * instance without data.
 */
using System;
using Garlario.TELDARA.Global;

namespace Garlario.TELDARA.Shared.Parameters
{
	//**************************************************************************
	[Serializable()]
	public class FeaturesParameter: ReturnParameter
	{
        private FeatureData _data;
        public FeatureData Data
        {
            get { return _data; }
            set { _data = value; }
        }
		//**********************
		//use this
		public FeaturesParameter(
			EvoConstants.TestResultType testResult, 
			string resultStr, 
			string errorStr, 
			string exceptionDataStr, FeatureData data):base(testResult, resultStr, errorStr, exceptionDataStr)
		{
			// Runs after the base constructor, so a NOT_SPECIFIED result is reported before a null
			// data object.
			if(data == null)
			{
				string msg = "Parameter 'data' must not be null.";
				throw new ArgumentNullException(msg);
			}
            _data = data;
		}//..ctor
		//hide this
		private FeaturesParameter(){}//..ctor
	}//class FeaturesParameter
}
