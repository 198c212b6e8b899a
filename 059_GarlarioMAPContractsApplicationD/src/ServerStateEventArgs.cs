/*
 * Event data for ServerConnectionChanged carrying one ServerState value, set once at construction.
 */
using System;

namespace Garlario.MAP.Contracts.Application.Deployment
{
    public class ServerStateEventArgs : EventArgs
    {
        public ServerStateEventArgs(ServerState currentServerState)
        {
            CurrentServerState = currentServerState;
        }

        public ServerState CurrentServerState { get; }
    }
}
