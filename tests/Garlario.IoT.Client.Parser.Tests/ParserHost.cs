using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.Common.HistoricalData;
using MessageType = Garlario.IoT.Client.CloudConnection.Contracts.MessageType;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;
using Newtonsoft.Json;

namespace Garlario.IoT.Client.Parser.Tests
{
    /// <summary>
    /// The client host as the entry point builds it: the modules of the program folder, the host's
    /// configuration instances, and the IoT hub (the cloud side) as an instance. Data store, logs and
    /// rule sets live in a fresh temp folder.
    /// </summary>
    internal sealed class ParserHost : InstanceFactoryBase<ParserHost>, IDataStoreConfiguration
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

        /// <summary>
        /// Given settings, a new store gets them and the report rule set; without, the host restarts
        /// on the store of baseDirectory.
        /// </summary>
        public ParserHost(ParserSettings parserSettings, string baseDirectory = null)
        {
            BaseDirectory = baseDirectory ?? Path.Combine(Path.GetTempPath(), "Garlario.IoT.Client.Parser.Tests", Guid.NewGuid().ToString("N"));
            LogDirectory = Directory.CreateDirectory(Path.Combine(BaseDirectory, "Logs of instrument")).FullName;
            if (parserSettings != null)
            {
                parserSettings.HistoricalLogPath = LogDirectory;
                WriteStoreEntry(Path.Combine("IoT.Client.Parser.Contracts", "IParserSettings"), "IParserSettings", JsonConvert.SerializeObject(parserSettings));
                WriteStoreEntry(Path.Combine("IoT.Client.Parser.GenericParser", "RuleSet"), "Report.xml", REPORT_RULE_SET);
            }

            Registry = new MefRegistry();
            Container = Registry.CreateContainer();
            RegisterSharedModules(Path.GetDirectoryName(typeof(ParserHost).Assembly.Location));
            Registry.RegisterInstance<IDataStoreConfiguration>(this);
            Registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
            Registry.RegisterInstance<IIoTHub>(IoTHub);
        }

        public string ApplicationName => "IoT-Client";

        public string BaseDirectory { get; }

        public string LogDirectory { get; }

        public RecordingIoTHub IoTHub { get; } = new RecordingIoTHub();

        /// <summary>
        /// Disposes the container (and so the client modules) and deletes the temp folder; a
        /// closing pipe may still be logging there.
        /// </summary>
        public void Close()
        {
            Dispose();
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    Directory.Delete(BaseDirectory, true);
                    return;
                }
                catch (IOException) when (attempt < 20)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        public string ReadStoreEntry(string ownerFolder, string name)
        {
            var path = Path.Combine(BaseDirectory, ApplicationName, ownerFolder, name);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        public string WriteLog(string fileName, params string[] lines)
        {
            var path = Path.Combine(LogDirectory, fileName);
            File.WriteAllLines(path, lines);
            return path;
        }

        public static string ReportLine(int msgId, string timeStamp, string message) =>
            $@"<Log MsgID=""{msgId}"" TimeStamp=""{timeStamp}"" Channel=""Garlario/MAP/Services/Logging/Client/IoT/ReportChannel"" Message=""{message}"" />";

        private void WriteStoreEntry(string ownerFolder, string name, string content)
        {
            var directory = Directory.CreateDirectory(Path.Combine(BaseDirectory, ApplicationName, ownerFolder));
            File.WriteAllText(Path.Combine(directory.FullName, name), content);
        }
    }

    /// <summary>
    /// Test double of the cloud connection's hub: keeps the historical data the parser queues.
    /// </summary>
    internal sealed class RecordingIoTHub : IIoTHub
    {
        private readonly List<HistoricalData> _historicalData = new List<HistoricalData>();

        public Dictionary<string, string> LastKnownPropertyValues { get; } = new Dictionary<string, string>();

        public IReadOnlyList<HistoricalData> HistoricalData
        {
            get { lock (_historicalData) return _historicalData.ToList(); }
        }

        public void EnqueueMessageToSend(object message, MessageType messageType)
        {
            if (messageType == MessageType.HistoricalData)
            {
                lock (_historicalData) _historicalData.Add((HistoricalData)message);
            }
        }

        public void EnqueueFileToUpload(string absoluteFilePath) => throw new NotSupportedException();

        public void Dispose()
        {
        }
    }
}
