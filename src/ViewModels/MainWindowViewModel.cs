/*
 * Backs the main window of a daily driver and truck report. It loads drivers, trucks and the logs
 * for one chosen date from an Entity Framework context and exposes them, with commands, for data
 * binding. The constructor reads the settings and makes sure a database path is stored and
 * reachable, either by asking for a .db file or by ending the process. It then applies migrations,
 * fills the collections and sets the date last. Each change to TodaysDate runs SetReportLbl, which
 * rebuilds TodaysLogs from the logs saved for that date or from the trucks marked as default.
 * Report rows reach the database only through the submit command, while driver and truck edits are
 * saved as soon as their dialog is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.EntityFrameworkCore;

using InfractionTracker.Commands;
using InfractionTracker.Models;
using InfractionTracker.Services;
using InfractionTracker.Views;

namespace InfractionTracker.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        /// <summary>
        /// The one context that every query and save goes through. The constructor sets it only
        /// after the path and connection checks, so it may not be the instance that was injected.
        /// </summary>
        private readonly ItDbContext dbContext;
        private readonly SettingsService settingsService;

        /// <summary>
        /// Backing field for the heading text, rebuilt by SetReportLbl on every date change.
        /// </summary>
        private string reportLbl = string.Empty;

        /// <summary>
        /// The display text for the report.
        /// </summary>
        public string ReportLbl
        {
            get
            {
                return reportLbl;
            }
            set
            {
                reportLbl = value;
                NotifyPropertyChanged(nameof(ReportLbl));
            }
        }

        /// <summary>
        /// Backing field for the report date. It keeps the time of day it was set with, so queries
        /// compare only its Date part.
        /// </summary>
        private DateTime todaysDate;

        /// <summary>
        /// The date that this report is for.
        /// </summary>
        public DateTime TodaysDate
        {
            get
            {
                return todaysDate;
            }
            set
            {
                todaysDate = value;
                NotifyPropertyChanged(nameof(TodaysDate));
                // Reloads TodaysLogs for the new date, so rows added or edited but not yet
                // submitted are dropped whenever the date changes.
                SetReportLbl();
            }
        }

        /// <summary>
        /// The options available for the base tasks.
        /// </summary>
        public ObservableCollection<string> BaseTaskOptions { get; set; }

        /// <summary>
        /// The available options for the secondary tasks.
        /// </summary>
        public ObservableCollection<string> SecondaryTaskOptions { get; set; }

        /// <summary>
        /// The list of drivers.
        /// </summary>
        public ObservableCollection<Driver> DriverList { get; set; }

        /// <summary>
        /// The list of trucks.
        /// </summary>
        public ObservableCollection<Truck> TruckList { get; set; }

        /// <summary>
        /// The list of today's logs.
        /// </summary>
        public ObservableCollection<DriverLog> TodaysLogs { get; set; }

        /// <summary>
        /// Backing field for the row the delete-item command acts on; SelectLog sets it and
        /// CanDeleteItem reads it.
        /// </summary>
        private DriverLog? selectedLog;

        /// <summary>
        /// The currently selected log, if any.
        /// </summary>
        public DriverLog? SelectedLog
        {
            get
            {
                return selectedLog;
            }
            set
            {
                selectedLog = value;
                NotifyPropertyChanged(nameof(SelectedLog));
            }
        }

        /// <summary>
        /// Order matters here. The settings must be read before the connection string is looked up,
        /// and the context must be final before Migrate runs. TodaysDate is set last because its
        /// setter queries the context and reads TruckList and TodaysLogs, which are still null
        /// until just before it.
        /// </summary>
        public MainWindowViewModel(SettingsService settingsService, ItDbContext dbContext)
        {
            this.settingsService = settingsService;

            // read the settings dictionary
            settingsService.ReadAllSettings();

            // make sure a connection string is configured
            if (settingsService.ReadConnectionString("PrimaryDb") == "Not Found")
            {
                // With no stored PrimaryDb path, the user either picks a .db file, which is
                // stored, or the process ends inside SetDbConnection, so the line below runs only
                // once a path has been saved.
                SetDbConnection();
                // Replaces the injected context, so the path just stored is the one used below.
                dbContext = new ItDbContext(settingsService);
            }

            // init the base options
            BaseTaskOptions = new()
            {
                "YES", "NO", "OUT", "AM", "N/A"
            };

            // The secondary list offers WRONG where the base list offers OUT; submit treats WRONG
            // as incomplete only for the Shl answer.
            SecondaryTaskOptions = new()
            {
                "YES", "NO", "WRONG", "AM", "N/A"
            };

            // The local parameter is reassigned so that both the field and Migrate below use
            // whichever context comes back.
            dbContext = TestConnection(dbContext);

            this.dbContext = dbContext;

            // apply pending database migrations
            dbContext.Database.Migrate();

            // init commands
            exitCommand = new RelayCommand(parameter => { Exit(parameter); }, _ => true);
            // Apart from submit and delete-item, each command here is built with a predicate that
            // always returns true, so it is never disabled.
            editConfigCommand = new RelayCommand(parameter => { EditConfig(parameter); }, _ => true);
            aboutButtonCommand = new RelayCommand(parameter => { ViewAbout(parameter); }, _ => true);
            releaseNotesCommand = new RelayCommand(parameter => { ViewReleaseNotes(parameter); }, _ => true);
            editDriverCommand = new RelayCommand(parameter => { EditDriver(parameter); }, _ => true);
            deleteDriverCommand = new RelayCommandAsync(parameter => DeleteDriverAsync(parameter), _ => true);
            newDriverCommand = new RelayCommand(parameter => { NewDriver(parameter); }, _ => true);
            editTruckCommand = new RelayCommand(parameter => { EditTruck(parameter); }, _ => true);
            newTruckCommand = new RelayCommand(parameter => { NewTruck(parameter); }, _ => true);
            deleteTruckCommand = new RelayCommandAsync(parameter => DeleteTruckAsync(parameter), _ => true);
            addNewReportItemCommand = new RelayCommand(parameter => { AddNewReportItem(parameter); }, _ => true);
            submitTodaysReportCommand = new RelayCommandAsync(SubmitTodaysReport, CanSubmitTodaysReport);
            // Delete-item is enabled through CanDeleteItem, so it depends on SelectLog having set
            // SelectedLog.
            deleteItemCommand = new RelayCommand(DeleteItem, CanDeleteItem);
            selectLogCommand = new RelayCommand(SelectLog, _ => true);
            nextItemCommand = new RelayCommand(GoToNextItem, _ => true);
            firstChildCommand = new RelayCommand(GetFirstChild, _ => true);
            moveDateForwardCommand = new RelayCommand(MoveDateForward, _ => true);
            moveDateBackwardCommand = new RelayCommand(MoveDateBackward, _ => true);

            // populate data-bound collections
            DriverList = new(dbContext.Drivers.ToList());
            // Both lists must be filled before TodaysDate is set, because building the default
            // rows reads TruckList.
            TruckList = new(dbContext.Trucks.ToList());
            // Created empty here; SetReportLbl, run by the TodaysDate setter below, clears and
            // fills it.
            TodaysLogs = new();

            // populate the report date time
            TodaysDate = DateTime.Now;
        }

        /// <summary>
        /// Shows a dialog instructing the user to fix the erroneous db connection.
        /// </summary>
        private void SetDbConnection()
        {
            // Declining ends the process with exit code 0, as does cancelling the file dialog
            // below; in neither case does control return to the caller.
            if (MessageBox.Show("Unable to find database. Would you like to configure this now?", "Configuration Error", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new()
                {
                    DefaultExt = ".db",
                    Filter = "Database File (*.db)|*.db"
                };
                bool? result = openFileDialog.ShowDialog();

                if (result == true)
                {
                    // Only the chosen file's path is stored. The caller must build a new
                    // ItDbContext to use it, since no existing context is changed here.
                    settingsService.AddOrUpdateConnectionString("PrimaryDb", openFileDialog.FileName);
                }
                else
                {
                    Environment.Exit(0);
                }
            }
            else
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Asks for a new path when the database cannot be reached, and returns a context built on
        /// the path chosen; otherwise the context given.
        /// </summary>
        private ItDbContext TestConnection(ItDbContext dbContext)
        {
            // A stored path that cannot be opened leads to the same prompt as a missing one.
            if (!dbContext.Database.CanConnect())
            {
                SetDbConnection();
                return new ItDbContext(settingsService);
            }

            return dbContext;
        }

        /// <summary>
        /// Sets the report label runtime based on selected date.
        /// </summary>
        private void SetReportLbl()
        {
            // The / in the format string is the current culture's date separator, so the heading
            // may show a different separator on systems set up differently.
            ReportLbl = $"Daily Infraction Report - {TodaysDate:MM/dd/yyyy}";

            // clear the existing logs
            TodaysLogs.Clear();

            // search for logs for the selected date (if available)
            List<DriverLog> logList = dbContext.Logs.Where(l => l.LogDate.Date == TodaysDate.Date).ToList();

            // Saved logs take precedence. Default rows are built only when the date has no saved
            // log at all, so a single saved row hides the default rows for every other truck.
            if (logList.Count > 0)
            {
                foreach (DriverLog log in logList)
                {
                    TodaysLogs.Add(log);
                }
            }
            else
            {
                // set up the default logs
                foreach (var truck in TruckList.Where(t => t.IsDefaultTruck))
                {
                    // Default rows carry only a truck and the date. The driver is chosen in the
                    // window, and the rows stay unsaved until submit.
                    TodaysLogs.Add(new()
                    {
                        Truck = truck,
                        LogDate = TodaysDate
                    });
                }
            }
        }

        private readonly ICommand exitCommand;

        public ICommand ExitCommand => exitCommand;

        public void Exit(object parameter)
        {
            // Ends the process at once with code 0; nothing in TodaysLogs is saved first.
            Environment.Exit(0);
        }

        private readonly ICommand editConfigCommand;

        public ICommand EditConfigCommand => editConfigCommand;

        public void EditConfig(object parameter)
        {
            // Unlike the About and release-notes windows, this dialog gets no Owner. Settings
            // changed there are not reread by this view model, which reads them only in its
            // constructor.
            var configView = new UserSettingsView();
            configView.ShowDialog();
        }

        #region About
        private readonly ICommand aboutButtonCommand;

        public ICommand AboutButtonCommand => aboutButtonCommand;

        /// <summary>
        /// Creates and shows the about view.
        /// </summary>
        /// <param name="parameter"></param>
        private void ViewAbout(object parameter)
        {
            // Owned by the main window so it stays above it; ShowDialog blocks until the user
            // closes it.
            var aboutView = new AboutView
            {
                Owner = Application.Current.MainWindow
            };

            aboutView.ShowDialog();
        }
        #endregion

        private readonly ICommand releaseNotesCommand;

        public ICommand ReleaseNotesCommand => releaseNotesCommand;

        /// <summary>
        /// Creates and shows the release notes view.
        /// </summary>
        /// <param name="parameter"></param>
        private void ViewReleaseNotes(object parameter)
        {
            var releaseView = new ReleaseNotesView()
            {
                Owner = Application.Current.MainWindow
            };

            releaseView.ShowDialog();
        }

        #region Driver Commands
        private readonly ICommand editDriverCommand;
        
        public ICommand EditDriverCommand => editDriverCommand;

        private void EditDriver(object parameter)
        {
            // With no row chosen the parameter is null and nothing happens.
            if (parameter == null)
            {
                return;
            }

            var driver = parameter as Driver;

            var driverDialog = new DriverEditDialogView(driver)
            {
                Title = "Editing Driver",
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            driverDialog.ShowDialog();

            // DialogResult is null or false when the dialog closes without confirmation, and
            // nothing is saved then.
            if (driverDialog.DialogResult == true)
            {
                var updatedDriver = driverDialog.Driver;

                if (updatedDriver == null)
                {
                    return;
                }

                // Update marks every property of the returned driver as modified, so SaveChanges
                // writes all its columns.
                dbContext.Drivers.Update(updatedDriver);
                dbContext.SaveChanges();
            }
        }

        private readonly ICommand deleteDriverCommand;

        public ICommand DeleteDriverCommand => deleteDriverCommand;

        private async Task DeleteDriverAsync(object parameter)
        {
            if (parameter == null)
            {
                return;
            }

            var driver = parameter as Driver;
            // The database row is removed only after a Yes answer; any other answer leaves
            // everything as it was.
            var onConfirm = MessageBox.Show("Are you sure you want to delete this driver? This cannot be undone.", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (onConfirm == MessageBoxResult.Yes)
            {
                dbContext.Drivers.Remove(driver);
                await dbContext.SaveChangesAsync();
                DriverList.Remove(driver);
                // The driver is removed from the database first and from the list second.
                // TodaysLogs is then rebuilt from the database for the current date, which also
                // drops any unsaved rows.
                SetReportLbl();
            }
        }

        private readonly ICommand newDriverCommand;
        
        public ICommand NewDriverCommand => newDriverCommand;

        private void NewDriver(object parameter)
        {
            var driverDialog = new DriverEditDialogView()
            {
                Title = "Adding New Driver",
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            driverDialog.ShowDialog();

            // Only a confirmed dialog with a non-null Driver reaches the insert, and the new
            // driver appears in DriverList as soon as it is added.
            if (driverDialog.DialogResult == true)
            {
                var newDriver = driverDialog.Driver;

                if (newDriver == null)
                {
                    return;
                }

                dbContext.Drivers.Add(newDriver);
                DriverList.Add(newDriver);
                dbContext.SaveChanges();
            }
        }
        #endregion

        #region Truck Commands
        private readonly ICommand editTruckCommand;

        public ICommand EditTruckCommand => editTruckCommand;

        private void EditTruck(object parameter)
        {
            if (parameter == null)
            {
                return;
            }

            var truck = parameter as Truck;

            var truckDialog = new TruckEditDialogView(truck)
            {
                Title = "Editing Truck",
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            truckDialog.ShowDialog();

            if (truckDialog.DialogResult == true)
            {
                var updatedTruck = truckDialog.Truck;

                if (updatedTruck == null)
                {
                    return;
                }

                // The truck is saved first, and the list below is then reread from the database,
                // so it reflects the stored values.
                dbContext.Trucks.Update(updatedTruck);
                dbContext.SaveChanges();
                // Replaces the collection, so the window is told to bind to the new one.
                TruckList = new((from t in dbContext.Trucks select t).ToList());
                NotifyPropertyChanged(nameof(TruckList));
            }
        }

        private readonly ICommand newTruckCommand;
        
        public ICommand NewTruckCommand => newTruckCommand;

        private void NewTruck(object parameter)
        {
            var truckDialog = new TruckEditDialogView()
            {
                Title = "Adding New Truck",
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            truckDialog.ShowDialog();

            // Same flow as adding a driver: a confirmed dialog with a non-null Truck is added to
            // the context and to TruckList, then saved.
            if (truckDialog.DialogResult == true)
            {
                var newTruck = truckDialog.Truck;

                if (newTruck == null)
                {
                    return;
                }

                dbContext.Trucks.Add(newTruck);
                TruckList.Add(newTruck);
                dbContext.SaveChanges();
            }
        }

        private readonly ICommand deleteTruckCommand;

        public ICommand DeleteTruckCommand => deleteTruckCommand;

        private async Task DeleteTruckAsync(object parameter)
        {
            if (parameter == null)
            {
                return;
            }

            var truck = parameter as Truck;
            var onConfirm = MessageBox.Show("Are you sure you want to delete this truck? This cannot be undone.", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (onConfirm == MessageBoxResult.Yes)
            {
                dbContext.Trucks.Remove(truck);
                await dbContext.SaveChangesAsync();
                TruckList.Remove(truck);
                // Rebuilding TodaysLogs matters here because default rows are built from
                // TruckList, which no longer holds this truck.
                SetReportLbl();
            }
        }
        #endregion

        /// <summary>
        /// Backing field for DeleteItemCommand, assigned in the constructor with CanDeleteItem as
        /// its enable check.
        /// </summary>
        private ICommand deleteItemCommand;

        private readonly ICommand addNewReportItemCommand;
        
        public ICommand AddNewReportItemCommand => addNewReportItemCommand;

        private void AddNewReportItem(object parameter)
        {
            // The new row has the current date but no driver or truck, so submit skips it until
            // both have been chosen from saved records.
            TodaysLogs.Add(new()
            {
                LogDate = TodaysDate,
            });
        }

        private readonly ICommand submitTodaysReportCommand;
        
        public ICommand SubmitTodaysReportCommand => submitTodaysReportCommand;

        /// <summary>
        /// Rows without a saved driver and truck are skipped and stay unsaved with no message.
        /// </summary>
        private async Task SubmitTodaysReport(object parameter)
        {
            // Rows are processed in list order. Changes are only staged in the context and are
            // written together by the single SaveChangesAsync call at the end.
            foreach (var log in TodaysLogs)
            {
                // The default rows above start without a driver, and manual rows without either.
                if (log.Driver?.DriverId > 0 && log.Truck?.TruckId > 0)
                {
                    // A nonzero DriverLogId means the row came from the database. Its stored copy
                    // is fetched by key, and every editable field is copied onto it; FirstAsync
                    // throws if that row no longer exists.
                    if (log.DriverLogId != 0)
                    {
                        var existingLog = await dbContext.Logs.FirstAsync(l => l.DriverLogId == log.DriverLogId);

                        existingLog.DriverId = log.DriverId;
                        existingLog.TruckId = log.TruckId;
                        existingLog.DVIR = log.DVIR;
                        // Completion flags are derived here, not read. Only the answer NO counts
                        // as incomplete, so YES, OUT, AM and N/A all set the flag to true.
                        existingLog.IsDvirComplete = log.DVIR != "NO";
                        existingLog.SpotCheck = log.SpotCheck;
                        existingLog.IsSpotCheckComplete = log.SpotCheck != "NO";
                        existingLog.EqInsp = log.EqInsp;
                        existingLog.IsEqInspComplete = log.EqInsp != "NO";
                        existingLog.Shl = log.Shl;
                        // SHL also counts WRONG as incomplete. For example, WRONG gives false,
                        // while AM gives true.
                        existingLog.IsShlComplete = log.Shl != "NO" && log.Shl != "WRONG";
                        existingLog.IsTruckClean = log.IsTruckClean;
                        existingLog.AreSuppliesRemoved = log.AreSuppliesRemoved;
                        existingLog.IsTruckEqOrganized = log.IsTruckEqOrganized;
                        existingLog.IsCabClean = log.IsCabClean;
                        existingLog.IsKeyReturned = log.IsKeyReturned;
                        existingLog.AreWindowsUp = log.AreWindowsUp;
                        existingLog.IsEBrakeEngaged = log.IsEBrakeEngaged;
                        existingLog.AreChocksOut = log.AreChocksOut;
                        dbContext.Logs.Update(existingLog);
                    }
                    else
                    {
                        // New rows only ever have flags cleared. A NO answer, or WRONG for SHL,
                        // sets the flag to false; any other answer leaves the flag at the value
                        // the row already held, unlike the update path above, which recomputes it.
                        if (log.DVIR == "NO")
                        {
                            log.IsDvirComplete = false;
                        }

                        if (log.EqInsp == "NO")
                        {
                            log.IsEqInspComplete = false;
                        }

                        if (log.SpotCheck == "NO")
                        {
                            log.IsSpotCheckComplete = false;
                        }

                        if (log.Shl == "WRONG" || log.Shl == "NO")
                        {
                            log.IsShlComplete = false;
                        }

                        // Each new log gets a task row of its own.
                        log.Task ??= new();
                        dbContext.Logs.Add(log);
                    }
                }
            }

            // The count includes the task rows added along with new logs. A count of zero means
            // nothing was written, and then no message appears.
            if (await dbContext.SaveChangesAsync() > 0)
            {
                MessageBox.Show("Reports saved!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// True when any truck appears on more than one row. Grouping uses Truck's own equality,
        /// and rows without a truck fall into one null group, so two such rows also count as
        /// duplicates.
        /// </summary>
        private bool ReportHasDuplicates()
        {
            return TodaysLogs.GroupBy(d => d.Truck)
                             .Where(t => t.Count() > 1)
                             .Select(k => k.Key)
                             .Any();
        }

        private bool CanSubmitTodaysReport(object parameter)
        {
            return TodaysLogs.Count > 0;
        }

        public ICommand DeleteItemCommand => deleteItemCommand;

        /// <summary>
        /// Saved rows are deleted from the database before they leave the list; rows never
        /// submitted are only removed from TodaysLogs.
        /// </summary>
        private async void DeleteItem(object parameter)
        {
            if (SelectedLog == null)
            {
                return;
            }

            if (SelectedLog.DriverLogId > 0)
            {
                // Fetches the tracked entity by key; FirstAsync throws if the row is already gone.
                var logToDelete = await dbContext.Logs.FirstAsync(l => l.DriverLogId == SelectedLog.DriverLogId);

                dbContext.Remove(logToDelete);
                await dbContext.SaveChangesAsync();
            }
            
            TodaysLogs.Remove(SelectedLog);
        }

        private bool CanDeleteItem(object parameter)
        {
            return SelectedLog != null;
        }

        private readonly ICommand selectLogCommand;

        public ICommand SelectLogCommand => selectLogCommand;

        /// <summary>
        /// Anything that is not a DriverLog, null included, clears the selection and so leaves
        /// CanDeleteItem false.
        /// </summary>
        private void SelectLog(object parameter)
        {
            if (parameter == null)
            {
                SelectedLog = null;
                return;
            }

            if (parameter is not DriverLog)
            {
                SelectedLog = null;
                return;
            }
            
            SelectedLog = parameter as DriverLog;
        }

        private readonly ICommand nextItemCommand;
        
        public ICommand NextItemCommand => nextItemCommand;

        /// <summary>
        /// Moves keyboard focus on from the element given, as Tab would.
        /// </summary>
        private static void GoToNextItem(object parameter)
        {
            (parameter as UIElement)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        private readonly ICommand firstChildCommand;

        public ICommand FirstChildCommand => firstChildCommand;

        private static void GetFirstChild(object parameter)
        {
            var listViewItem = parameter as ListViewItem;

            if (listViewItem == null)
            {
                return;
            }

            // The item's first visual child is focused only if it is a ComboBox. Items with no
            // children, or with some other first child, are left as they are.
            if (VisualTreeHelper.GetChildrenCount(listViewItem) > 0)
            {
                if (VisualTreeHelper.GetChild(listViewItem, 0) is ComboBox comboBox)
                {
                    comboBox.Focus();
                }
            }
        }

        private readonly ICommand moveDateForwardCommand;

        public ICommand MoveDateForwardCommand => moveDateForwardCommand;

        private void MoveDateForward(object parameter)
        {
            // Going through the TodaysDate setter reloads the rows for the new day; AddDays keeps
            // the time of day.
            TodaysDate = TodaysDate.AddDays(1);
        }

        private readonly ICommand moveDateBackwardCommand;

        public ICommand MoveDateBackwardCommand => moveDateBackwardCommand;

        private void MoveDateBackward(object parameter)
        {
            // Same reload as moving forward, but one day back.
            TodaysDate = TodaysDate.AddDays(-1);
        }
    }
}
