/*
 * Plain mutable validation result with no logic; properties stay null or false until a validator
 * sets them.
 */
using System;
using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal class ValidationResult : IValidationResult
    {
        public InternalMessage RelatedMessage { get; set; }
        public bool Valid { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
    }
}
