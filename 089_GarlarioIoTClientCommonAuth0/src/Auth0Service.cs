using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Garlario.IoT.Client.Common.Auth0.Exceptions;
using Garlario.IoT.Client.Common.Auth0.Repositories;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.Common.Auth0
{
    /// <summary>
    /// Requests a token from the token endpoint of the stored Auth0 domain with the client
    /// credentials of the stored options.
    /// </summary>
    public class Auth0Service : IAuth0Service
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly IAuth0OptionsRepository _auth0OptionsRepository;
        private readonly ILoggingChannel _loggingChannel;

        public Auth0Service(IAuth0OptionsRepository auth0OptionsRepository, ILoggingChannelFactory loggingChannelFactory)
        {
            _auth0OptionsRepository = auth0OptionsRepository;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(Auth0Service));
        }

        public async Task<string> GetAccessTokenAsync(string reason)
        {
            var options = _auth0OptionsRepository.Data;
            if (options == null)
            {
                throw new Auth0ServiceException("No Auth0 options are stored.");
            }

            _loggingChannel.Log(() => $"Requesting an access token from {options.Domain}: {reason}");

            var request = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "client_credentials" },
                { "client_id", options.ClientId },
                { "client_secret", options.ClientSecret },
                { "audience", options.Audience }
            });

            using (var response = await HttpClient.PostAsync($"{options.Scheme}://{options.Domain}/oauth/token", request))
            {
                var content = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new Auth0ServiceException($"Auth0 refused the token request ({(int)response.StatusCode}): {content}");
                }

                return JObject.Parse(content).Value<string>("access_token");
            }
        }
    }
}
