using Garlario.TELDARA.Global;
using Garlario.TELDARA.Shared.Parameters;

namespace Garlario.TELDARA.Shared
{
  #region IEvoAdapter
  /// <summary>
  /// Methods defined in an instance using this interface can be called from outside 
  /// (e.g. by the managing EVOWare-2 Adapter).
  /// </summary>
  public interface IEvoAdapter
  {
    /// <summary>
    /// Provides the current EvoWare user's family which owns the active workarea.
    /// </summary>
    /// <returns>Name of the user family</returns>
    StringParameter GetCurrentUser();
  }
  #endregion IEvoAdapter 
}
