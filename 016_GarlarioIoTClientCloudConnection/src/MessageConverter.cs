using System.Text;

namespace Garlario.IoT.Client.CloudConnection.IoTHub;

/// <summary>
/// Turns a serialized cloud message into the hub message sent as UTF-8 JSON.
/// </summary>
internal static class MessageConverter
{
    public static Microsoft.Azure.Devices.Client.Message ConvertToMessage(string telemetryDataString)
    {
        return new Microsoft.Azure.Devices.Client.Message(Encoding.UTF8.GetBytes(telemetryDataString))
        {
            ContentType = "application/json",
            ContentEncoding = "utf-8"
        };
    }
}
