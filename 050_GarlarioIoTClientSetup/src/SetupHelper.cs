/*
 * Registers the instrument with the cloud service and launches the installed client.
 * RegisterInstrumentAsync first gets an access token from the Auth0 service, then sends the
 * registration request with it, and turns any failure into a logged null result. StartEntryPoint
 * starts the client executable from its fixed install folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Garlario.IoT.Client.CloudConnection.Register.Contracts;
using Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts;
using Garlario.IoT.Client.Common.Auth0;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Setup
{
    /// <summary>
    /// Registers the instrument and starts the IoT Client afterwards.
    /// </summary>
    public class SetupHelper
    {
        private readonly IInstrumentRegistration _instrumentRegistration;
        private readonly IAuth0Service _auth0Service;
        private readonly ILoggingChannel _loggingChannel;

        public SetupHelper(RepositoryHolder repositoryHolder,
                           ILoggingChannelFactory loggingChannelFactory,
                           IRestApiClient restApiClient,
                           IInstrumentRegistration instrumentRegistration,
                           IAuth0Service auth0Service)
        {
            _instrumentRegistration = instrumentRegistration;
            _auth0Service = auth0Service;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(SetupHelper));
        }

        /// <summary>
        /// Returns null when the registration failed; the reason is logged.
        /// </summary>
        public async Task<RegistrationResponseModel> RegisterInstrumentAsync(RegistrationRequestModel registrationRequestModel)
        {
            try
            {
                // The token has to be fetched before the registration call, which takes it as its
                // first argument; a failure to get the token also ends in the catch below.
                var accessToken = await _auth0Service.GetAccessTokenAsync("Setup - Authenticating Instrument Registration");
                return await _instrumentRegistration.RegisterAsync(accessToken, registrationRequestModel);
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "Can not register the instrument", e);
                // Exceptions from both the token and the registration call end up here; callers
                // must treat null as a failed registration.
                return null;
            }
        }

        public void StartEntryPoint()
        {
            // ProgramFilesX86 resolves to the 32-bit Program Files folder, or to the plain Program
            // Files folder on a 32-bit Windows.
            var workingDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                "Garlario", "IoT Client", "ClientApp");

            _loggingChannel.Log(() => $"Try to start 'Garlario.IoT.Client.EntryPoint.exe' in folder '{workingDirectory}'");

            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(workingDirectory, "Garlario.IoT.Client.EntryPoint.exe"),
                WorkingDirectory = workingDirectory,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = true
            };
            // With UseShellExecute set, the shell starts the executable with the hidden window
            // style; Process.Start does not wait for the client, so Setup can exit right
            // afterwards.
            Process.Start(startInfo);
        }
    }
}
