/*
 * Checks that a MEF-backed registry, assembled the way the hosts assemble theirs, hands out module
 * singletons only once and aggregates repeated registrations of one interface. HostFactory wires
 * the registry and its container, loads the modules beside the test assembly and adds
 * configuration instances. Each test builds one factory over a throwaway data-store folder and
 * disposes both, which deletes the folder. DiModule supplies the greeting types that the second
 * test resolves.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlario.IoT.Client.Common.Contracts;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;
using Xunit;

namespace Garlario.MAP.Tests
{
    public class MefRegistryTests
    {
        /// <summary>
        /// Built as the tray agent and the updater build theirs: container first, then the modules
        /// of a folder, then the host's configuration instances.
        /// </summary>
        private sealed class HostFactory : InstanceFactoryBase<HostFactory>
        {
            public HostFactory(IDataStoreConfiguration dataStoreConfiguration)
            {
                Registry = new MefRegistry();
                Container = Registry.CreateContainer();
                // This is the folder that holds the test assembly's file, so the modules loaded
                // are the ones deployed beside the tests, DiModule among them.
                RegisterSharedModules(Path.GetDirectoryName(typeof(MefRegistryTests).Assembly.Location));
                Registry.RegisterInstance(dataStoreConfiguration);
                Registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
            }
        }

        [Fact]
        public void ModuleSingletonIsComposedOnceWithTheFrameworkDataStore()
        {
            // The two usings dispose in reverse order: the factory first, then the configuration,
            // whose Dispose removes the temporary folder together with the file written below.
            using (var configuration = new TempDataStoreConfiguration())
            using (var factory = new HostFactory(configuration))
            {
                // The entry is laid where the installer leaves it (the repository's first-run
                // defaults need a Windows system drive).
                var directory = Path.Combine(configuration.BaseDirectory, "IoT-Client", "IoT.Client.Common.Contracts", "ISetupConfigurationRepository");
                Directory.CreateDirectory(directory);
                File.WriteAllText(Path.Combine(directory, "ISetupConfigurationRepository"), "[{\"Name\": \"Fluent\"}, {\"Name\": \"D300e\"}]");

                // Both lookups ask for the same interface, and Assert.Same below requires the
                // second to return the very object of the first, not an equal copy.
                var first = factory.Get<ISetupConfigurationRepository>();
                var second = factory.Get<ISetupConfigurationRepository>();

                Assert.Same(first, second);
                // The names must come back in the order of the JSON array: Fluent first, then
                // D300e.
                Assert.Equal(new[] { "Fluent", "D300e" }, first.Instruments.Select(i => i.Name));
                Assert.Null(first.ConfigFileException);
                // The logging channel factory must likewise resolve to one shared instance.
                Assert.Same(factory.Get<ILoggingChannelFactory>(), factory.Get<ILoggingChannelFactory>());
            }
        }

        [Fact]
        public void RepeatedRegistrationsOfOneInterfaceAreAggregated()
        {
            using (var configuration = new TempDataStoreConfiguration())
            using (var factory = new HostFactory(configuration))
            {
                // The results are sorted because the test does not fix the order in which
                // registrations come back; sorting puts Hallo before Hello.
                var all = factory.GetAll<IGreeting>().Select(g => g.Text).OrderBy(t => t).ToList();
                var board = factory.Get<GreetingBoard>();

                Assert.Equal(new[] { "Hallo", "Hello" }, all);
                Assert.Equal(new[] { "Hallo", "Hello" }, board.Greetings.Select(g => g.Text).OrderBy(t => t));
                // Asking for the enumerable type itself must also yield both registrations, so the
                // count is two.
                Assert.Equal(2, factory.Get<IEnumerable<IGreeting>>().Count());
            }
        }
    }

    public interface IGreeting
    {
        string Text { get; }
    }

    public class EnglishGreeting : IGreeting
    {
        public string Text => "Hello";
    }

    internal class GermanGreeting : IGreeting
    {
        public string Text => "Hallo";
    }

    public class GreetingBoard
    {
        /// <summary>
        /// The constructor is internal, and DiModule's registration calls it through a factory
        /// lambda.
        /// </summary>
        internal GreetingBoard(IEnumerable<IGreeting> greetings)
        {
            Greetings = greetings;
        }

        public IEnumerable<IGreeting> Greetings { get; }
    }
}

namespace Garlario.MAP.Tests.Properties
{
    /// <summary>
    /// A plug-in module like those of the client folders: one interface registered twice (once by
    /// an internal class) and a part, built through its internal constructor, that takes all of
    /// its registrations.
    /// </summary>
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IGreeting, EnglishGreeting>();
            registry.RegisterSingleton<IGreeting, GermanGreeting>();
            // The lambda names the constructor to use, and Argument.Of marks the parameter that
            // the registry fills. The test expects that parameter to hold both greeting
            // registrations.
            registry.RegisterSingleton<GreetingBoard, GreetingBoard>(() => new GreetingBoard(Argument.Of<IEnumerable<IGreeting>>()));
        }
    }
}
