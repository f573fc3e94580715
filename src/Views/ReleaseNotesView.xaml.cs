/*
 * Code-behind for the release notes window; it only loads its XAML.
 */
using System.Windows;

namespace InfractionTracker.Views
{
    public partial class ReleaseNotesView : Window
    {
        public ReleaseNotesView()
        {
            InitializeComponent();
        }
    }
}
