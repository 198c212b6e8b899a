using System;
using System.IO;
using System.Threading.Tasks;
using Garlario.IoTClient.Contracts.Settings;
using Garlario.IoTClient.Contracts.Settings.Exceptions;
using Garlario.IoTClient.PropertyUpdaterClient;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;
using Garlario.MAP.Tests;
using Xunit;

namespace Garlario.IoT.Client.Setup.Tests
{
    /// <summary>
    /// The alias through IClientSettings as the configuration tool resolves it (057's DiModule),
    /// against the property updater stand-in at the address stored in the data store.
    /// </summary>
    public class PropertyUpdaterTests : IDisposable
    {
        /// <summary>
        /// Gives each test instance its own data store folder, released in Dispose after the
        /// container.
        /// </summary>
        private readonly TempDataStoreConfiguration _dataStoreConfiguration = new TempDataStoreConfiguration();
        private readonly IContainer _container;

        public PropertyUpdaterTests()
        {
            var registry = new MefRegistry();
            registry.RegisterInstance<IDataStoreConfiguration>(_dataStoreConfiguration);
            registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
            registry.RegisterAssembly(typeof(LoggingConfiguration).Assembly);
            registry.RegisterAssembly(typeof(PropertyUpdaterClient).Assembly);
            _container = registry.CreateContainer();
        }

        public void Dispose()
        {
            _container.Dispose();
            _dataStoreConfiguration.Dispose();
        }

        private IClientSettings ClientFor(string serverAddress)
        {
            var dataStore = _container.Resolve<IDataStore>();
            // The configuration is written before IClientSettings is resolved, and under the name
            // the client's configuration type uses.
            using (var writer = new StreamWriter(dataStore.OpenToWrite(nameof(PropertyUpdaterClientConfiguration), typeof(PropertyUpdaterClientConfiguration))))
            {
                writer.Write($"{{ \"ServerAddress\": \"{serverAddress}\" }}");
            }

            return _container.Resolve<IClientSettings>();
        }

        [Fact]
        public async Task AliasOfMoreThanFiftyCharactersIsRejectedBeforeTheServerSeesIt()
        {
            using (var server = StandInServer.Start("PropertyUpdaterServer"))
            {
                var client = ClientFor(server.Address);
                // Exactly 50 characters is the accepted boundary, and it reaches the server.
                await client.UpdatePropertyAsync(new ClientProperty(ClientPropertyType.Alias, new string('a', 50), DateTime.Now));

                // 51 characters and an empty alias both throw InvalidPropertyLengthException.
                await Assert.ThrowsAsync<InvalidPropertyLengthException>(() =>
                    client.UpdatePropertyAsync(new ClientProperty(ClientPropertyType.Alias, new string('b', 51), DateTime.Now)));
                await Assert.ThrowsAsync<InvalidPropertyLengthException>(() =>
                    client.UpdatePropertyAsync(new ClientProperty(ClientPropertyType.Alias, string.Empty, DateTime.Now)));

                // The server still holds the 50-character alias, so neither rejected update
                // reached it.
                Assert.Equal(new string('a', 50), (await client.GetPropertyAsync(ClientPropertyType.Alias)).Value);
            }
        }
    }
}
