using System;
using System.Collections.Generic;

namespace Garlario.IoT.Client.Common.IntegrityCheckService
{
    /// <summary>
    /// Thrown when a definition file cannot be trusted or a checked file is missing, altered or not
    /// listed; Files holds the paths (relative to the checked root) that failed.
    /// </summary>
    public class IntegrityCheckFailedException : Exception
    {
        public IntegrityCheckFailedException(string message, IReadOnlyList<string> files)
            : base(message)
        {
            Files = files;
        }

        public IReadOnlyList<string> Files { get; }
    }
}
