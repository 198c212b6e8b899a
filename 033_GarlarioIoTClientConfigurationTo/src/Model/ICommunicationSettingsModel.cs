/*
 * Describes the model behind the communication settings: proxy, SSL certificate, connection
 * timeout, parse interval and service endpoint values, held mostly as string properties. Methods
 * on it load, save and serialize those values, and the load and save methods report success as a
 * bool.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using Garlario.IoT.Client.ConfigurationTool.Services;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    public interface ICommunicationSettingsModel : IModel
    {
        Dictionary<string, string> LastUpdated { get; }
        bool UseCustomSsl { get; set; }
        int ParseInterval { get; set; }
        string ProxyAddress { get; set; }
        string CustomSsl { get; set; }
        string UseCustomSslFileName { get; set; }
        string ConnectionTimeOutInSeconds { get; set; }
        string ProxyPort { get; set; }
        string ProxyUsername { get; set; }
        string ProxyPassword { get; set; }
        /// <summary>
        /// These two flags are read-only here, so proxy use and proxy authentication cannot be
        /// switched on directly through this interface.
        /// </summary>
        bool UseProxyAuthentication { get; }
        bool UseProxyServer { get; }
        string CurrentSsl { get; set; }
        string ServicePort { get; set; }
        string ServiceHostname { get; set; }
        string ServiceScheme { get; set; }
        string CheckAuthenticationServicePath { get; set; }
        string CurrentProxySettings { get; set; }
        Uri DetectProxyDetails();
        string Serialize();
        string SerializeProxySettings();
        bool RetrieveCommunicationSettings();
        bool SaveCommunicationSettings();
    }
}
