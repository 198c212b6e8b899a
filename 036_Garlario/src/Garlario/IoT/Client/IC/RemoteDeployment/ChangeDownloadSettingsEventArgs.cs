using System;
using Garlario.MAP.Contracts.Application.Deployment;

namespace Garlario.IoT.Client.IC.RemoteDeployment
{
    /// <summary>
    /// Carries the download mode and retention time from the settings message as received.
    /// </summary>
    public class ChangeDownloadSettingsEventArgs : EventArgs
    {
        public DownloadMode Mode { get; }

        public TimeSpan RetentionTime { get; }

        public ChangeDownloadSettingsEventArgs(DownloadMode mode, TimeSpan retentionTime)
        {
            Mode = mode;
            RetentionTime = retentionTime;
        }
    }
}
