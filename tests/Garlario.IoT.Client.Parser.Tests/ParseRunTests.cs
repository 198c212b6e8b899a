using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Garlario.IoT.Client.Common.Contracts;
using Newtonsoft.Json;
using Xunit;

namespace Garlario.IoT.Client.Parser.Tests
{
    public class ParseRunTests
    {
        private static readonly string CONFIGURATION_ENTRIES = Path.Combine("IoT.Client.Parser", "ConfigurationEntry");

        [Fact]
        public void ScheduledParseRunQueuesHistoricalDataAndRecordsLastParseAndParseErrors()
        {
            var host = new ParserHost(new ParserSettings { InitialParseDelayMin = 0, LastParsedMessageID = -1, DeviceType = "Fluent" });
            try
            {
                host.WriteLog("Logfile 2024-03-01 10.00.00.000.ulf",
                              ParserHost.ReportLine(1, "2024-03-01 10:00:01.000", "IoT Data Reported: RunStatus=Processing"),
                              @"<Log MsgID=""not a number"" TimeStamp=""2024-03-01 10:00:02.000"" Message=""corrupt"" />",
                              ParserHost.ReportLine(3, "2024-03-01 10:00:03.000", "Flush"));

                // The client modules start; the parser module starts the scheduler, and the first
                // run follows the (zero) initial delay.
                Assert.Contains(host.GetAll<IClientModule>(), module => module is ParserModule);
                var entries = WaitForEntries(host, e => e.ContainsKey("service_error"));

                var data = Assert.Single(host.IoTHub.HistoricalData);
                Assert.Equal(("RunStatus", "Processing", "2024-03-01 10:00:03.00000"), (data.PropertyName, data.PropertyValue, data.DateTime));
                Assert.Equal("1", entries["parse_errors"]);
                Assert.Equal(string.Empty, entries["service_error"]);
                Assert.True(DateTime.Now - DateTime.Parse(entries["last_parse"].TrimEnd('Z')) < TimeSpan.FromMinutes(1));
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void ParserStatusSurvivesRestart()
        {
            var first = new ParserHost(new ParserSettings { LastParsedMessageID = -1, DeviceType = "Fluent" });
            try
            {
                first.WriteLog("Logfile 2024-03-01 10.00.00.000.ulf", ParserHost.ReportLine(1, "2024-03-01 10:00:01.000", "IoT Data Reported: RunStatus=Processing"));
                Assert.False(first.Get<ILogExtractionRunner>().RunWithConfig());
                // The value is set, not flushed.
                Assert.Empty(first.IoTHub.HistoricalData);
            }
            finally
            {
                first.Dispose();
            }

            var second = new ParserHost(null, first.BaseDirectory);
            try
            {
                second.WriteLog("Logfile 2024-03-01 10.05.00.000.ulf", ParserHost.ReportLine(1, "2024-03-01 10:05:00.000", "Flush"));
                Assert.False(second.Get<ILogExtractionRunner>().RunWithConfig());

                // The restored value is sent at the last parsed line; the flush then finds it known.
                var data = Assert.Single(second.IoTHub.HistoricalData);
                Assert.Equal(("RunStatus", "Processing", "2024-03-01 10:00:01.00000"), (data.PropertyName, data.PropertyValue, data.DateTime));
            }
            finally
            {
                second.Close();
            }
        }

        private static Dictionary<string, string> WaitForEntries(ParserHost host, Func<Dictionary<string, string>, bool> condition)
        {
            var stopwatch = Stopwatch.StartNew();
            while (true)
            {
                var json = host.ReadStoreEntry(CONFIGURATION_ENTRIES, "ConfigurationTool_context");
                var entries = json == null ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<List<ConfigurationEntry>>(json).ToDictionary(e => e.Key, e => e.Value);
                if (condition(entries) || stopwatch.Elapsed > TimeSpan.FromSeconds(30))
                {
                    return entries;
                }

                Thread.Sleep(100);
            }
        }
    }
}
