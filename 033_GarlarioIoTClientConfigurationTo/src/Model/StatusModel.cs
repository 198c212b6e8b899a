/*
 * Loads the parser status values into a bindable dictionary and checks whether three cloud
 * endpoints can be reached. RetrieveStatus replaces Status synchronously and then starts
 * RetrieveUrlStatusAsync without awaiting it. Listeners get the endpoint results later through
 * UrlStatusRetrievedAction, keyed by the three endpoint constants.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Garlario.IoT.Client.ConfigurationTool.Services;
using Garlario.IoT.Client.ConfigurationTool.ViewModel.Components;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    /// <summary>
    /// Status values of the parser and the reachability of the cloud endpoints. The endpoint
    /// results arrive later through UrlStatusRetrievedAction, keyed by the endpoint strings.
    /// </summary>
    internal class StatusModel : ModelBase, IStatusModel
    {
        private const string LoginGarlarioCom = "login.garlario.com";
        private const string GarlarioIotHubProdAzureDevicesNet = "garlario-iot-hub-prod.azure-devices.net";
        private const string HttpsDigitalGarlarioComOrganizationManagement = "https://digital.garlario.com/organizationmanagement";
        private readonly IStatusService _statusService;
        private readonly IUrlConnectionVerifier _urlConnectionVerifier;
        private readonly ILoggingChannel _loggingChannel;

        public event Action<Dictionary<string, bool>> UrlStatusRetrievedAction;

        public ObservableDictionary<string, string> Status { get; set; }

        public string ButtonLabel { get; set; }

        public StatusModel(ILoggingChannelFactory loggingChannelFactory, IStatusService statusService, IUrlConnectionVerifier urlConnectionVerifier) : base(statusService)
        {
            _statusService = statusService;
            _urlConnectionVerifier = urlConnectionVerifier;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(StatusModel));
            Status = new ObservableDictionary<string, string>();
        }

        public bool RetrieveStatus()
        {
            // A new collection is assigned on each call. The auto-property raises no change
            // notification of its own.
            Status = new ObservableDictionary<string, string>(_statusService.RetrieveStatus());
            // This task is not awaited, so the log line and the true result come before the
            // endpoint checks complete.
            _ = RetrieveUrlStatusAsync();

            _loggingChannel.Log(() => "Successfully retrieved status.");
            return true;
        }

        /// <summary>
        /// The two hosts are pinged, the organization management address is requested over HTTPS.
        /// </summary>
        private async Task RetrieveUrlStatusAsync()
        {
            // The checks run one after another, because each await completes before the next entry
            // is built. UriBuilder turns a bare host name into an http URI for pinging.
            var results = new Dictionary<string, bool>
            {
                { LoginGarlarioCom, await _urlConnectionVerifier.VerifyConnectionViaPingAsync(new UriBuilder(LoginGarlarioCom).Uri) },
                { GarlarioIotHubProdAzureDevicesNet, await _urlConnectionVerifier.VerifyConnectionViaPingAsync(new UriBuilder(GarlarioIotHubProdAzureDevicesNet).Uri) },
                { HttpsDigitalGarlarioComOrganizationManagement, await _urlConnectionVerifier.VerifyConnectionViaHttpsRequestAsync(new Uri(HttpsDigitalGarlarioComOrganizationManagement)) }
            };

            // With no subscriber, the results are dropped.
            UrlStatusRetrievedAction?.Invoke(results);
        }
    }
}
