using System.Collections.Generic;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators
{
    /// <summary>
    /// Defines which time the current validation should be executed
    /// </summary>
    internal enum ValidationTime
    {
        PRE_DOWNLOAD,
        POST_DOWNLOAD
    }

    internal interface IValidator
    {
        /// <summary>
        /// Order sets where a validator runs in the sequence, and ValidationTime selects whether it
        /// runs before or after the download.
        /// </summary>
        int Order { get; }
        ValidationTime ValidationTime { get; }
        List<IValidationResult> IsValid(List<InternalMessage> messages);
    }
}
