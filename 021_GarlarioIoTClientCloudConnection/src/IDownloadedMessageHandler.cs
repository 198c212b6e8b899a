/*
 * Contract to install one downloaded message, reporting success as a bool; disposable.
 */
using System;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal interface IDownloadedMessageHandler : IDisposable
    {
        bool InstallMessage(InternalMessage message);
    }
}
