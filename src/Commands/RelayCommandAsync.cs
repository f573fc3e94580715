namespace InfractionTracker.Commands
{
    /// <summary>
    /// RelayCommand for a delegate that returns a Task; Execute awaits it, and ExecuteAsync hands
    /// the Task to callers that must wait for it.
    /// </summary>
    public class RelayCommandAsync : RelayCommand
    {
        private readonly Func<object?, Task> execute;

        public RelayCommandAsync(Func<object?, Task> execute, Predicate<object?> canExecute)
            : base(async parameter => await execute(parameter), canExecute)
        {
            this.execute = execute;
        }

        public Task ExecuteAsync(object? parameter) => execute(parameter);
    }
}
