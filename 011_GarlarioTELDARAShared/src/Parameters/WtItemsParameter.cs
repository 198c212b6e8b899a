using System;
using System.Collections.Generic;

using Garlario.TELDARA.Global;
using System.Runtime.CompilerServices;

namespace Garlario.TELDARA.Shared.Parameters
{
  /// <summary>
  /// Provides information about carriers available on the worktable, 
  /// plus additional parameters such as testresult infos and exception data (if any)
  /// </summary>
  [SerializableAttribute]
  public class WtItemsParameter : ReturnParameter
  {
    /// <summary>
    /// Starts empty so the four-argument constructor yields an empty, non-null carrier list.
    /// </summary>
    private List<Carrier> _carriers = new List<Carrier>();
    private uint _numberOfGrids = 0;

    /// <summary>
    /// Empty carriers parameter
    /// </summary>
    /// <param name="testResult">Result status of the server test</param>
    /// <param name="resultStr">Result string resulting from the test</param>
    /// <param name="errorStr">Error string resulting from the test</param>
    /// <param name="exceptionDataStr">Exception string resulting from the test</param>
    public WtItemsParameter(EvoConstants.TestResultType testResult, string resultStr, string errorStr, string exceptionDataStr)
      : base(testResult, resultStr, errorStr, exceptionDataStr)
    {
    }
    /// <summary>
    /// Carriers parameter with the given carriers and number of grids.
    /// </summary>
    /// <param name="testResult">Result status of the server test</param>
    /// <param name="resultStr">Result string resulting from the test</param>
    /// <param name="errorStr">Error string resulting from the test</param>
    /// <param name="exceptionDataStr">Exception string resulting from the test</param>
    /// <param name="carriers">Collection of carriers available in the workarea</param>
    /// <param name="numberOfGrids">Number of grids (e.g. 54) supported by the machine</param>
    public WtItemsParameter(EvoConstants.TestResultType testResult, string resultStr, string errorStr, string exceptionDataStr, List<Carrier> carriers, uint numberOfGrids)
      : base(testResult, resultStr, errorStr, exceptionDataStr)
    {
      // Clear is redundant for a freshly constructed list but keeps the copy semantics explicit; a
      // null carriers list throws in AddRange.
      _carriers.Clear();
      _carriers.AddRange(carriers);

      // Number of grid positions on the machine, e.g. 54, independent of how many carriers are in
      // the list.
      _numberOfGrids = numberOfGrids;
    }



    /// <summary>
    /// List of worktable carrier type items
    /// </summary>
    public List<Carrier> Carriers
    {
      // Live internal list; there is no setter, so callers modify it in place.
      get { return _carriers; }
    }

    /// <summary>
    /// Number of grids available 
    /// </summary>
    public uint NumberOfGrids
    {
      get { return _numberOfGrids; }
      set { _numberOfGrids = value; }
    }
  }
}
