/*
 * Checks a version string against a range string using NuGet's version and range parsing. An
 * unparseable range lets every version pass, while an unparseable version always fails; both cases
 * log a warning.
 */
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

        /// <summary>
        /// Syntax of range: < [32.0.5], (,32.0.5), [32.0.5,) ,(32.0.5,]
        /// https://docs.microsoft.com/en-us/nuget/concepts/package-versioning#version-ranges
        /// </summary>
        public bool VersionIsInRange(string range, string version)
        {
            VersionRange resultRange;
            NuGetVersion resultVersion;

            // For example, range "[1.0,2.0)" with version "1.5.0" gives true, while "2.0.0" gives
            // false because the upper bound is exclusive. A bare "32.0.5" means 32.0.5 or higher.
            if (!VersionRange.TryParse(range, out resultRange))
            {
                var msg = $"Range format is invalid (Range:{range})";
                _loggingChannel.Log(() => msg, Severity.Warning);
                // An invalid range is treated as no constraint at all.
                return true;
            }

            if (!NuGetVersion.TryParse(version, out resultVersion))
            {
                var msg = $"Version format is invalid (Version:{version})";
                _loggingChannel.Log(() => msg, Severity.Warning);
                // A version that cannot be parsed never satisfies any range.
                return false;
            }

            return resultRange.Satisfies(resultVersion);
        }
    }
}
