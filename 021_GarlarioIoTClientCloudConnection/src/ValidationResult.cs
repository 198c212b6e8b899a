/*
 * Mutable outcome of one validation: whether the message passed, which message it concerns, and
 * optional failure text or exception.
 */
using System;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal class ValidationResult : IValidationResult
    {
        public bool Valid { get; set; }
        public InternalMessage RelatedMessage { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
    }
}
