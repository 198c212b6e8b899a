/*
 * Contract for an update model: an observable list of packages, pending update info and read-only
 * display values. It also offers four actions for updating, dismissing, updating later and showing
 * release notes.
 */
using System.Collections.ObjectModel;
using Garlario.IoT.Client.Updater.Contracts;

namespace Garlario.IoT.Client.ConfigurationTool.Model
{
    public interface IUpdateModel : IModel
    {
        ObservableCollection<Package> Packages { get; set; }
        int GridSize { get; }
        IUpdateInfo PendingUpdates { get; }
        bool HasAvailableUpdates { get; }
        string Title { get; }
        string Description { get; }
        bool HasReleaseNotes { get; }
        void Update();
        void Dismiss();
        void UpdateLater();
        void ShowReleaseNote();
    }
}
