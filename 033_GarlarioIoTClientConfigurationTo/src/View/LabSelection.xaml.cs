/*
 * Code-behind for the lab selection window, which only loads its layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garlario.IoT.Client.ConfigurationTool.View;

public partial class LabSelection : Window
{
    public LabSelection()
    {
        InitializeComponent();
    }
}
