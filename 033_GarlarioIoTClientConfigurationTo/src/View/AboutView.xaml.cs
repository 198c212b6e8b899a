/*
 * Code-behind for the About user control; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Garlario.IoT.Client.Common.Components;
using Garlario.IoT.Client.ConfigurationTool.ViewModel;

namespace Garlario.IoT.Client.ConfigurationTool.View;

public partial class AboutView : UserControl
{
    public AboutView()
    {
        InitializeComponent();
    }
}
