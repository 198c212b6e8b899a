/*
 * Contract that validates a batch of messages at a validation time with cleanup, returns a message
 * sequence, and offers separate cleanup.
 */
using System.Collections.Generic;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal interface IModuleMessageHandler
    {
        IEnumerable<InternalMessage> ExecuteValidationAndCleanup(List<InternalMessage> messagesToValidate,
            ValidationTime validationTime);

        void CleanUp();
    }
}
