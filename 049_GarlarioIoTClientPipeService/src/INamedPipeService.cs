/*
 * A disposable service exposing two status flags that callers read and set.
 */
using System;

namespace Garlario.IoT.Client.PipeService
{
  public interface INamedPipeService : IDisposable
  {
    public bool RunFailed { get; set; }
    public bool IoTHubIsConnected { get; set; }
  }
}
