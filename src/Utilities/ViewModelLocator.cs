/*
 * Gives views one property per view model. Each property resolves its view model from a Unity
 * container built in the constructor, which fills constructor dependencies such as SettingsService
 * and ItDbContext.
 */
using InfractionTracker.ViewModels;
using InfractionTracker.Models;

using Unity;
using InfractionTracker.Services;

namespace InfractionTracker.Utilities
{
    public class ViewModelLocator
    {
        private readonly UnityContainer container;
        public ViewModelLocator()
        {
            container = new UnityContainer();
            // Registered with Unity's default transient lifetime, so every resolved view model
            // gets its own SettingsService and ItDbContext instance.
            container.RegisterType<SettingsService>();
            container.RegisterType<ItDbContext>();
        }
        
        /// <summary>
        /// Each read of a property resolves a new view model, so two bindings reading the same
        /// property get two separate objects.
        /// </summary>
        public MainWindowViewModel MainWindowViewModel => container.Resolve<MainWindowViewModel>();
        public DriverPickerViewModel DriverPickerViewModel => container.Resolve<DriverPickerViewModel>();
        public DriverEditorViewModel DriverEditorViewModel => container.Resolve<DriverEditorViewModel>();
        public UserSettingsViewModel UserSettingsViewModel => container.Resolve<UserSettingsViewModel>();
        public ReportViewModel ReportViewModel => container.Resolve<ReportViewModel>();
        public FleetReportViewModel FleetReportViewModel => container.Resolve<FleetReportViewModel>();
        public AboutViewModel AboutViewModel => container.Resolve<AboutViewModel>();
        public ReleaseNotesViewModel ReleaseNotesViewModel => container.Resolve<ReleaseNotesViewModel>();
        public DesignViewModel DesignViewModel => container.Resolve<DesignViewModel>();
    }
}
