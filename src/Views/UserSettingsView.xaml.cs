/*
 * Code-behind for the user settings window; it only loads its XAML.
 */
using System.Windows;

namespace InfractionTracker.Views
{
    public partial class UserSettingsView : Window
    {
        public UserSettingsView()
        {
            InitializeComponent();
        }
    }
}
