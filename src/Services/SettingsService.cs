/*
 * Reads and writes the application's configuration file through ConfigurationManager. App settings
 * and connection strings are looked up by key. Each write opens the executable's configuration,
 * adds or replaces the entry, saves it, and refreshes the cached section so later reads in this
 * process see the new value. A failed lookup of a single key comes back as the text "Not Found"
 * instead of an exception. A configuration error during a full read or a write shows an error box
 * and ends the process with exit code 1610.
 */
using System;
using System.Configuration;
using System.Windows;

namespace InfractionTracker.Services
{
    public class SettingsService
    {
        /// <summary>
        /// Reading AppSettings makes a configuration error surface here as
        /// ConfigurationErrorsException, which shows the message and ends the process.
        /// </summary>
        public void ReadAllSettings()
        {
            try
            {
                var appSettings = ConfigurationManager.AppSettings;
            }
            catch (ConfigurationErrorsException)
            {
                _ = MessageBox.Show("Unable to read application settings. Please check your permissions or call support.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Environment.Exit(1610);
            }
        }
        public string ReadSetting(string key)
        {
            try
            {
                var appSettings = ConfigurationManager.AppSettings;
                // A missing key gives null, which becomes "Not Found", so a caller cannot tell a
                // missing key from a stored value of that same text.
                return appSettings[key] ?? "Not Found";
            }
            catch
            {
                return "Not Found";
            }
        }
        public string ReadConnectionString(string key)
        {
            try
            {
                // For an unknown name the collection indexer returns null and reading
                // ConnectionString throws, which the catch below turns into "Not Found".
                return ConfigurationManager.ConnectionStrings[key].ConnectionString;
            }
            catch
            {
                return "Not Found";
            }
        }
        public void AddOrUpdateSetting(string key, string value)
        {
            try
            {
                var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var settings = configFile.AppSettings.Settings;

                // A null lookup means the key is absent, so a new entry is added; otherwise the
                // existing element's value is overwritten, keeping one entry per key.
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }

                // Modified saves only changed settings, and RefreshSection drops the cached
                // appSettings so ReadSetting returns the new value without a restart.
                configFile.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(configFile.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException)
            {
                _ = MessageBox.Show("Unable to write application settings. Please check your permissions or call support.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Environment.Exit(1610);
            }
        }

        public void AddOrUpdateConnectionString(string key, string value)
        {
            try
            {
                var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                var settings = configFile.ConnectionStrings.ConnectionStrings;

                if (settings[key] == null)
                {
                    settings.Add(new ConnectionStringSettings(key, value));
                }
                else
                {
                    settings[key].ConnectionString = value;
                }

                configFile.Save(ConfigurationSaveMode.Modified);
                // Refreshing the connectionStrings section lets ReadConnectionString return the
                // new value right away.
                ConfigurationManager.RefreshSection(configFile.ConnectionStrings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException)
            {
                _ = MessageBox.Show("Unable to write application settings. Please check your permissions or call support.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Environment.Exit(1610);
            }
        }
    }
}
