/*
 * Handles WPF startup. It reads two optional command-line arguments, a tab index and an
 * access-rights flag, and applies them to the main view model taken from the shared instance
 * factory. It then calls Initialized and shows the main window bound to that model. Any argument
 * count other than two keeps the defaults: tab 0 and no access rights.
 */
using System.Windows;
using Garlario.IoT.Client.Common.DependencyInjection;
using Garlario.IoT.Client.ConfigurationTool.ViewModel;
using Garlario.IoT.Client.ConfigurationTool.View;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoT.Client.ConfigurationTool;

public partial class App
{
    private void App_OnStartup(object sender, StartupEventArgs e)
    {
        var loggingChannel = InstanceFactory.Instance().Get<ILoggingChannelFactory>().CreateChannel(typeof(App));

        var tabIndex = 0;
        var hasAccessRights = false;
        // Both arguments are read only when exactly two are passed; for example "2 true" selects
        // tab index 2 with access rights on.
        if (e.Args.Length == 2)
        {
            tabIndex = GetTabIndex(e, loggingChannel);

            // A second argument other than "true" or "false" (case-insensitive) leaves access
            // rights off.
            if (!bool.TryParse(e.Args[1], out hasAccessRights))
            {
                hasAccessRights = false;
            }
        }

        var viewModel = InstanceFactory.Instance().Get<MainViewModel>();
        viewModel.HasAccessRights = hasAccessRights;
        viewModel.SelectedTabIndex = tabIndex;
        viewModel.Initialized();

        var mainWindow = new MainWindow
        {
            DataContext = viewModel
        };
        mainWindow.Show();
    }

    private static int GetTabIndex(StartupEventArgs e, ILoggingChannel loggingChannel)
    {
        // On a non-numeric first argument TryParse leaves index at 0, so the first tab is used and
        // only a log entry records the problem.
        if (!int.TryParse(e.Args[0], out var index))
        {
            loggingChannel.Log(() => "Wrong Tab Index Argument provided");
        }

        return index;
    }
}
