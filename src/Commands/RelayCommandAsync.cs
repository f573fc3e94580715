using System.Windows.Input;

namespace InfractionTracker.Commands
{
    /// <summary>
    /// RelayCommand for a delegate that returns a Task; Execute awaits it, and ExecuteAsync hands
    /// the Task to callers that must wait for it.
    /// </summary>
    public class RelayCommandAsync : ICommand
    {
        private readonly Func<object?, Task> execute;
        private readonly Predicate<object?> canExecute;

        public RelayCommandAsync(Func<object?, Task> execute, Predicate<object?> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler? CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object? parameter) => canExecute(parameter);

        public async void Execute(object? parameter) => await ExecuteAsync(parameter);

        public Task ExecuteAsync(object? parameter) => execute(parameter);
    }
}
