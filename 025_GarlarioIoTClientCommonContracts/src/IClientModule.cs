using System;

namespace Garlario.IoT.Client.Common.Contracts
{
    /// <summary>
    /// A client module: it starts in its constructor when the host resolves it and stops in Dispose.
    /// </summary>
    public interface IClientModule : IDisposable
    {
    }
}
