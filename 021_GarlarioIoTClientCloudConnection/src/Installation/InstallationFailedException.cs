using System;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Installation
{
    /// <summary>
    /// Exception thrown when Installation of package fails
    /// </summary>
    internal class InstallationFailedException : Exception
    {
        /// <summary>
        /// Gets the ExitCode
        /// </summary>
        public int ExitCode { get; } = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationFailedException"/> class.
        /// </summary>
        /// <param name="message"> Message string</param>
        public InstallationFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationFailedException"/> class.
        /// </summary>
        /// <param name="message">Message string</param>
        /// <param name="exitCode">Exit code</param>
        public InstallationFailedException(string message, int exitCode)
            : base(message)
        {
            // Only this constructor sets ExitCode. The other constructors leave it at -1, which
            // therefore marks a failure where no process exit code exists.
            ExitCode = exitCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationFailedException"/> class.
        /// </summary>
        /// <param name="message">Message string</param>
        /// <param name="innerException">Inner exception</param>
        public InstallationFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        ///  Gets a message that describes the current exception that includes exit code of the process.
        /// </summary>
        public override string Message => $"{base.Message}, ExitCode: {ExitCode}";
    }
}
