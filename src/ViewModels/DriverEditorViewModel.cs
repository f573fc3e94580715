using InfractionTracker.Models;

namespace InfractionTracker.ViewModels;

/// <summary>
/// Holds the driver that DriverEditDialogView edits; the dialog hands it in and reads it back.
/// </summary>
public class DriverEditorViewModel : BindableBase
{
    private Driver driver = new();

    public Driver Driver
    {
        get => driver;
        set
        {
            driver = value;
            NotifyPropertyChanged(nameof(Driver));
        }
    }
}
