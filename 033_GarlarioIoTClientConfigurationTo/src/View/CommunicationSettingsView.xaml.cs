/*
 * Keeps the proxy password in a PasswordBox in step with the communication settings view model by
 * hand. The password is copied to the model on each key release and from the model whenever the
 * data context changes. When the box becomes disabled while proxy authentication is off, its text
 * is cleared.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garlario.IoT.Client.ConfigurationTool.ViewModel;

namespace Garlario.IoT.Client.ConfigurationTool.View;
/// <summary>
/// Interaction logic for CommunicationSettingsView.xaml
/// </summary>
public partial class CommunicationSettingsView : UserControl
{
    public CommunicationSettingsView()
    {
        InitializeComponent();
    }

    private void PasswordBoxConfigurationTool_OnKeyUp(object sender, KeyEventArgs e)
    {
        // The DataContext is cast directly, so it must be a CommunicationSettingsViewModel
        // whenever a key is released.
        var passwordBox = (PasswordBox)sender;
        ((CommunicationSettingsViewModel)DataContext).ProxyPassword = passwordBox.Password;
    }

    private void CommunicationSettingsView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (DataContext != null)
        {
            var model = (CommunicationSettingsViewModel)DataContext;
            PasswordBoxProxyPassword.Password = model.ProxyPassword;
        }
    }

    private void PasswordBoxProxyPassword_OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Clearing the box does not change the model's ProxyPassword, since only the key-up
        // handler writes to it.
        if (DataContext != null && (bool)e.NewValue == false && !((CommunicationSettingsViewModel)DataContext).UseProxyAuthentication)
        {
            PasswordBoxProxyPassword.Password = string.Empty;
        }
    }
}
