/*
 * Contract for reporting a resource's state to IoT Hub as error, success or pending, and for
 * requesting a new token.
 */
namespace Garlario.IoT.Client.CloudConnection.RemoteDeployment
{
    internal interface IMessageSender
    {
        void RequestNewToken(string resourceId);
        void SendErrorMessageStatusToIoTHub(string resourceId, string state, string description, string additionalData);
        void SendSuccessMessageStatusToIoTHub(string resourceId, string state);
        void SendPendingMessageStatusToIoTHub(string resourceId, string state, string description, string additionalData);
    }
}
