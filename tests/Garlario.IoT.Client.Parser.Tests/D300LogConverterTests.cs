/*
 * Tests converting D300 protocol files (spreadsheet XML) into ulf logs with the ID300LogConverter
 * from InstanceFactory, inside a ParserHost's log directory. The converter is used in its own
 * order: read the serial, find the protocols newer than a time, then convert them and check the
 * lines of the log written.
 */
using System;
using System.IO;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.LogFileConverter;
using Xunit;

namespace Garlario.IoT.Client.Parser.Tests
{
    public class D300LogConverterTests
    {
        /// <summary>
        /// A summary sheet of name/value rows and an events sheet with two dispense lines; the
        /// start time carries milliseconds.
        /// </summary>
        private const string PROTOCOL = @"<?xml version=""1.0""?>
<Workbook xmlns=""urn:schemas-microsoft-com:office:spreadsheet"" xmlns:ss=""urn:schemas-microsoft-com:office:spreadsheet"">
 <Worksheet ss:Name=""Summary""><Table>
  <Row><Cell><Data ss:Type=""String"">Protocol</Data></Cell><Cell><Data ss:Type=""String"">C:\Protocols\Assay.d3p</Data></Cell></Row>
  <Row><Cell><Data ss:Type=""String"">Software Version</Data></Cell><Cell><Data ss:Type=""String"">3.4.1</Data></Cell></Row>
  <Row><Cell><Data ss:Type=""String"">User</Data></Cell><Cell><Data ss:Type=""String"">anna</Data></Cell></Row>
  <Row><Cell><Data ss:Type=""String"">Serial Number</Data></Cell><Cell><Data ss:Type=""String"">D3-1234</Data></Cell></Row>
  <Row><Cell><Data ss:Type=""String"">Started</Data></Cell><Cell><Data ss:Type=""String"">2024-03-01T10:00:05.250</Data></Cell></Row>
  <Row><Cell><Data ss:Type=""String"">Completed</Data></Cell><Cell><Data ss:Type=""String"">2024-03-01T10:20:00.000</Data></Cell></Row>
 </Table></Worksheet>
 <Worksheet ss:Name=""Events""><Table>
  <Row><Cell><Data ss:Type=""String"">'Fluid1' dispensed from head 2.</Data></Cell></Row>
  <Row><Cell><Data ss:Type=""String"">'Fluid2' dispensed from head 2.</Data></Cell></Row>
 </Table></Worksheet>
</Workbook>";

        [Fact]
        public void SpreadsheetProtocolConvertsToUlfLog()
        {
            using (var host = new ParserHost())
            {
                // The file is named with the run name and its start date and time.
                File.WriteAllText(Path.Combine(host.LogDirectory, "Assay 2024-3-1 1000.xml"), PROTOCOL);
                var converter = InstanceFactory.Instance().Get<ID300LogConverter>();

                Assert.Equal("D3-1234", converter.GetSerialNumberOfD300Instrument(host.LogDirectory));
                // An empty folder entry is passed alongside the real one, and still exactly one
                // protocol comes out.
                var protocols = converter.GetD300Protocols(new[] { host.LogDirectory, "" }, DateTime.MinValue);
                var log = Assert.Single(converter.ConvertD300ProtocolsToMapLogs(protocols, DateTime.MinValue));

                // The log's name and timestamp come from the Started row: 2024-03-01T10:00:05.250
                // gives "Logfile 2024-03-01 10.00.05.250.ulf".
                Assert.Equal(("Logfile 2024-03-01 10.00.05.250.ulf", "ulf", new DateTime(2024, 3, 1, 10, 0, 5, 250)), (Path.GetFileName(log.Path), log.Extension, log.Timestamp));
                var lines = File.ReadAllLines(log.Path);
                Assert.Equal(9, lines.Length);
                // The third line has message id 3 and joins the product name with the software
                // version 3.4.1.
                Assert.Equal(ParserHost.ReportLine(3, "2024-03-01 10:00:05.250", "IoT Data Reported: SoftwareName=D300eControl 3.4.1"), lines[2]);
                Assert.Contains(@"Message=""IoT Data Reported: RunName=Assay""", lines[4]);
                Assert.Contains(@"Message=""IoT Data Reported: Labware(Dispense Heads)=2""", lines[6]);
                // The status line uses the Completed time.
                Assert.Equal(ParserHost.ReportLine(8, "2024-03-01 10:20:00.000", "IoT Data Reported: RunStatus=Processed"), lines[7]);

                // Nothing is newer than the converted run.
                Assert.Null(converter.GetD300Protocols(new[] { host.LogDirectory }, log.Timestamp.Value.AddMinutes(1)));
            }
        }

        [Fact]
        public void SameNamedProtocolsInTwoFoldersAreBothConverted()
        {
            using (var host = new ParserHost())
            {
                // A subfolder with a file of the same name: both are found, so protocols are not
                // told apart by file name alone.
                var backup = Directory.CreateDirectory(Path.Combine(host.LogDirectory, "Backup")).FullName;
                File.WriteAllText(Path.Combine(host.LogDirectory, "Assay 2024-3-1 1000.xml"), PROTOCOL);
                File.WriteAllText(Path.Combine(backup, "Assay 2024-3-1 1000.xml"), PROTOCOL);
                var converter = InstanceFactory.Instance().Get<ID300LogConverter>();

                var protocols = converter.GetD300Protocols(new[] { host.LogDirectory }, DateTime.MinValue);

                Assert.Equal(2, protocols.Count);
                Assert.Equal(2, converter.ConvertD300ProtocolsToMapLogs(protocols, DateTime.MinValue).Count);
            }
        }
    }
}
