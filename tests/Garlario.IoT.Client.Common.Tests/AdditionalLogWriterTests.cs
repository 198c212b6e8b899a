/*
 * Checks that the additional log writer, resolved from a container holding only its own assembly,
 * appends parser entries as lines of Parser.txt and WCF entries as lines of WcfConnection.txt in
 * its fixed folder.
 */
using System;
using System.IO;
using Garlario.IoT.Client.CloudConnection.Tests;
using Garlario.IoT.Client.Common.Contracts;
using Xunit;

namespace Garlario.IoT.Client.Common.Tests
{
    public class AdditionalLogWriterTests
    {
        [Fact]
        public void Each_entry_is_appended_as_a_line_of_its_log_file()
        {
            // The writer has a fixed folder under %ProgramData%, set aside meanwhile.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client", "AdditionalLog");
            // With the folder set aside, both files start empty, so the expected contents are
            // exactly the three entries written here. The earlier folder returns at the end of the
            // using block.
            using (new PathsSetAside(new[] { folder }))
            using (var host = new TestHost())
            {
                var writer = host.CreateContainer("Garlario.IoT.Client.Common.AdditionalLogWriter").Resolve<IAdditionalLogWriter>();
                writer.WriteParserLog("first");
                writer.WriteParserLog("second");
                writer.WriteWcfLog("wcf");

                // Two parser writes give two lines in order, each ended by Environment.NewLine,
                // which shows the writer appends rather than overwrites.
                Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, File.ReadAllText(Path.Combine(folder, "Parser.txt")));
                Assert.Equal("wcf" + Environment.NewLine, File.ReadAllText(Path.Combine(folder, "WcfConnection.txt")));
            }
        }
    }
}
