/*
 * Downloads an RSA public key as JSON from the address in the cloud module settings on every call
 * and deserializes it into RSAParameters. It returns true only after a successful status and
 * deserialization. A failure status or any exception is logged and returns false, with the out
 * parameter left as an empty RSAParameters.
 */
using Newtonsoft.Json;
using System;
using System.Security.Cryptography;
using Garlario.IoT.Client.CloudConnection.RemoteDeployment.Repositories;
using Garlario.IoT.Client.CloudConnection.RestApiClient.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment.Validators
{
    internal class PublicKeyProvider : IPublicKeyProvider
    {
        private readonly IRestApiClient _restApiClient;
        private readonly ILoggingChannel _loggingChannel;
        private readonly ICloudModuleSettingsRepository _cloudModuleSettingsRepository;

        public PublicKeyProvider(IRestApiClient restApiClient, ICloudModuleSettingsRepository cloudModuleSettingsRepository, ILoggingChannelFactory loggingChannelFactory)
        {
            _restApiClient = restApiClient;
            _cloudModuleSettingsRepository = cloudModuleSettingsRepository;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(PublicKeyProvider));
        }

        public bool TryGetPublicKey(out RSAParameters parameter)
        {
            parameter = new RSAParameters();
            try
            {
                // The address is read from the settings repository at each call, so a changed
                // address is used on the next fetch.
                var response = _restApiClient.HttpDownload(_cloudModuleSettingsRepository.Data.PublicKeyAddress);
                if(response.IsSuccessStatusCode)
                {
                    // Result blocks until the body is read; Json.NET maps the JSON properties onto
                    // the RSAParameters fields, reading byte arrays from base64 text.
                    parameter = JsonConvert.DeserializeObject<RSAParameters>(response.Content.ReadAsStringAsync().Result);
                    _loggingChannel.Log(()=> $"Successful download public key from endpoint.", Severity.Debug);
                    return true;
                }
                _loggingChannel.Log(() => $"Failed to download public key from endpoint.", Severity.Error);
                return false;
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => $"Exception during downloading public key from endpoint.", ex);
                return false;
            }
        }
    }
}
