using System.Collections.Generic;

using Garlario.TELDARA.Shared.Parameters;

namespace Garlario.TELDARA.Shared
{
  #region ICedForwarder

  /// <summary>
  /// CED (as an event recipient) can be forwarded event messages. 
  /// The receivers of the event messages might not have the required GUI style settings.
  /// The CED forwarder repairs these missing style settings and propagates back the event messages.
  /// </summary>
  public interface ICedForwarder
  {
    /// <summary>
    /// This method is called by CED to propagate a user status to it's suscribers (delegate/event pattern used)
    /// </summary>
    /// <param name="runnableData">RunnableData or null, depending on who invokes the event handler</param>
    void ForwardRunnableStateEvent(List<RunnableBase> runnableData);
  }
  #endregion ICedForwarder
}
