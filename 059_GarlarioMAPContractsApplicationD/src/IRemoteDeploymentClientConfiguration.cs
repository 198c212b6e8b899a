/*
 * Exposes one read-only value: the server address as a Uri.
 */
using System;

namespace Garlario.MAP.Contracts.Application.Deployment
{
    public interface IRemoteDeploymentClientConfiguration
    {
        Uri ServerAddress { get; }
    }
}
