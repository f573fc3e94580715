/*
 * Backs a driver picker screen by reading every driver once into separate active and inactive
 * collections and offering commands that open a modal driver dialog to add or edit a driver. When
 * a dialog is confirmed, the driver is saved through the shared context. PlaceDriver then files it
 * under the collection matching its IsActive flag, so the two lists never share a driver.
 */
using InfractionTracker.Commands;
using InfractionTracker.Models;
using InfractionTracker.Views;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace InfractionTracker.ViewModels;

public class DriverPickerViewModel : BindableBase
{

    private readonly ItDbContext dbContext;

    /// <summary>
    /// Starts as a blank Driver instead of null, so SelectedDriver returns an object before
    /// anything is picked.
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

        // Both commands are always enabled.
        addNewDriverCommand = new RelayCommand(AddNewDriver, _ => true);
        editDriverCommand = new RelayCommand(EditDriver, _ => true);

        // Every driver is loaded once and split by IsActive, so a driver appears in exactly one
        // list; changes saved elsewhere are not reflected until a new view model is built.
        var allDrivers = dbContext.Drivers.ToList();

        ActiveDrivers = new ObservableCollection<Driver>(allDrivers.Where(d => d.IsActive).ToList());
        InactiveDrivers = new ObservableCollection<Driver>(allDrivers.Where(d => !d.IsActive).ToList());
    }

    public ICommand AddNewDriverCommand => addNewDriverCommand;
    private void AddNewDriver(object? parameter)
    {
        var driverDialog = new DriverEditDialogView()
        {
            Title = "Adding New Driver",
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        };

        // A cancelled or closed dialog returns false or null and adds nothing. SaveChanges runs
        // before PlaceDriver, so if saving throws, the lists stay untouched.
        if (driverDialog.ShowDialog() == true)
        {
            dbContext.Drivers.Add(driverDialog.Driver);
            dbContext.SaveChanges();
            PlaceDriver(driverDialog.Driver);
        }
    }

    public ICommand EditDriverCommand => editDriverCommand;

    private void EditDriver(object? parameter)
    {
        // A null or non-Driver parameter returns early and opens no dialog.
        if (parameter is not Driver driver)
        {
            return;
        }

        var driverDialog = new DriverEditDialogView(driver)
        {
            Title = "Editing Driver",
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        };

        if (driverDialog.ShowDialog() == true)
        {
            dbContext.Drivers.Update(driverDialog.Driver);
            dbContext.SaveChanges();
            PlaceDriver(driverDialog.Driver);
        }
    }

    /// <summary>
    /// Keeps the driver in the list its IsActive names, moving it out of the other one.
    /// </summary>
    private void PlaceDriver(Driver driver)
    {
        // If an edit switched IsActive from true to false, the driver leaves ActiveDrivers and is
        // appended to InactiveDrivers. A new driver is in neither list, so it is just appended.
        // The Contains check stops a driver that stayed put from being added twice.
        var (list, other) = driver.IsActive ? (ActiveDrivers, InactiveDrivers) : (InactiveDrivers, ActiveDrivers);
        other.Remove(driver);
        if (!list.Contains(driver))
        {
            list.Add(driver);
        }
    }
}
