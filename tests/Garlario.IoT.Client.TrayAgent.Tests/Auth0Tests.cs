/*
 * Checks that the sign-in service, built from the options it finds in its data store, surfaces a
 * refused token request as Auth0ServiceException. StartSignIn picks a free loopback port and
 * starts the token endpoint there. CreateAuth0Service writes the options file into a temporary
 * store and resolves IAuth0Service from a MEF container.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Auth0StandIn;
using Garlario.IoT.Client.Common.Auth0;
using Garlario.IoT.Client.Common.Auth0.Exceptions;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.MEF;
using Garlario.MAP.Services.Logging;
using Garlario.MAP.Tests;
using Newtonsoft.Json;
using Xunit;

namespace Garlario.IoT.Client.TrayAgent.Tests
{
    /// <summary>
    /// The sign-in service as the client's container builds it, on stored options that point at the
    /// local stand-in.
    /// </summary>
    public class Auth0Tests
    {
        [Fact]
        public async Task GetAccessTokenThrowsAuth0ServiceExceptionWhenTheSignInServiceRefuses()
        {
            using (var signIn = StartSignIn(out var domain))
            {
                // The endpoint expects secret "secret", so "wrong" gets the request refused.
                var auth0Service = CreateAuth0Service(new Auth0Options { Scheme = "http", Domain = domain, ClientId = "instrument", ClientSecret = "wrong", Audience = "https://orgmanagement" });

                var exception = await Assert.ThrowsAsync<Auth0ServiceException>(() => auth0Service.GetAccessTokenAsync("Auto Registration - Authenticating Instrument Registration"));
                // The refusal's HTTP status, 401, has to appear in the exception message.
                Assert.Contains("401", exception.Message);
            }
        }

        private static TokenEndpoint StartSignIn(out string domain)
        {
            // The same free-port probe as StandInServer.FreeLoopbackPort: the OS assigns the port,
            // the listener is stopped, and the number becomes the endpoint's domain.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            domain = $"127.0.0.1:{port}";
            return new TokenEndpoint($"http://{domain}/", "instrument", "secret");
        }

        private static IAuth0Service CreateAuth0Service(Auth0Options options)
        {
            var dataStoreConfiguration = new TempDataStoreConfiguration();
            // The options go in the layout the store reads: base/IoT-Client/owner
            // folder/name/name, holding JSON.
            var optionsFile = Path.Combine(dataStoreConfiguration.BaseDirectory, "IoT-Client", "IoT.Client.Common.Auth0", "IAuth0Options", "IAuth0Options");
            Directory.CreateDirectory(Path.GetDirectoryName(optionsFile));
            File.WriteAllText(optionsFile, JsonConvert.SerializeObject(options));

            var registry = new MefRegistry();
            var container = registry.CreateContainer();
            registry.RegisterAssembly(typeof(IAuth0Service).Assembly);
            registry.RegisterAssembly(typeof(LoggingChannelFactory).Assembly);
            registry.RegisterInstance<IDataStoreConfiguration>(dataStoreConfiguration);
            registry.RegisterInstance(new LoggingConfiguration(Severity.Debug));
            return container.Resolve<IAuth0Service>();
        }
    }
}
