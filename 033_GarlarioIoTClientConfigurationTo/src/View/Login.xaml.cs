/*
 * Code-behind for the login window. Hyperlink clicks open their target URI through the shell's
 * default handler.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Garlario.IoT.Client.ConfigurationTool.ViewModel;

namespace Garlario.IoT.Client.ConfigurationTool.View;

public partial class Login : Window
{
    public Login()
    {
        InitializeComponent();
    }

    private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
    {
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        // Marking the event handled stops the window from navigating itself.
        e.Handled = true;
    }
}
