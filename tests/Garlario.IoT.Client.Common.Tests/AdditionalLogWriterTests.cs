using System;
using System.IO;
using Garlario.IoT.Client.Common.Contracts;
using Xunit;

namespace Garlario.IoT.Client.Common.Tests
{
    public class AdditionalLogWriterTests
    {
        [Fact]
        public void Each_entry_is_appended_as_a_line_of_its_log_file()
        {
            // The writer has a fixed folder under %ProgramData%; the test puts back what was there.
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT Client", "AdditionalLog");
            var parserLog = Path.Combine(folder, "Parser.txt");
            var wcfLog = Path.Combine(folder, "WcfConnection.txt");
            var parserBefore = File.Exists(parserLog) ? File.ReadAllText(parserLog) : null;
            var wcfBefore = File.Exists(wcfLog) ? File.ReadAllText(wcfLog) : null;
            var marker = Guid.NewGuid().ToString("N");

            using (var host = new TestHost())
            {
                var writer = host.CreateContainer("Garlario.IoT.Client.Common.AdditionalLogWriter").Resolve<IAdditionalLogWriter>();
                try
                {
                    writer.WriteParserLog("first " + marker);
                    writer.WriteParserLog("second " + marker);
                    writer.WriteWcfLog("wcf " + marker);

                    Assert.EndsWith("first " + marker + Environment.NewLine + "second " + marker + Environment.NewLine, File.ReadAllText(parserLog));
                    Assert.StartsWith(parserBefore ?? string.Empty, File.ReadAllText(parserLog));
                    Assert.EndsWith("wcf " + marker + Environment.NewLine, File.ReadAllText(wcfLog));
                }
                finally
                {
                    Restore(parserLog, parserBefore);
                    Restore(wcfLog, wcfBefore);
                }
            }
        }

        private static void Restore(string path, string content)
        {
            if (content == null)
            {
                File.Delete(path);
            }
            else
            {
                File.WriteAllText(path, content);
            }
        }
    }
}
