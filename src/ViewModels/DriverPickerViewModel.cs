using InfractionTracker.Commands;
using InfractionTracker.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace InfractionTracker.ViewModels;

public class DriverPickerViewModel : BindableBase
{

    private readonly ItDbContext dbContext;

    /// <summary>
    /// Starts as an empty Driver rather than null, so bindings to SelectedDriver have an object
    /// before the user picks one.
    /// </summary>
    private Driver selectedDriver = new Driver();
    private readonly ICommand addNewDriverCommand;
    private readonly ICommand editDriverCommand;


    public ObservableCollection<Driver> ActiveDrivers { get; set; }
    public ObservableCollection<Driver> InactiveDrivers { get; set; }
    public Driver SelectedDriver
    {
        get
        {
            return selectedDriver;
        }
        set
        {
            selectedDriver = value;
            NotifyPropertyChanged(nameof(SelectedDriver));
        }
    }

    public DriverPickerViewModel(ItDbContext dbContext)
    {
        this.dbContext = dbContext;

        // Both commands are always enabled; the handlers currently do nothing.
        addNewDriverCommand = new RelayCommand(AddNewDriver, _ => true);
        editDriverCommand = new RelayCommand(EditDriver, _ => true);

        // Every driver is loaded once and split by IsActive, so a driver appears in exactly one
        // list; changes saved later are not reflected until a new view model is built.
        var allDrivers = dbContext.Drivers.ToList();

        ActiveDrivers = new ObservableCollection<Driver>(allDrivers.Where(d => d.IsActive).ToList());
        InactiveDrivers = new ObservableCollection<Driver>(allDrivers.Where(d => !d.IsActive).ToList());
    }

    public ICommand AddNewDriverCommand => addNewDriverCommand;
    private void AddNewDriver(object? parameter)
    {
    }

    public ICommand EditDriverCommand => editDriverCommand;

    private void EditDriver(object? parameter)
    {
    }
}
