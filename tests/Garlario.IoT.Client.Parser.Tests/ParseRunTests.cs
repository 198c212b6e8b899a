using System;
using System.Collections.Generic;
using System.Threading;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.Parser.Contracts;
using Xunit;

namespace Garlario.IoT.Client.Parser.Tests
{
    public class ParseRunTests
    {
        [Fact]
        public void ScheduledParseRunQueuesHistoricalDataAndRecordsLastParseAndParseErrors()
        {
            using (var host = new ParserHost(new ParserSettings { InitialParseDelayMin = 0, LastParsedMessageID = -1, DeviceType = "Fluent" }))
            {
                host.WriteLog("Logfile 2024-03-01 10.00.00.000.ulf",
                              ParserHost.ReportLine(1, "2024-03-01 10:00:01.000", "IoT Data Reported: RunStatus=Processing"),
                              @"<Log MsgID=""not a number"" TimeStamp=""2024-03-01 10:00:02.000"" Message=""corrupt"" />",
                              ParserHost.ReportLine(3, "2024-03-01 10:00:03.000", "Flush"));

                // The client modules start; the parser module starts the scheduler, and the first
                // run follows the (zero) initial delay.
                Assert.Contains(InstanceFactory.Instance().GetAll<IClientModule>(), module => module is ParserModule);
                var entries = WaitForEntry(InstanceFactory.Instance().Get<IConfigurationFileRepository>(), "service_error");

                Assert.Equal(new[] { ("RunStatus", "Processing", "2024-03-01 10:00:03.00000") }, host.SentHistoricalData());
                Assert.Equal("1", entries["parse_errors"]);
                Assert.Equal(string.Empty, entries["service_error"]);
                Assert.True(DateTime.Now - DateTime.Parse(entries["last_parse"].TrimEnd('Z')) < TimeSpan.FromMinutes(1));
            }
        }

        [Fact]
        public void ParserStatusSurvivesRestart()
        {
            using (var host = new ParserHost(new ParserSettings { LastParsedMessageID = -1, DeviceType = "Fluent" }))
            {
                host.WriteLog("Logfile 2024-03-01 10.00.00.000.ulf", ParserHost.ReportLine(1, "2024-03-01 10:00:01.000", "IoT Data Reported: RunStatus=Processing"));
                Assert.False(InstanceFactory.Instance().Get<ILogExtractionRunner>().RunWithConfig());
                // The value is set, not flushed.
                Assert.Empty(host.SentHistoricalData());

                host.Restart();
                host.WriteLog("Logfile 2024-03-01 10.05.00.000.ulf", ParserHost.ReportLine(1, "2024-03-01 10:05:00.000", "Flush"));
                Assert.False(InstanceFactory.Instance().Get<ILogExtractionRunner>().RunWithConfig());

                // The restored value is sent at the last parsed line; the flush then finds it known.
                Assert.Equal(new[] { ("RunStatus", "Processing", "2024-03-01 10:00:01.00000") }, host.SentHistoricalData());
            }
        }

        /// <summary>
        /// Reads the entries as the configuration tool does, until the key is there; the scheduler
        /// rewrites the file (empties it, then writes), and an entry being written is not there yet.
        /// </summary>
        private static Dictionary<string, string> WaitForEntry(IConfigurationFileRepository repository, string key)
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try
                {
                    var entries = repository.Get();
                    if (entries.ContainsKey(key) || DateTime.UtcNow > end)
                    {
                        return entries;
                    }
                }
                catch (Exception) when (DateTime.UtcNow < end)
                {
                }

                Thread.Sleep(100);
            }
        }
    }
}
