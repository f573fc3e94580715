using System.Windows;
using InfractionTracker.Models;
using InfractionTracker.ViewModels;

namespace InfractionTracker.Views
{
    /// <summary>
    /// Edits the driver it is given, or a new one, through its DriverEditorViewModel; the caller
    /// saves it when the dialog returns true.
    /// </summary>
    public partial class DriverEditDialogView : Window
    {
        private readonly DriverEditorViewModel viewModel;

        public Driver Driver => viewModel.Driver;

        public DriverEditDialogView() : this(new Driver())
        {
        }

        public DriverEditDialogView(Driver driver)
        {
            InitializeComponent();
            viewModel = (DriverEditorViewModel)DataContext;
            viewModel.Driver = driver;
        }

        private void Ok_Click(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
