/*
 * Checks that the extractor reads the ulf entry inside a zlf archive and stops cleanly at a last
 * element that was only partly written.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.Parser.Contracts;
using Xunit;

namespace Garlario.IoT.Client.Parser.Tests
{
    public class LogElementExtractorTests
    {
        [Fact]
        public void CompressedLogIsReadUpToItsHalfWrittenLastLine()
        {
            using (var host = new ParserHost())
            {
                var path = Path.Combine(host.LogDirectory, "Logfile 2024-03-01 10.00.00.zlf");
                using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
                using (var writer = new StreamWriter(archive.CreateEntry("Logfile 2024-03-01 10.00.00.ulf").Open()))
                {
                    writer.WriteLine(ParserHost.ReportLine(1, "2024-03-01 10:00:01.000", "first"));
                    writer.WriteLine(ParserHost.ReportLine(2, "2024-03-01 10:00:02.000", "second"));
                    // The last element is cut off mid-attribute with no line end, as when the
                    // logger is still writing.
                    writer.Write(@"<Log MsgID=""3"" TimeSt");
                }

                var elements = InstanceFactory.Instance().Get<ILogElementExtractor>().GetLogElements(path).ToList();

                // Only the two complete elements come out, in order.
                Assert.Equal(new[] { "first", "second" }, elements.Select(e => (string)e.Attribute("Message")));
            }
        }
    }
}
