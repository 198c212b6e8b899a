/*
 * Holds a download outcome: a status message to forward, an optional source size and a success
 * flag.
 */
using Garlario.IoT.Client.ConfigurationManagement.Contracts;

namespace Garlario.IoT.Client.UpdateModule
{
    public class UpdateState
    {
        public StatusMessage StatusMessage { get; set; }
        public long? SourceFileSize { get; set; }

        public bool Successful { get; set; }
    }
}
