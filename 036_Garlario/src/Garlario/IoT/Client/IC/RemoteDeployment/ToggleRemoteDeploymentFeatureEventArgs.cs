/*
 * Event data holding the Enable flag read from a toggle message, raised for each message on the
 * stream.
 */
using System;

namespace Garlario.IoT.Client.IC.RemoteDeployment
{
    public class ToggleRemoteDeploymentFeatureEventArgs : EventArgs
    {
        public bool FeatureEnabled { get; }

        public ToggleRemoteDeploymentFeatureEventArgs(bool featureEnabled)
        {
            FeatureEnabled = featureEnabled;
        }
    }
}
