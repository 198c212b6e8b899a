/*
 * Code-behind of a user control; InitializeComponent loads its XAML markup.
 */
using System.Windows.Controls;

namespace Garlario.IoT.Client.ConfigurationTool.View;

public partial class StatusView : UserControl
{
    public StatusView()
    {
        InitializeComponent();
    }
}
