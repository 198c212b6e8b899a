/*
 * Runs SingleRunParser's serial-number scan over a log folder inside a temporary data store, once
 * for each device type. Scan stores the device type in the resolved parser settings data, builds
 * the parser with that repository and a logging factory, and asserts that a number was found. Each
 * test writes the logs for one device type: EVO command logs, zipped Fluent logs, D300 protocol
 * workbooks, and Spark version folders. Its expected value comes from the newest or highest-ranked
 * entry.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Garlario.IoT.Client.Parser.Contracts;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.Logging;
using Garlario.MAP.Tests;
using Xunit;

namespace Garlario.IoT.Client.Setup.Tests
{
    /// <summary>
    /// The serial-number scan of SingleRunParser as the configuration tool calls it: no platform
    /// given, so the device type comes from the stored parser settings. Only scans that find a real
    /// number are run: every other outcome shows a WPF message box.
    /// </summary>
    public class SerialNumberScanTests : IDisposable
    {
        /// <summary>
        /// A spreadsheet-XML protocol whose Summary sheet holds the serial number at {0}. The
        /// template has no other braces, so string.Format replaces only that placeholder.
        /// </summary>
        private const string PROTOCOL = @"<?xml version=""1.0""?>
<Workbook xmlns=""urn:schemas-microsoft-com:office:spreadsheet"" xmlns:ss=""urn:schemas-microsoft-com:office:spreadsheet"">
 <Worksheet ss:Name=""Summary""><Table>
  <Row><Cell><Data ss:Type=""String"">Protocol</Data></Cell><Cell><Data ss:Type=""String"">C:\Protocols\Assay.d3p</Data></Cell></Row>
  <Row><Cell><Data ss:Type=""String"">Serial Number</Data></Cell><Cell><Data ss:Type=""String"">{0}</Data></Cell></Row>
 </Table></Worksheet>
</Workbook>";

        private readonly TempDataStoreConfiguration _dataStoreConfiguration = new TempDataStoreConfiguration();
        private readonly string _logDirectory;
        private readonly IContainer _container;

        public SerialNumberScanTests()
        {
            // The log folder lies inside the temporary store's base directory, so it is removed
            // together with the store.
            _logDirectory = Directory.CreateDirectory(Path.Combine(_dataStoreConfiguration.BaseDirectory, "Logs of the instrument")).FullName;
            var registry = new MefRegistry();
            registry.RegisterInstance<IDataStoreConfiguration>(_dataStoreConfiguration);
            registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
            registry.RegisterAssembly(typeof(LoggingConfiguration).Assembly);
            registry.RegisterAssembly(typeof(Parser.ParserSettings).Assembly);
            _container = registry.CreateContainer();
        }

        public void Dispose()
        {
            _container.Dispose();
            _dataStoreConfiguration.Dispose();
        }

        private string Scan(string deviceType)
        {
            // The device type is set in the in-memory data without SaveChanges. The scan receives
            // the same repository, so it reads this value.
            var parserSettingsRepository = _container.Resolve<IParserSettingsRepository>();
            parserSettingsRepository.Data.DeviceType = deviceType;
            var singleRunParser = new SingleRunParser.SingleRunParser(parserSettingsRepository, _container.Resolve<ILoggingChannelFactory>());

            // Both platform arguments are null, which leaves the device type to come from the
            // settings.
            Assert.True(singleRunParser.SerialNumberParser(_logDirectory, CancellationToken.None, null, null, out var serialNumber));
            return serialNumber;
        }

        private static string EvoLine(string response)
        {
            // An RFV command line whose Response attribute carries the serial number.
            return $"<Log TimeStamp=\"10:00:01.000\" Channel=\"Garlario/Communication/RspLibrary/Commands\" Type=\"RspLogMessage\" Severity=\"Normal\" Command=\"RFV\" ProtocolMsgID=\"17\" DeviceID=\"M1\" Parameters=\"2\" Response=\"{response}\" ReturnCode=\"0\"/>";
        }

        [Fact]
        public void EvoScanSkipsTheSimulationNumberAndTakesTheNewestRealOneOfStampedLogs()
        {
            // The names' stamps order the logs 03-01 (1200001, inside the 2.3 subfolder), 03-02
            // (1200002) and 03-03 (106). The newest holds 106, which the test name calls the
            // simulation number, so the expected result is 1200002 from the next newest. The
            // unstamped EVOware.xml with 1299999 must not win.
            Directory.CreateDirectory(Path.Combine(_logDirectory, "2.3"));
            File.WriteAllLines(Path.Combine(_logDirectory, "2.3", "EVOware 2024-03-01 09.00.00.xml"), new[] { EvoLine("1200001") });
            File.WriteAllLines(Path.Combine(_logDirectory, "EVOware 2024-03-02 09.00.00.123.zlf"), new[] { EvoLine("1200002"), "<Log Message=\"later line\"/>" });
            File.WriteAllLines(Path.Combine(_logDirectory, "EVOware 2024-03-03 09.00.00.ulf"), new[] { EvoLine("106") });
            // Without a time stamp in its name a log is not read.
            File.WriteAllLines(Path.Combine(_logDirectory, "EVOware.xml"), new[] { EvoLine("1299999") });

            Assert.Equal("1200002", Scan("EVO"));
        }

        [Fact]
        public void FluentScanReadsZippedLogsAndTakesTheLastInstrumentLine()
        {
            // The .zlf log is a zip archive with one Fluent.log entry. Of its two
            // ConfigurationInfo lines, the later one gives 2100002. The final "Initialized" line
            // has no number, and the result shows it does not clear the match.
            using (var zip = ZipFile.Open(Path.Combine(_logDirectory, "Fluent 2024-03-01 09.00.00.zlf"), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("Fluent.log").Open()))
            {
                writer.WriteLine("10:00:00 ConfigurationInfo: USB:GARLARIO,FLUENT,2100001/INSTRUMENT real");
                writer.WriteLine("10:05:00 ConfigurationInfo: USB:GARLARIO,FLUENT,2100002/INSTRUMENT real");
                writer.WriteLine("10:06:00 Initialized");
            }

            Assert.Equal("2100002", Scan("Fluent"));
        }

        [Fact]
        public void D300ScanReadsTheSerialNumberOfTheNewestProtocol()
        {
            // The stamps 2024-3-1 and 2024-3-2 make the "(2)" file the newest, so its D3-2222 is
            // expected.
            File.WriteAllText(Path.Combine(_logDirectory, "Assay 2024-3-1 1000.xml"), string.Format(PROTOCOL, "D3-1111"));
            File.WriteAllText(Path.Combine(_logDirectory, "Assay 2024-3-2 1000 (2).xml"), string.Format(PROTOCOL, "D3-2222"));

            Assert.Equal("D3-2222", Scan("D300e"));
        }

        [Fact]
        public void SparkScanTakesTheSerialNumberFolderOfTheHighestVersion()
        {
            // A service pack ranks above a release candidate, whatever the directory order.
            Directory.CreateDirectory(Path.Combine(_logDirectory, "2.1RC2", "1200002"));
            // Three version folders each hold a serial-number folder. "2.1 SP3" has to rank above
            // "2.1RC2" and "2.0", so 1200003 is expected.
            Directory.CreateDirectory(Path.Combine(_logDirectory, "2.1 SP3", "1200003"));
            Directory.CreateDirectory(Path.Combine(_logDirectory, "2.0", "1200001"));

            Assert.Equal("1200003", Scan("Spark"));
        }
    }
}
