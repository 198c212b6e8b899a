/*
 * Contract to delete one message's data with a success flag, and to run cleanup.
 */
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal interface ICleanupService
    {
        bool Delete(InternalMessage internalMessage);
        void Cleanup();
    }
}
