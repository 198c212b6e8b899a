/*
 * Declares two checks: a notification service running, a driver executable missing.
 */
namespace Garlario.IoT.Client.LiveData.WcfPreconditionCheck
{
    public interface IWcfPreconditionCheck
    {
        bool CommonNotificationServiceIsRunning();
        bool TeldaraDriverForEvoIsMissing();
    }
}
