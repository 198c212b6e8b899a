/*
 * Returns the configured web proxy as an IWebProxy.
 */
using System.Net;

namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public interface IWebProxyProvider
    {
        IWebProxy GetConfiguredProxy();
    }
}
