/*
 * Lets the user view and change the database file path stored as the PrimaryDb connection string.
 * The constructor loads the current value through SettingsService, and SearchDb fills DbLocation
 * from a file picker. UpdateConfig checks that the file exists, saves the path back and closes the
 * settings dialog with a true result.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using InfractionTracker.Commands;
using InfractionTracker.Models;
using InfractionTracker.Services;
using InfractionTracker.Views;
using Microsoft.Win32;

namespace InfractionTracker.ViewModels
{
    public class UserSettingsViewModel : BindableBase
    {
        private readonly SettingsService settingsService;
        private string dbLocation = string.Empty;
        private readonly ICommand updateConfigCommand;
        private readonly ICommand searchDbCommand;

        public string DbLocation
        {
            get => dbLocation;
            set
            {
                dbLocation = value;
                NotifyPropertyChanged(nameof(DbLocation));
            }
        }

        public UserSettingsViewModel(SettingsService settingsService)
        {
            this.settingsService = settingsService;

            updateConfigCommand = new RelayCommand(UpdateConfig, static _ => true);
            searchDbCommand = new RelayCommand(SearchDb, static _ => true);

            // A missing entry shows up as the text "Not Found", which UpdateConfig then rejects as
            // a file that does not exist.
            DbLocation = settingsService.ReadConnectionString("PrimaryDb");
        }

        public ICommand UpdateConfigCommand => updateConfigCommand;
        private void UpdateConfig(object parameter)
        {
            // An empty path is ignored without a message. A path that does not exist or cannot be
            // reached shows the error and leaves the stored setting unchanged.
            if (string.IsNullOrEmpty(DbLocation)) return;
            if (!File.Exists(DbLocation))
            {
                var customError = "Unable to access file at " + DbLocation + ". Please check your security permissions, that the file exists at that location, and that you can access it. (Try Windows Explorer.)";

                _ = MessageBox.Show(customError, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The bare file path is stored as the whole connection string value.
            settingsService.AddOrUpdateConnectionString("PrimaryDb", DbLocation);

            // The active window is taken to be the one that ran the command. The type check below
            // ensures that only the settings dialog gets DialogResult set, which closes it and
            // returns true to its ShowDialog caller.
            var window = Application.Current.Windows
                .OfType<Window>()
                .SingleOrDefault(w => w.IsActive);

            if (window is UserSettingsView)
            {
                window.DialogResult = true;
            }
            
        }
        public ICommand SearchDbCommand => searchDbCommand;
        /// <summary>
        /// Only fills DbLocation; nothing is saved until UpdateConfig runs, and a cancelled dialog
        /// keeps the old path.
        /// </summary>
        private void SearchDb(object parameter)
        {
            OpenFileDialog openFileDialog = new() {
                DefaultExt = ".db",
                Filter = "Database File (*.db)|*.db"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                DbLocation = openFileDialog.FileName;
            }
        }
    }
}
