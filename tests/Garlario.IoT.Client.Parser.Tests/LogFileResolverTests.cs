/*
 * Checks how the EVO and Fluent resolvers, picked out of all exported resolvers by their type
 * names, map a log path to the file to read.
 */
using System.IO;
using System.Linq;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.Parser.LogExtractors.Service;
using Xunit;

namespace Garlario.IoT.Client.Parser.Tests
{
    public class LogFileResolverTests
    {
        [Fact]
        public void EvoAndFluentResolversMapCurrentLogToFinishedFile()
        {
            using (var host = new ParserHost())
            {
                var resolvers = InstanceFactory.Instance().GetAll<ILogFileResolver>().ToList();
                var evo = resolvers.Single(r => r.GetType().Name == "EvoFileResolver");
                var fluent = resolvers.Single(r => r.GetType().Name == "FluentFileResolver");

                var current = Path.Combine(host.LogDirectory, "Current 2024-03-01 10.00.00.ulf");
                // With no other file present, the EVO resolver keeps the current path.
                Assert.Equal(current, evo.ResolvePath(current));
                var unsigned = host.WriteLog("Unsigned 2024-03-01 10.00.00.ulf");
                // Once an Unsigned file with the same time exists it is chosen, and a Logfile with
                // that time then wins over it, so the order of writes matters.
                Assert.Equal(unsigned, evo.ResolvePath(current));
                var finished = host.WriteLog("Logfile 2024-03-01 10.00.00.ulf");
                Assert.Equal(finished, evo.ResolvePath(current));

                var compressed = host.WriteLog("Logfile 2024-03-02 10.00.00.zlf");
                // The Fluent resolver maps a ulf path to its compressed zlf, and a finished ulf to
                // itself.
                Assert.Equal(compressed, fluent.ResolvePath(Path.ChangeExtension(compressed, ".ulf")));
                Assert.Equal(finished, fluent.ResolvePath(finished));
            }
        }
    }
}
