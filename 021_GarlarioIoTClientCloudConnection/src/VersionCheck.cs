/*
 * Checks whether a version string lies inside a NuGet version range. For example, "[1.0,2.0)"
 * accepts "1.5.0" but not "2.0.0". A range that cannot be parsed is logged and counts as out of
 * range.
 */
using System;
using NuGet.Versioning;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal class VersionCheck : IVersionCheck
    {
        private readonly ILoggingChannel _loggingChannel;

        public VersionCheck(ILoggingChannelFactory loggingChannelFactory)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(VersionCheck));
        }

        public bool VersionIsInRange(string range, string version)
        {
            VersionRange parsedRange;
            try
            {
                parsedRange = VersionRange.Parse(range);
            }
            catch (Exception x)
            {
                _loggingChannel.LogException(() => "Range not parseable!", x);
                return false;
            }

            // Only range parsing is guarded here, so a version string that cannot be parsed makes
            // NuGetVersion.Parse throw to the caller.
            return parsedRange.Satisfies(NuGetVersion.Parse(version));
        }
    }
}
