/*
 * Contract that validates a set of messages for one validation time, pre- or post-download,
 * returning a list of results.
 */
using System.Collections.Generic;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal interface IMessageValidator
    {
        List<IValidationResult> ValidateMessages(IEnumerable<InternalMessage> messages, ValidationTime validationTime);
    }
}
