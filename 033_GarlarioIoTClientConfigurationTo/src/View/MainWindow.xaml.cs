/*
 * Code-behind for the main window. It blocks closing while a restart is in progress. Each time the
 * tab selection changes, it colours every tab header red if any element inside that tab has a
 * validation error, and black otherwise.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Garlario.IoT.Client.Common.Components;

namespace Garlario.IoT.Client.ConfigurationTool.View;

public partial class MainWindow
{
    public MainWindow()
    {
        InitializeComponent();
    }

    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (RestartState.IsRestarting)
        {
            e.Cancel = true;
        }
    }

    private void TabControl_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        foreach (TabItem tabItem in TabControl.Items)
        {
            // Each header must be a TextBlock or null; null headers are skipped.
            var header = (TextBlock)tabItem.Header;

            if (header == null)
            {
                continue;
            }

            header.Foreground = IsValid(tabItem) ? Brushes.Black : Brushes.Red;
        }
    }

    private static bool IsValid(DependencyObject obj)
    {
        // Recurses through the logical tree, so one error anywhere below the tab marks it invalid.
        return !Validation.GetHasError(obj) && LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All(IsValid);
    }
}
