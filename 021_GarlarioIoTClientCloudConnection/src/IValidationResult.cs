/*
 * Result of validating one message: the message, whether it passed, a text and an optional
 * exception.
 */
using System;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal interface IValidationResult
    {
        InternalMessage RelatedMessage { get; set; }
        bool Valid { get; set; }
        string Message { get; set; }
        Exception Exception { get; set; }
    }
}
