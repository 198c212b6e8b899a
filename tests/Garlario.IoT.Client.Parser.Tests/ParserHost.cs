using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.CloudConnection.Tests;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Garlario.IoT.Client.Parser.Tests
{
    /// <summary>
    /// The client as 081's InstanceFactory builds it: the modules beside the test assembly, the
    /// client's data store under %ProgramData% (set aside meanwhile), connected to the hub
    /// stand-in. The instrument's logs lie in a temp folder.
    /// </summary>
    internal sealed class ParserHost : IDisposable
    {
        public const string REPORT_RULE_SET = @"<RuleSet xmlns=""http://schemas.garlario.net/iot-landscape/ParserConfiguration.xsd"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" Name=""Report"">
  <Property Name=""RunStatus"" Type=""String"" Default="""" Mode=""Normal""/>
  <Rule Name=""RunStatusReported"">
    <Channel xsi:type=""ExactMatch"" Check=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel""/>
    <Message xsi:type=""Regex"" Pattern=""RunStatus=(?&lt;status&gt;\w+)""/>
    <Set Property=""RunStatus""><Value xsi:type=""Reference"" Key=""status""/></Set>
  </Rule>
  <Rule Name=""Flushed"">
    <Message xsi:type=""Contains"" Check=""Flush""/>
    <Flush PropertiesToFlush=""NonAggregated""><Timestamp xsi:type=""Reference"" Key=""timeStampOfLine""/></Flush>
  </Rule>
</RuleSet>";

        private static readonly string GarlarioFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario");
        private readonly PathsSetAside _clientPaths = new PathsSetAside(new[] { Path.Combine(GarlarioFolder, "DataStore", "IoT-Client"), Path.Combine(GarlarioFolder, "IoT Client", "Temp") });
        private readonly HubStandIn _hub = new HubStandIn();

        /// <summary>
        /// Stores the settings and the report rule set through the client's repository and data store.
        /// </summary>
        public ParserHost(ParserSettings parserSettings = null)
        {
            Directory.CreateDirectory(LogDirectory);
            var factory = InstanceFactory.Instance();
            HubStandIn.Connect(factory.Container);
            var settings = factory.Get<IParserSettingsRepository>();
            settings.Data = parserSettings ?? new ParserSettings();
            settings.Data.HistoricalLogPath = LogDirectory;
            settings.SaveChanges();
            using (var writer = new StreamWriter(factory.Get<IDataStore>().OpenToWrite("Report.xml", typeof(GenericParser.RuleSet))))
            {
                writer.Write(REPORT_RULE_SET);
            }
        }

        public string LogDirectory { get; } = Path.Combine(Path.GetTempPath(), "ParserTests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Stops the client (disposes the process-wide factory) and forgets it: the next
        /// Instance() starts the client anew on the same store.
        /// </summary>
        public void Restart()
        {
            InstanceFactory.Instance().Dispose();
            typeof(InstanceFactoryBase<InstanceFactory>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Name, value and time of the HistoricalData messages that reached the hub, once the
        /// client's queue is sent.
        /// </summary>
        public List<(string, string, string)> SentHistoricalData()
        {
            var queue = InstanceFactory.Instance().Get<IRemainingCloudMessageRepository>().Data;
            for (var end = DateTime.UtcNow.AddSeconds(30); !queue.IsEmpty && DateTime.UtcNow < end;)
            {
                Thread.Sleep(100);
            }

            Assert.Empty(queue);
            return _hub.SentMessages().Select(JObject.Parse).Where(m => (string)m["MessageType"] == "HistoricalData").Select(m => m["Payload"])
                .Select(p => ((string)p["PropertyName"], (string)p["PropertyValue"], (string)p["DateTime"])).ToList();
        }

        public string WriteLog(string fileName, params string[] lines)
        {
            var path = Path.Combine(LogDirectory, fileName);
            File.WriteAllLines(path, lines);
            return path;
        }

        public static string ReportLine(int msgId, string timeStamp, string message) =>
            $@"<Log MsgID=""{msgId}"" TimeStamp=""{timeStamp}"" Channel=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel"" Message=""{message}"" />";

        public void Dispose()
        {
            Restart();
            _hub.Dispose();
            _clientPaths.Dispose();
            Directory.Delete(LogDirectory, true);
        }
    }
}
