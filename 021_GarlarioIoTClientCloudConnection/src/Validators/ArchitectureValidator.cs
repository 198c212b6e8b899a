/*
 * Checks, in the pre-download phase, that each remote-deployment manifest names the architecture
 * of the running operating system. Each input message yields exactly one result, in input order. A
 * 64-bit OS requires "x64" and any other OS requires "x32", both compared ignoring case.
 */
using System.Collections.Generic;

using Garlario.IoT.Client.CloudConnection.Contracts;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators
{
    /// <summary>
    ///   Validator to validate the defined architecture matches the installation.
    /// </summary>
    internal class ArchitectureValidator : IValidator
    {
        /// <summary>Gets the order in which the validator is executed.</summary>
        public int Order => 4;

        public ValidationTime ValidationTime => ValidationTime.PRE_DOWNLOAD;

        /// <summary>Validates the architecture using the given messages.</summary>
        /// <param name="messages">The messages.</param>
        public List<IValidationResult> IsValid(List<InternalMessage> messages)
        {
            var results = new List<IValidationResult>();
            foreach (var message in messages)
            {
                // Every payload is cast to the remote-deployment payload, so a message with
                // another payload type throws InvalidCastException instead of yielding a result.
                if (IsArchitectureCorrect(((InternalMessageRemoteDeploymentPayload) message.Payload).Manifest))
                {
                    results.Add(
                        new ValidationResult {Valid = true, RelatedMessage = message});
                }
                else
                {
                    // A failed result carries a fixed text and no exception.
                    results.Add(
                        new ValidationResult {Valid = false, Message = "The architecture is incorrect", RelatedMessage = message});
                }
            }

            return results;
        }

        private static bool IsArchitectureCorrect(ManifestModel manifest)
        {
            // Only the OS bitness counts, not the process bitness, so a 32-bit process on a 64-bit
            // OS still needs "x64".
            if (System.Environment.Is64BitOperatingSystem)
            {
                return manifest.Requirements.Architecture.Equals("x64",
                    System.StringComparison.InvariantCultureIgnoreCase);
            }
            else
            {
                // Any other value, such as "x86", fails here, and a null architecture throws.
                return manifest.Requirements.Architecture.Equals("x32",
                    System.StringComparison.InvariantCultureIgnoreCase);
            }
        }
    }
}
