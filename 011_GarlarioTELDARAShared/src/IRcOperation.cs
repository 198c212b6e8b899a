using System.Collections.Generic;

using Garlario.TELDARA.Global;

namespace Garlario.TELDARA.Shared
{
  #region IRcOperation type
  /// <summary>
  /// Defines methods provided by any instance that perform user status file operations
  /// </summary>
  public interface IRcOperation
  {
    /// <summary>
    /// Provides a list of scripts.
    /// </summary>
    /// <returns>Scripts(-names) existing in the EVOWare workarea (may be empty list but never null).</returns>
    List<string> GetScripts();

    /// <summary>
    /// Provides a list of processes.
    /// </summary>
    /// <returns>Processes(-names) existing in the EVOWare workarea (may be empty list but never null).</returns>
    List<string> GetProcesses();

    /// <summary>
    /// Provides a list of methods.
    /// </summary>
    /// <returns>Methods(-names) existing in the EVOWare workarea (may be empty list but never null).</returns>
    List<string> GetMethods();

    /// <summary>
    /// Provides the EVOWare state (status).
    /// </summary>
    /// <returns>The state of EVOWare given in the user status file.</returns>
    EvoConstants.EvoSysState GetEvoSysStatus();
  }
	#endregion IRcOperation type
}
