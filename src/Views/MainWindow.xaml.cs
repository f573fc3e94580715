/*
 * Forwards list selections, Enter presses, keyboard focus and checkbox toggles to commands on
 * MainWindowViewModel, ReportViewModel and FleetReportViewModel. Each handler reaches its view
 * model by casting a DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using InfractionTracker.ViewModels;

namespace InfractionTracker.Views
{
    /// <summary>
    /// The handlers only hand events on to the view models' commands; plain WPF has no way to bind
    /// an event to a command.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast throws if the window's DataContext is anything other than a
        /// MainWindowViewModel.
        /// </summary>
        private MainWindowViewModel ViewModel => (MainWindowViewModel)DataContext;

        private void Log_SelectionChanged(object sender, SelectionChangedEventArgs e)
            => ViewModel.SelectLogCommand.Execute(((ListView)sender).SelectedItem);

        private void Log_KeyDown(object sender, KeyEventArgs e)
        {
            // Other keys are left unhandled so normal navigation still works. Marking Enter
            // handled keeps it from going on to the list.
            if (e.Key != Key.Enter) return;
            ViewModel.NextItemCommand.Execute(Keyboard.FocusedElement);
            e.Handled = true;
        }

        private void LogItem_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // GotKeyboardFocus bubbles up from child controls. The comparison runs the command
            // only when the item itself takes focus, not when focus moves into one of its
            // children.
            if (e.NewFocus == sender) ViewModel.FirstChildCommand.Execute(sender);
        }

        private void Driver_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This uses the list's own DataContext, a ReportViewModel, not the window's view
            // model.
            var list = (ListBox)sender;
            ((ReportViewModel)list.DataContext).SelectDriverCommand.Execute(list.SelectedItem);
        }

        private void Primary_Checked(object sender, RoutedEventArgs e)
            => ((FleetReportViewModel)((FrameworkElement)sender).DataContext).PrimaryCheckedCommand.Execute(null);

        private void Primary_Unchecked(object sender, RoutedEventArgs e)
            => ((FleetReportViewModel)((FrameworkElement)sender).DataContext).PrimaryUncheckedCommand.Execute(null);
    }
}
