using System.Windows;
using InfractionTracker.Models;

namespace InfractionTracker.Views
{
    /// <summary>
    /// Edits the truck it is given, or a new one; the caller saves it when the dialog returns true.
    /// </summary>
    public partial class TruckEditDialogView : Window
    {
        public Truck Truck { get; }

        public TruckEditDialogView() : this(new Truck())
        {
        }

        public TruckEditDialogView(Truck truck)
        {
            InitializeComponent();
            Truck = truck;
            DataContext = truck;
        }

        private void Ok_Click(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
