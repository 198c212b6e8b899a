using System;
using System.Windows.Input;

namespace Garlario.IoT.Client.ConfigurationTool.ViewModel
{
    /// <summary>
    /// Command that runs the given action; WPF asks canExecute again whenever it requeries
    /// commands.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// A null predicate means the command is always enabled.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        /// <summary>
        /// The action is called without a null check, so execute must be set.
        /// </summary>
        public void Execute(object parameter) => _execute(parameter);
    }
}
