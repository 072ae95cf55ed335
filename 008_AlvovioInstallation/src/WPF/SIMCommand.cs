using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Alvovio.Installation.WPF
{
    /// <summary>
    /// Command of the WPF pages and dialogs: runs the view model's asynchronous handler.
    /// </summary>
    public class SIMCommand : ICommand
    {
        private readonly Func<Task> _execute;

        public SIMCommand(Func<Task> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public async void Execute(object parameter)
        {
            await _execute();
        }
    }
}
