/*
 * Supplies the release notes window with two texts, both set once in the constructor and announced
 * through property change notifications: a heading built from the running assembly's version, and
 * the contents of release-notes.txt.
 */
using InfractionTracker.Models;
using System;
using System.Reflection;

namespace InfractionTracker.ViewModels
{
    public class ReleaseNotesViewModel : BindableBase
    {
        private string version = string.Empty;

        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
                NotifyPropertyChanged(nameof(Version));
            }
        }

        private string releaseNotes = string.Empty;

        public string ReleaseNotes
        {
            get
            {
                return releaseNotes;
            }
            set
            {
                releaseNotes = value;
                NotifyPropertyChanged(nameof(ReleaseNotes));
            }
        }

        public ReleaseNotesViewModel()
        {
            // Uses a fixed version string when the assembly name carries no version.
            var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "0.3.0.0";
            Version = $"Release Notes - v{assemblyVersion}";

            try
            {
                // The file ships beside the program, whatever folder it was started from.
                ReleaseNotes = System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "release-notes.txt"));
            }
            catch
            {
                // Any failure to read the file shows this text instead, so the window still opens.
                ReleaseNotes = "Could not read release notes!";
            }
        }
    }
}
