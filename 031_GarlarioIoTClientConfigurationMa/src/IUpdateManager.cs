/*
 * Contract for getting pending update info and handling its notification: show it, dismiss it, or
 * remind later.
 */
using Garlario.IoT.Client.Updater.Contracts;

namespace Garlario.IoT.Client.ConfigurationManagement.Contracts
{
    public interface IUpdateManager
    {
        IUpdateInfo GetPendingUpdates();

        bool ShowNotification();

        void Dismiss();

        void RemindMeLater();
    }
}
