using System.Windows;
using System.Windows.Controls;

namespace Garlario.IoT.Client.ConfigurationTool.View;
/// <summary>
/// Interaction logic for SettingsView.xaml
/// </summary>
public partial class SettingsView : UserControl
{
    /// <summary>
    /// Only loads the markup; no event handlers are wired here.
    /// </summary>
    public SettingsView()
    {
        InitializeComponent();
    }
}
