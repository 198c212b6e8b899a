/*
 * Extends a live message with start and estimated end times as strings, plus a progress
 * percentage.
 */
namespace Garlario.IoT.Client.CloudConnection.Contracts
{
    public class LiveRunInfo : LiveMessagePayload
    {
        public string StartTime { get; set; }
        public string EstimatedEndTime { get; set; }

        public double ProgressBarPercentage { get; set; }
    }
}
