/*
 * Holds the editable communication settings: parse interval, proxy address, port and credentials,
 * connection timeout, service endpoint and a custom SSL certificate path.
 * RetrieveCommunicationSettings fills these properties from ICommunicationSettingsService and
 * records six of them as strings in LastUpdated. SaveCommunicationSettings first validates the
 * certificate, then passes the whole model to the service. Only on success does it refresh
 * LastUpdated and CurrentSsl. DetectProxyDetails builds its target URI from the endpoint fields
 * set during retrieval, so retrieval must run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Garlario.IoT.Client.ConfigurationTool.DataHarvester;
using Garlario.IoT.Client.ConfigurationTool.Exceptions;
using Garlario.IoT.Client.ConfigurationTool.Services;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Model;

internal class CommunicationSettingsModel : ModelBase, ICommunicationSettingsModel
{
    private readonly ILoggingChannel _loggingChannel;
    private readonly ICommunicationSettingsService _communicationSettingsService;

    /// <summary>
    /// Holds the last retrieved or saved string form of the six settings seeded in the constructor.
    /// UpdateValue ignores any other key, so this set never grows.
    /// </summary>
    public Dictionary<string, string> LastUpdated { get; }
    public bool UseCustomSsl { get; set; }
    public int ParseInterval { get; set; }
    public string ProxyAddress { get; set; }
    public string CustomSsl { get; set; }
    public string UseCustomSslFileName { get; set; }
    public string ConnectionTimeOutInSeconds { get; set; }
    public string ProxyPort { get; set; }
    public string ProxyUsername { get; set; }
    public string ProxyPassword { get; set; }
    public string CurrentSsl { get; set; }
    public string ServicePort { get; set; }
    public string ServiceHostname { get; set; }
    public string ServiceScheme { get; set; }
    public string CheckAuthenticationServicePath { get; set; }
    public string CurrentProxySettings { get; set; }

    /// <summary>
    /// A proxy counts as in use whenever an address is entered; port and credentials play no part
    /// in this.
    /// </summary>
    public bool UseProxyServer => !string.IsNullOrEmpty(ProxyAddress);

    /// <summary>
    /// Authentication counts as enabled only by a non-empty username; a password alone does not
    /// count.
    /// </summary>
    public bool UseProxyAuthentication => !string.IsNullOrEmpty(ProxyUsername);

    public CommunicationSettingsModel(ILoggingChannelFactory loggingChannelFactory,
        ICommunicationSettingsService communicationSettingsService)
        : base(communicationSettingsService)
    {
        // Strings start empty rather than null, because Serialize calls ToString on them and would
        // fail on null before the first retrieval.
        ParseInterval = 0;
        ProxyAddress = string.Empty;
        ProxyPort = string.Empty;
        ProxyUsername = string.Empty;
        ProxyPassword = string.Empty;
        ConnectionTimeOutInSeconds = string.Empty;
        // The password entry starts with a fixed non-empty value, unlike the other five, which
        // start empty.
        LastUpdated = new Dictionary<string, string>
        {
            { ParameterNames.PARSE_INTERVAL, string.Empty },
            { ParameterNames.PROXY_ADDRESS, string.Empty },
            { ParameterNames.PROXY_PORT, string.Empty },
            { ParameterNames.PROXY_USERNAME, string.Empty },
            { ParameterNames.PROXY_PASSWORD, "₿₼₷₴₱₮₸₿₼₷" },
            { ParameterNames.CONNECTION_TIMEOUT, string.Empty }
        };
        _communicationSettingsService = communicationSettingsService;
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(CommunicationSettingsModel));
    }

    public bool RetrieveCommunicationSettings()
    {
        // All properties are read before any LastUpdated entry changes. Endpoint fields and
        // CustomSsl are loaded but not tracked. CurrentSsl is not set here, only by a successful
        // save.
        ParseInterval = _communicationSettingsService.RetrieveParseInterval();
        ProxyAddress = _communicationSettingsService.RetrieveProxyAddress();
        ProxyPort = _communicationSettingsService.RetrieveProxyPort();
        ProxyUsername = _communicationSettingsService.RetrieveProxyUserName();
        ProxyPassword = _communicationSettingsService.RetrieveProxyPassword();
        ConnectionTimeOutInSeconds = _communicationSettingsService.RetrieveConnectionTimeout();
        ServicePort = _communicationSettingsService.RetrieveServicePort();
        ServiceHostname = _communicationSettingsService.RetrieveServiceHostname();
        ServiceScheme = _communicationSettingsService.RetrieveServiceScheme();
        CheckAuthenticationServicePath = _communicationSettingsService.RetrieveCheckAuthenticationServicePath();
        CustomSsl = _communicationSettingsService.RetrieveCustomSslCertificate();
        UpdateValue(ParameterNames.PARSE_INTERVAL, ParseInterval.ToString(CultureInfo.InvariantCulture));
        UpdateValue(ParameterNames.PROXY_ADDRESS, ProxyAddress);
        UpdateValue(ParameterNames.PROXY_PORT, ProxyPort);
        UpdateValue(ParameterNames.PROXY_USERNAME, ProxyUsername);
        UpdateValue(ParameterNames.PROXY_PASSWORD, ProxyPassword);
        UpdateValue(ParameterNames.CONNECTION_TIMEOUT, ConnectionTimeOutInSeconds);
        _loggingChannel.Log(() => "Successfully retrieved communication settings.");
        // The method always returns true; exceptions from the service propagate unchanged.
        return true;
    }

    public bool SaveCommunicationSettings()
    {
        // The certificate check throws before the service is called, so settings with a rejected
        // certificate are never passed on.
        ValidateSslCertificate();
        var isSuccessful = _communicationSettingsService.SaveCommunicationSettings(this);

        if (!isSuccessful)
        {
            // On failure, CurrentSsl and LastUpdated stay at their last good values.
            return false;
        }

        // The next save compares the chosen certificate against this path.
        CurrentSsl = CustomSsl;
        UpdateValue(ParameterNames.PROXY_PORT, ProxyPort);
        UpdateValue(ParameterNames.PROXY_ADDRESS, ProxyAddress);
        UpdateValue(ParameterNames.PROXY_USERNAME, ProxyUsername);
        UpdateValue(ParameterNames.PROXY_PASSWORD, ProxyPassword);
        UpdateValue(ParameterNames.CONNECTION_TIMEOUT, ConnectionTimeOutInSeconds);
        UpdateValue(ParameterNames.PARSE_INTERVAL, ParseInterval.ToString(CultureInfo.InvariantCulture));
        _loggingChannel.Log(() => "Successfully saved communication settings in data store.");
        return true;
    }

    public Uri DetectProxyDetails()
    {
        var builder = new UriBuilder();
        // Convert.ToInt32 throws FormatException for a non-numeric port and gives 0 for a null
        // one.
        builder.Port = Convert.ToInt32(ServicePort, CultureInfo.InvariantCulture);
        builder.Host = ServiceHostname;
        builder.Scheme = ServiceScheme;
        builder.Path = CheckAuthenticationServicePath;
        var proxyObject = WebRequest.GetSystemWebProxy();
        var startUri = builder.Uri;
        var proxyUri = proxyObject.GetProxy(startUri);

        if (proxyUri == null || proxyUri == startUri)
        {
            throw new NoProxyDetectedException();
        }

        _loggingChannel.Log(() => "Successfully retrieved proxy details.");
        return proxyUri;
    }

    public string Serialize()
    {
        var stringBuilder = new StringBuilder();
        // Values are joined with no separators, and booleans print as "True"/"False". For example,
        // interval 30, address "p" and port "8080" begin the string "30p8080". A null CustomSsl
        // appends nothing.
        stringBuilder.Append(ParseInterval.ToString(CultureInfo.InvariantCulture));
        stringBuilder.Append(ProxyAddress.ToString(CultureInfo.InvariantCulture));
        stringBuilder.Append(ProxyPort.ToString(CultureInfo.InvariantCulture));
        stringBuilder.Append(UseProxyAuthentication.ToString(CultureInfo.InvariantCulture));
        stringBuilder.Append(ProxyUsername.ToString(CultureInfo.InvariantCulture));
        stringBuilder.Append(ProxyPassword.ToString(CultureInfo.InvariantCulture));
        stringBuilder.Append(UseProxyServer.ToString(CultureInfo.InvariantCulture));
        stringBuilder.Append(CustomSsl);
        stringBuilder.Append(ConnectionTimeOutInSeconds);
        _loggingChannel.Log(() => "Successfully serialized communication settings.");
        return stringBuilder.ToString();
    }

    public string SerializeProxySettings()
    {
        // Fields of a disabled feature are blanked. For example, with an empty address and port
        // "8080", the port is left out; with an empty username, the password is left out too.
        var proxyPassword = UseProxyAuthentication ? ProxyPassword : string.Empty;
        var proxyUsername = UseProxyAuthentication ? ProxyUsername : string.Empty;
        var proxyAddress = UseProxyServer ? ProxyAddress : string.Empty;
        var proxyPort = UseProxyServer ? ProxyPort : string.Empty;
        _loggingChannel.Log(() => "Successfully serialized proxy settings.");
        return new StringBuilder().Append(proxyAddress).Append(proxyPort).Append(proxyUsername).Append(proxyPassword)
            .ToString();
    }

    private void UpdateValue(string key, string value)
    {
        // Keys not seeded in the constructor are skipped, as are values that did not change.
        if (!LastUpdated.ContainsKey(key) || LastUpdated[key] == value)
        {
            return;
        }

        LastUpdated[key] = value;
    }

    /// <summary>
    /// Returns null when the path is null or the file does not exist, since File.Exists is false in
    /// both cases. As a result, two missing files compare as equal.
    /// </summary>
    private static string CheckSha256(string filePath)
    {
        if (!File.Exists(filePath))
        {
            return null;
        }

        // Compute the hash of the fileStream.  
        using var sha256 = SHA256.Create();
        using var fileStream = File.OpenRead(filePath);
        // The raw hash bytes are turned into a string only so the two hashes can be compared for
        // equality.
        return Encoding.Default.GetString(sha256.ComputeHash(fileStream));
    }

    private void ValidateSslCertificate()
    {
        // This rejects a different path whose file content hashes the same as the certificate
        // currently in use. With CurrentSsl still null, it also fires when the CustomSsl file does
        // not exist.
        if (!string.IsNullOrWhiteSpace(CustomSsl) && CustomSsl != CurrentSsl &&
            CheckSha256(CustomSsl) == CheckSha256(CurrentSsl))
        {
            throw new FailedToImportSslCertificateException(
                "Selected custom SSL certificate is same as currently in use.\nPlease select a valid SSL certificate different from current certificate.");
        }

        // The second check loads the file as a certificate and verifies its chain; a blank
        // CustomSsl skips both checks.
        if (!string.IsNullOrWhiteSpace(CustomSsl) && !ValidateSslCertificate(CustomSsl))
        {
            throw new FailedToImportSslCertificateException(
                "Selected custom SSL certificate is invalid.\nPlease select a valid SSL certificate.");
        }
    }

    private static bool ValidateSslCertificate(string sslCertificate)
    {
        try
        {
            // Verify returns false for a chain that fails validation instead of throwing. An
            // unreadable or non-certificate file throws CryptographicException, which is mapped to
            // false; other exception types propagate.
            var certificate = new X509Certificate2(sslCertificate);
            return certificate.Verify();
        }
        catch (CryptographicException)
        {
            return false;
        }
    }
}
