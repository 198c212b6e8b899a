using System.Windows;

namespace Garlario.IoT.Client.DialogServiceProvider
{
    /// <summary>
    /// Shows the message as a WPF message box.
    /// </summary>
    public class DialogService : IDialogService
    {
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}
