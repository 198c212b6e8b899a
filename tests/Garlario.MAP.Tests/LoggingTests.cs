/*
 * Checks that a channel configured for Informational severity drops Debug messages without
 * building their text. It also checks that Info messages, default-severity messages and exceptions
 * all go to one .log file under the Logs folder.
 */
using System;
using System.IO;
using System.Linq;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.Logging;
using Xunit;

namespace Garlario.MAP.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void ChannelWritesOnlyMessagesAtOrAboveTheConfiguredSeverity()
        {
            using (var configuration = new TempDataStoreConfiguration())
            {
                var channel = new LoggingChannelFactory(new LoggingConfiguration(Severity.Informational), configuration)
                    .CreateChannel(typeof(LoggingTests));
                var logDirectory = Path.Combine(configuration.BaseDirectory, "IoT-Client", "Logs");
                var built = false;

                // The message is a lambda, so if built stays false, the text was never produced
                // for the filtered severity.
                channel.Log(() => { built = true; return "hidden"; }, Severity.Debug);

                Assert.False(built);
                // A filtered message creates no log folder at all.
                Assert.False(Directory.Exists(logDirectory));

                channel.Log(() => "shown info", Severity.Info);
                channel.Log(() => "shown default");
                channel.LogException(() => "failed", new InvalidOperationException("boom"));

                // Single requires that all three accepted messages went into exactly one .log
                // file.
                var text = File.ReadAllText(Directory.GetFiles(logDirectory, "*.log").Single());
                // Each message is prefixed with the full name of the channel's owner type and ":
                // ".
                Assert.Contains(typeof(LoggingTests).FullName + ": shown info", text);
                Assert.Contains("shown default", text);
                Assert.Contains("failed", text);
                Assert.Contains("boom", text);
                Assert.DoesNotContain("hidden", text);
            }
        }
    }
}
