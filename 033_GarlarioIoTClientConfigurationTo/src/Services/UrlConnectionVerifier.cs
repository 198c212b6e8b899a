using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool.Services;

/// <summary>
/// Utility class for establishing a connection to a specified URL using different protocols and libraries.
/// </summary>
public class UrlConnectionVerifier : IUrlConnectionVerifier
{
    private readonly ILoggingChannel _loggingChannel;

    public UrlConnectionVerifier(ILoggingChannelFactory loggingChannelFactory)
    {
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(UrlConnectionVerifier));
    }

    /// <summary>
    /// Verifies the possibility of connection to a specified URL using ICMP ping.
    /// </summary>
    /// <param name="urlToPing">The URL to contact.</param>
    /// <returns>True if the URL is online.</returns>
    public async Task<bool> VerifyConnectionViaPingAsync(Uri urlToPing)
    {
        // Ping is disposed at the end of the method whichever branch returns.
        using var ping = new System.Net.NetworkInformation.Ping();
        try
        {
            // Only the host is pinged, so scheme, port and path of the address are ignored.
            var reply = await ping.SendPingAsync(urlToPing.Host).ConfigureAwait(false);

            if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
            {
                _loggingChannel.Log(() => $"Connection to {urlToPing} is possible.");
                return true;
            }

            // A reply other than Success, such as a timeout, is logged and reported as unreachable
            // without throwing.
            _loggingChannel.Log(() => $"Connection to {urlToPing} failed because of {reply.Status}");
        }
        catch (System.Net.NetworkInformation.PingException ex)
        {
            _loggingChannel.LogException(() => $"PingException during ping to {urlToPing}", ex);
        }
        catch (InvalidOperationException ex)
        {
            _loggingChannel.LogException(() => $"InvalidOperationException during ping to {urlToPing}", ex);
        }
        catch (ArgumentException ex)
        {
            _loggingChannel.LogException(() => $"ArgumentException during ping to {urlToPing}", ex);
        }
        catch (System.Security.SecurityException ex)
        {
            _loggingChannel.LogException(() => $"SecurityException during ping to {urlToPing}", ex);
        }

        // Every handled failure ends here, so callers only ever see true or false.
        return false;
    }

    /// <summary>
    /// Verifies the possibility of connection to a specified URL using HTTPS.
    /// </summary>
    /// <param name="urlToSendRequest">The URL to contact.</param>
    /// <returns>True if the URL is online.</returns>
    public async Task<bool> VerifyConnectionViaHttpsRequestAsync(Uri urlToSendRequest)
    {
        // A new client per check keeps the verification independent of other connections in the
        // tool.
        using var client = new HttpClient();
        {
            try
            {
                var response = await client.GetAsync(urlToSendRequest.ToString()).ConfigureAwait(false);
                // Any non-2xx status counts as unreachable even though the server answered.
                if (response.IsSuccessStatusCode)
                {
                    _loggingChannel.Log(() =>
                                            $"Connection to {urlToSendRequest} possible, Status code: {(int) response.StatusCode}");
                    return true;
                }

                _loggingChannel.Log(() =>
                                        $"Connection to {urlToSendRequest} not possible, Status code: {(int) response.StatusCode}");
            }
            catch (InvalidOperationException ex)
            {
                _loggingChannel.LogException(() => $"Request error.", ex);
            }
            catch (TaskCanceledException ex)
            {
                // TaskCanceledException covers the client's default timeout elapsing.
                _loggingChannel.LogException(() => $"Request error.", ex);
            }
            catch (HttpRequestException ex)
            {
                _loggingChannel.LogException(() => $"Request error.", ex);
            }

            return false;
        }
    }
}
