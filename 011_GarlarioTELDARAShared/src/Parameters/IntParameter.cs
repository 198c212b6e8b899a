using System;

using Garlario.TELDARA.Global;
using Garlario.TELDARA.Shared.Parameters;

namespace Garlario.TELDARA.Shared.Parameters
{
  /// <summary>
  /// Provides a single int data object between client and server.
  /// </summary>
  [SerializableAttribute]
  public class IntParameter : ReturnParameter
  {
    /// <summary>
    /// Zero when never set; the constructor always assigns it.
    /// </summary>
    private int _data = 0;
    /// <summary>
    /// Instantiates a new parameter for passing int values between client and server.
    /// </summary>
    /// <param name="testResult">Result of the method executed on the server</param>
    /// <param name="resultStr">Result string of the method executed on the server</param>
    /// <param name="errorStr">Error string of the method executed on the server</param>
    /// <param name="exceptionDataStr">Additional string describing exception (if the method invocation fails)</param>
    /// <param name="data">Int value to be passed</param>
    public IntParameter(EvoConstants.TestResultType testResult, string resultStr, string errorStr, string exceptionDataStr, int data)
      : base(testResult, resultStr, errorStr, exceptionDataStr)
    {
      _data = data;
    }
    /// <summary>
    /// Int value passed between client and server
    /// </summary>
    public int Data
    {
      get { return _data; }
      set { _data = value; }
    }
  }
}
