/*
 * Two values choosing whether downloading happens before or after notification.
 */
namespace Garlario.MAP.Contracts.Application.Deployment
{
    public enum DownloadMode
    {
        BeforeNotification,
        AfterNotification
    }
}
