/*
 * Drives a fleet report screen that takes a date range and a primary-only flag. ViewReportAsync
 * loads report rows and the drivers they reference, then gives each row a driver name and a
 * completion percentage. PrimaryOnly decides which counts are summed and how large the possible
 * total is. The checkbox commands reapply it to the loaded rows, and PrintReport writes those rows
 * to a PDF.
 */
using InfractionTracker.Commands;
using InfractionTracker.Models;
using InfractionTracker.Reports;
using Microsoft.Win32;
using QuestPDF.Fluent;
using System.Collections.ObjectModel;
using System.Data.SqlTypes;
using System.Windows.Input;

namespace InfractionTracker.ViewModels;

public class FleetReportViewModel : BindableBase
{
    private readonly ItDbContext dbContext;
    private DateTime startDate;
    private DateTime endDate;
    private bool primaryOnly;
    private ICommand viewReportCommand;
    private readonly ICommand primaryCheckedCommand;
    private readonly ICommand primaryUncheckedCommand;
    private readonly ICommand printReportCommand;

    public DateTime StartDate
    {
        get
        {
            return startDate;
        }
        set
        {
            startDate = value;
            NotifyPropertyChanged(nameof(StartDate));
        }
    }

    public DateTime EndDate
    {
        get
        {
            return endDate;
        }
        set
        {
            endDate = value;
            NotifyPropertyChanged(nameof(EndDate));
        }
    }

    public bool PrimaryOnly
    {
        get
        {
            return primaryOnly;
        }
        set
        {
            primaryOnly = value;
            NotifyPropertyChanged(nameof(PrimaryOnly));
        }
    }

    public ObservableCollection<FleetReportItem> FleetReportItems { get; set; }
    public List<Driver> Drivers { get; set; }

    public FleetReportViewModel(ItDbContext dbContext)
    {
        this.dbContext = dbContext;
        viewReportCommand = new RelayCommandAsync(ViewReportAsync, CanRunReport);
        primaryCheckedCommand = new RelayCommand(PrimaryChecked, _ => true);
        primaryUncheckedCommand = new RelayCommand(PrimaryUnchecked, _ => true);
        printReportCommand = new RelayCommand(PrintReport, _ => true);
        FleetReportItems = new ObservableCollection<FleetReportItem>();
        Drivers = new List<Driver>();

        //Set Initial Dates
        var date = DateTime.Now.Date;
        // The default range runs from the first of the current month to today, both at midnight,
        // so on the 17th it covers days 1 to 17.
        StartDate = new DateTime(date.Year, date.Month, 1);
        EndDate = date;
        PrimaryOnly = true;
    }

    public ICommand ViewReportCommand => viewReportCommand;


    private async Task ViewReportAsync(object? parameter)
    {
        // Both lists are cleared before querying, so an empty or null result leaves the screen
        // empty instead of showing the previous run.
        FleetReportItems.Clear();
        Drivers.Clear();

        // Each await resumes on the UI thread, because the bound FleetReportItems collection is
        // filled after it.
        var report = await dbContext.GetFleetReportAsync(StartDate, EndDate);

        if (report == null || !report.Any()) return;

        // Each driver id appears once, ordered by how many report rows it has, most first.
        var driverIds = report.GroupBy(r => r.DriverId).OrderByDescending(d => d.Count()).Select(d => d.Key).ToList();

        if (driverIds == null || !driverIds.Any()) return;

        var drivers = await dbContext.GetDriversByIdAsync(driverIds);

        this.Drivers = drivers;

        foreach (var item in report)
        {
            // Each row takes the FullName of the first loaded driver whose DriverId matches its
            // own.
            item.DriverName = Drivers.Where(d => d.DriverId == item.DriverId).First().FullName;
            CalculatePercentage(item);
            FleetReportItems.Add(item);
        }
    }

    private bool CanRunReport(object? parameter)
    {
        // The command is enabled only when the start date is no earlier than the smallest SQL
        // Server datetime and no later than the end date, ignoring time parts. Equal dates allow a
        // one-day report.
        return StartDate.Date >= SqlDateTime.MinValue.Value.Date && StartDate.Date <= EndDate.Date;
    }

    public ICommand PrimaryCheckedCommand => primaryCheckedCommand;

    /// <summary>
    /// CalculatePercentage reads PrimaryOnly when it runs, so both checkbox commands recompute from
    /// the property's current value, not from which command fired.
    /// </summary>
    public void PrimaryChecked(object? parameter)
    {
        foreach (var item in FleetReportItems)
        {
            CalculatePercentage(item);
        }
    }

    public ICommand PrimaryUncheckedCommand => primaryUncheckedCommand;
    public void PrimaryUnchecked(object? parameter)
    {
        foreach (var item in FleetReportItems)
        {
            CalculatePercentage(item);
        }
    }

    public ICommand PrintReportCommand => printReportCommand;

    private void PrintReport(object? parameter)
    {
        SaveFileDialog saveFileDialog = new SaveFileDialog();

        // The suggested name carries today's date, and DefaultExt adds .pdf when the user types a
        // name without an extension.
        saveFileDialog.FileName = $"FleetReport-{DateTime.Now:yyyy-MM-dd}";
        saveFileDialog.DefaultExt = ".pdf";
        saveFileDialog.Filter = "PDF Documents (*.pdf)|*.pdf";

        bool? result = saveFileDialog.ShowDialog();

        if (result == true)
        {
            string filename = saveFileDialog.FileName;
            // The PDF uses the rows already loaded and the current StartDate, EndDate and
            // PrimaryOnly values, with no new query.
            var report = new FleetReport(FleetReportItems.ToList(), StartDate, EndDate, PrimaryOnly);
            report.GeneratePdf(filename);
        }

    }

    /// <summary>
    /// With PrimaryOnly set, a TotalCount of 5 gives a CalculatedTotal of 20. Counts of 2, 1, 1 and
    /// 0 sum to 4, which is 20 percent, so PercentComplete is 80. With the flag cleared, the same
    /// row's total is 55 and seven more counts are added. The float cast keeps the division
    /// fractional.
    /// </summary>
    private void CalculatePercentage(FleetReportItem item)
    {
        if (PrimaryOnly)
        {
            //Get Total Possible (4 Standard Inspections)
            item.CalculatedTotal = (item.TotalCount) * 4;

            //Calculate Percent (100 - Count / Possible * 100)
            item.PercentComplete = 100 - (((float)item.DVIRCount + item.ShlCount + item.EqInspCount + item.SpotCheckCount) / item.CalculatedTotal * 100);
        }
        else
        {
            //Get Total Possible (11 Inspections)
            item.CalculatedTotal = (item.TotalCount) * 11;

            //Calculate Percent (100 - Count / Possible * 100)
            item.PercentComplete = 100 - (((float)item.DVIRCount + item.SpotCheckCount +
                                           item.EqInspCount + item.ShlCount + item.TruckCleanCount +
                                           item.SuppliesRemovedCount + item.CabCleanCount +
                                           item.KeyReturnCount + item.WindowsUpCount +
                                           item.EBrakeCount + item.ChocksCount) / item.CalculatedTotal * 100);
        }
    }


}
