/*
 * Registers an instrument with the cloud service and builds the reset-password link shown to the
 * user. RegisterInstrumentAsync first fetches an access token from the token service, then passes
 * it with the request model to the registration client. HTTP failures are turned into an exception
 * by ProcessHttpException from the base class, and any other failure into a
 * CommunicationException. The link is built from the alternate hostname in the connection settings
 * repository.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Garlario.IoT.Client.CloudConnection.Register.Contracts;
using Garlario.IoT.Client.Common.Auth0;
using Garlario.IoT.Client.ConfigurationTool.Exceptions;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Services
{
    /// <inheritdoc cref="IInstrumentRegistrationService"/>
    internal class InstrumentRegistrationService : ServiceBase, IInstrumentRegistrationService
    {
        private readonly IAuth0Service _auth0Service;
        private readonly ILoggingChannel _loggingChannel;
        private readonly IInstrumentRegistration _instrumentRegistration;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentRegistrationService"/> class.
        /// </summary>
        /// <param name="loggingChannelFactory">Contract for the logging service.</param>
        /// <param name="repository">Contract for the repositories of the application.</param>
        /// <param name="instrumentRegistration">Instrument registration service.</param>
        /// <param name="auth0Service">Authentication token provider.</param>
        public InstrumentRegistrationService(ILoggingChannelFactory loggingChannelFactory, IRepositoryHolder repository, 
            IInstrumentRegistration instrumentRegistration, IAuth0Service auth0Service) : base(repository)
        {
            _auth0Service = auth0Service;
            _instrumentRegistration = instrumentRegistration;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(InstrumentRegistrationService));
        }

        /// <inheritdoc cref="IInstrumentRegistrationService.RetrieveResetPasswordLink"/>
        public string RetrieveResetPasswordLink()
        {
            // When the settings data or its alternate hostname is null, a fixed default host is
            // used; scheme and path are fixed, so only the host varies.
            var resetPasswordLink = $"https://{(ConnectionSettingsRepository.Data?.GetAlternateHostname ?? "cloud-portal.example")}/Thingworx/FormLogin/confirm/Introspect";

            _loggingChannel.Log(() => $"Read reset password link from repository {resetPasswordLink}.");

            return resetPasswordLink;
        }

        /// <inheritdoc cref="IInstrumentRegistrationService.RegisterInstrumentAsync"/>
        public async Task<RegistrationResponseModel> RegisterInstrumentAsync(RegistrationRequestModel requestModel)
        {
            try
            {
                // A new token is requested on every call, before any registration request is sent;
                // a failure here lands in the catch blocks below.
                var accessToken = await _auth0Service.GetAccessTokenAsync("New Instrument Detected - Authenticating Instrument Registration");

                var response = await _instrumentRegistration.RegisterAsync(accessToken, requestModel);

                _loggingChannel.Log(() => "Successfully registered the instrument.");

                return response;
            }
            catch (HttpRequestException exception)
            {
                _loggingChannel.LogException(() => "Failed to registered the instrument.", exception);

                // The result of ProcessHttpException is what gets thrown, so callers see what it
                // builds rather than the raw HttpRequestException.
                throw ProcessHttpException(exception);
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Failed to registered the instrument.", ex);

                // Any other failure, including one from the token request, becomes a
                // CommunicationException with fixed text, and the cause appears only in the log.
                throw new CommunicationException("Instrument Registration", "Failed to register an instrument");
            }
        }
    }
}
