/*
 * Holds the client's cloud, proxy and service settings as a serializable object. Its [Encrypt]
 * string properties are encrypted on save and decrypted on load by the settings repository. A few
 * values can be overridden at run time by entries in an optional JSON file under the common
 * application data folder. That file is read again on every call, and any failure to read it falls
 * back to the stored or built-in value.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Garlario.IoT.Client.CloudConnection.Contracts;
using System.Collections.Generic;

namespace Garlario.IoT.Client.CloudConnection.Common
{
    [Serializable]
    class ConnectionSettings : IConnectionSettings, IProxySettings, IServiceInfo
    {
        [Encrypt]
        public string AppKey { get; set; }

        [Encrypt]
        public string HostName { get; set; }

        [Encrypt]
        public string Port { get; set; }

        [Encrypt]
        public string ProxyHostName { get; set; }

        [Encrypt]
        public string ProxyUsername { get; set; }

        [Encrypt]
        public string ProxyPassword { get; set; }

        [Encrypt]
        public string ProxyPort { get; set; }

        [Encrypt]
        public string Alias { get; set; }

        [Encrypt]
        public string Guid { get; set; }

        [Encrypt]
        public string ControllingApplication { get; set; }

        [Encrypt]
        public string ServiceScheme { get; set; }

        [Encrypt]
        public string UrlPostUpdate { get; set; }

        [Encrypt]
        public string UrlPostGet { get; set; }

        /// <summary>
        /// Not marked for encryption, and the repository replaces it with the version read from the
        /// installed package definition each time settings are loaded.
        /// </summary>
        public string SoftwareVersion { get; set; }

        [Encrypt]
        public string ServicePort { get; set; }

        [Encrypt]
        public string ServiceExeName { get; set; }

        [Encrypt]
        public string CheckAuthenticationServiceUri { get; set; }

        [Encrypt]
        public string SerialNumber { get; set; }

        [Encrypt]
        public string Location { get; set; }

        [Encrypt]
        public string WebcamUrl { get; set; }

        /// <summary>
        /// The override entry wins over the stored HostName whenever it is present.
        /// </summary>
        public string GetHostname()
        {
            return GetAlternateSettingsEntry("AlternateHostname") ?? HostName;
        }

        /// <summary>
        /// Order of precedence: a non-blank CustomSsl, then an override entry from the alternate
        /// settings file, then a certificate file path under the common application data folder.
        /// </summary>
        public string GetCertificate()
        {
            if (!string.IsNullOrWhiteSpace(CustomSsl))
            {
                return CustomSsl;
            }

            var certPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"Garlario\IoT Client\Misc\DigiCertGlobalRootCA.crt"
            );

            return GetAlternateSettingsEntry("AlternateCertificate") ?? certPath;
        }

        [Encrypt]
        public string LabListServiceUrl { get; set; }

        [Encrypt]
        public string RegisterInstrumentServiceUri { get; set; }

        [Encrypt]
        public string ServiceName { get; set; }

        /// <summary>
        /// Returns null when the file is missing, the key is absent, or reading or parsing throws.
        /// The file is parsed anew on each call, so edits take effect on the next lookup.
        /// </summary>
        private string GetAlternateSettingsEntry(string key)
        {
            var filePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"Garlario\IoT Client\AlternateSettings.json"
            );

            if (!File.Exists(filePath))
            {
                return null;
            }

            try
            {
                Dictionary<string, string> settings = JObject.Parse(File.ReadAllText(filePath)).ToObject<Dictionary<string, string>>();
                if (settings.ContainsKey(key))
                {
                    return settings[key];
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike GetHostname, this returns only the override and is null when there is none.
        /// </summary>
        public string GetAlternateHostname => GetAlternateSettingsEntry("AlternateHostname");

        /// <summary>
        /// CustomSsl, ConnectionTimeoutInSeconds, FileUploadHostName and SignInService carry no
        /// [Encrypt], so they are serialized unencrypted.
        /// </summary>
        public string CustomSsl { get; set; }
        /// <summary>
        /// Computed on each access; get-only properties like this have no setter, so the
        /// repository's encryption step skips them.
        /// </summary>
        public string IoTHubUri => GetAlternateSettingsEntry("AlternateIoTHubHostName") ?? "iot-hub-prod.azure-devices.example";
        public string ConnectionTimeoutInSeconds { get; set; }
        public string FileUploadHostName { get; set; }
        public DateTime AliasLastUpdatedOn { get; set; }
        public string SignInService { get; set; } = "";

        [Encrypt]
        public string OrgManagementInstrumentConnectionString { get; set; }
    }
}
