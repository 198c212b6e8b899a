using System;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Installation
{
    /// <summary>
    /// Install methods for packages.
    /// </summary>
    public interface IInstaller
    {
        /// <summary>
        /// Installs the package described in the payload
        /// </summary>
        /// <param name="payload">Object which contains all information for installation.</param>
        /// <param name="timeoutInMilliseconds">Max timeout</param>
        /// <exception cref="InstallationFailedException">Thrown if installation failed.</exception>
        /// <exception cref="TimeoutException">Thrown if installation timed out.</exception>
        void InstallPackage(InternalMessageRemoteDeploymentPayload payload, int timeoutInMilliseconds);

        /// <summary>
        /// Checks if the <see cref="productCodeOfSoftware"/> is in the windows registry.
        /// </summary>
        /// <param name="productCodeOfSoftware">Product number of the software e.g GarlarioIoTClient.</param>
        bool SoftwareIsInRegistry(string productCodeOfSoftware);
    }
}
