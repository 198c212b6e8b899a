/*
 * Contract to download and unzip one message's package, returning success; disposable.
 */
using System;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal interface IPendingMessageHandler : IDisposable
    {
        bool DownloadAndUnzip(InternalMessage message);
    }
}
