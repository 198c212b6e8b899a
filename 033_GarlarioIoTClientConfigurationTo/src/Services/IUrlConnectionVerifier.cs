/*
 * Checks whether a URI can be reached, either through an HTTPS request or through a ping, each
 * returning a bool asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace Garlario.IoT.Client.ConfigurationTool.Services
{
    public interface IUrlConnectionVerifier
    {
        Task<bool> VerifyConnectionViaHttpsRequestAsync(Uri urlToSendRequest);

        Task<bool> VerifyConnectionViaPingAsync(Uri urlToPing);
    }
}
