using System.Windows;

namespace Garlario.IoT.Client.DialogServiceProvider
{
    /// <summary>
    /// Shows a message to the user and returns the button the user chose.
    /// </summary>
    public interface IDialogService
    {
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
    }
}
