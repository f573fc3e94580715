/*
 * Code-behind for the about window; it only loads the window's XAML.
 */
using System.Windows;

namespace InfractionTracker.Views
{
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
