/*
 * Walks an UpdateManager, built on the test host's data store, through the life of a pending
 * update. A new manager is created at each step, so every state is read back from the stored file.
 * There is nothing at first; the update is then saved and shown, dismissed but still kept, and
 * shown again after RemindMeLater.
 */
using System.IO;
using Garlario.IoT.Client.ConfigurationManagement;
using Garlario.IoT.Client.Updater.Contracts;
using Xunit;

namespace Garlario.IoT.Client.Common.Tests
{
    public class UpdateManagerTests
    {
        [Fact]
        public void Pending_update_is_kept_shown_dismissed_and_postponed()
        {
            using (var host = new TestHost())
            {
                var manager = new UpdateManager(host.DataStore);
                Assert.Null(manager.GetPendingUpdates());
                Assert.False(manager.ShowNotification());

                Assert.True(manager.SavePendingUpdates(new UpdateInfo { Name = "IoT Client", Version = "2.5.0", Identifier = "update-1" }));
                // 052 and 054 read this file by its literal data store path.
                Assert.True(File.Exists(Path.Combine(TestHost.DataStoreFolder, "IoT.Client.ConfigurationManagement.Contracts", "IUpdateManager", "PendingUpdates.json")));
                Assert.True(new UpdateManager(host.DataStore).ShowNotification());

                manager.Dismiss();
                var reloaded = new UpdateManager(host.DataStore);
                // Dismiss only hides the notification. The next line shows the update itself is
                // still stored.
                Assert.False(reloaded.ShowNotification());
                Assert.Equal("2.5.0", reloaded.GetPendingUpdates().Version);

                // RemindMeLater is called on the reloaded manager, and a fresh manager then shows
                // the notification again.
                reloaded.RemindMeLater();
                Assert.True(new UpdateManager(host.DataStore).ShowNotification());
            }
        }
    }
}
