namespace Garlario.IoT.Client.ConfigurationTool;

/// <summary>
/// Starts the IoT client executable and stops the running IoT client.
/// </summary>
public interface IRestarter
{
    void Start(string exePath);

    void Stop();
}
