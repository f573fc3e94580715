/*
 * Backs a driver violation report. ViewReportAsync loads the chosen date range's violation logs
 * into ViolationList and fills Drivers with the drivers who appear in them. SelectDriver then
 * filters that list for one driver into DriverLogs and a single InfractionTotal of missed checks.
 * PrintReport writes the selected driver's data to a PDF chosen through a save dialog. Selection
 * reads what the last report run loaded, and printing needs a filled InfractionTotals. Running the
 * report again clears Drivers and ViolationList but leaves the previous driver's detail until
 * another selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using InfractionTracker.Commands;
using InfractionTracker.Models;
using InfractionTracker.Reports;
using Microsoft.Win32;
using QuestPDF.Fluent;

namespace InfractionTracker.ViewModels
{
    public class ReportViewModel : BindableBase
    {
        private readonly ItDbContext dbContext;
        private DateTime startDate;
        private DateTime endDate;
        /// <summary>
        /// Starts as an empty Driver, so bindings and the print file name have an object before any
        /// selection.
        /// </summary>
        private Driver selectedDriver = new();
        private int totalDays;
        private bool showDetail;
        private readonly ICommand viewReportCommand;
        private readonly ICommand selectDriverCommand;
        private readonly ICommand printReportCommand;

        public DateTime StartDate
        {
            get => startDate;
            set
            {
                startDate = value;
                NotifyPropertyChanged(nameof(StartDate));
            }
        }
        public DateTime EndDate
        {
            get => endDate;
            set
            {
                endDate = value;
                NotifyPropertyChanged(nameof(EndDate));
            }
        }
        public ObservableCollection<Driver> Drivers { get; set; }

        public Driver SelectedDriver
        {
            get => selectedDriver;
            set
            {
                selectedDriver = value;
                NotifyPropertyChanged(nameof(SelectedDriver));
            }
        }
        public int TotalDays
        {
            get => totalDays;
            set
            {
                totalDays = value;
                NotifyPropertyChanged(nameof(TotalDays));
            }
        }
        public bool ShowDetail
        {
            get => showDetail;
            set
            {
                showDetail = value;
                NotifyPropertyChanged(nameof(ShowDetail));
            }
        }
        public ObservableCollection<DriverLog> DriverLogs { get; set; }
        public ObservableCollection<InfractionTotal> InfractionTotals { get; set; }

        /// <summary>
        /// Holds every violation row of the last report run; SelectDriver filters it in memory
        /// instead of querying again.
        /// </summary>
        public List<DriverLog> ViolationList { get; set; }
        public ReportViewModel(ItDbContext dbContext)
        {
            this.dbContext = dbContext;

            viewReportCommand = new RelayCommandAsync(ViewReportAsync, CanRunReport);
            selectDriverCommand = new RelayCommand(SelectDriver, _ => true);
            printReportCommand = new RelayCommand(PrintReport, _ => InfractionTotals.Count > 0);

            Drivers = new ObservableCollection<Driver>();
            DriverLogs = new ObservableCollection<DriverLog>();
            InfractionTotals = new ObservableCollection<InfractionTotal>();
            ViolationList = new List<DriverLog>();

            // With Sunday as day 0, EndDate lands on the latest Sunday (today if it is Sunday) and
            // StartDate on the Monday six days before it. On a Wednesday that is 3 and 9 days
            // back. Both keep the current time of day.
            StartDate = DateTime.Now.AddDays(-(int)DateTime.Now.DayOfWeek - 6);
            EndDate = DateTime.Now.AddDays(-(int)DateTime.Now.DayOfWeek);
        }
        public ICommand ViewReportCommand => viewReportCommand;

        /// <summary>
        /// Returns early, leaving Drivers empty, when the query gives no rows or no matching
        /// drivers come back.
        /// </summary>
        public async Task ViewReportAsync(object parameter)
        {
            Drivers.Clear();
            ViolationList.Clear();

            // Each await resumes on the UI thread, where the bound Drivers collection is filled
            // and where driver selection reads ViolationList.
            var violations = await dbContext.GetViolationsByDateAsync(StartDate, EndDate);
            if (violations == null || !violations.Any()) return;

            ViolationList.AddRange(violations);

            // Driver ids are ordered by how many violation rows each has, most first; Drivers is
            // filled in that order, whatever order GetDriversByIdAsync returns them in.
            var driverIds = violations
                .GroupBy(v => v.DriverId)
                .OrderByDescending(d => d.Count())
                .Select(d => d.Key)
                .ToList();

            if (driverIds == null || !driverIds.Any()) return;

            var driverlist = await dbContext.GetDriversByIdAsync(driverIds);
            if (driverlist == null || !driverlist.Any()) return;

            // IndexOf gives each driver its rank in driverIds; for example, ids [7, 3] put driver
            // 7 first even if it comes back second.
            foreach (var driver in driverlist.OrderBy(d => driverIds.IndexOf(d.DriverId)))
            {
                Drivers.Add(driver);
            }
        }
        public bool CanRunReport(object parameter)
        {
            // The start must not precede the smallest value SqlDateTime can hold and must not be
            // after the end. Only the date parts are compared, so a same-day range passes whatever
            // its times.
            return StartDate.Date >= SqlDateTime.MinValue.Value.Date && StartDate.Date <= EndDate.Date;
        }
        public ICommand SelectDriverCommand => selectDriverCommand;
        /// <summary>
        /// The command parameter is the chosen driver. Null or a non-Driver hides the detail, and
        /// the lists have already been cleared by then.
        /// </summary>
        private void SelectDriver(object parameter)
        {
            DriverLogs.Clear();
            InfractionTotals.Clear();

            if (parameter == null)
            {
                ShowDetail = false;
                return;
            }

            if (parameter is not Driver)
            {
                ShowDetail = false;
                return;
            }

            SelectedDriver = (Driver)parameter;

            // driverLogs is a deferred query, so the loop below and each count in the totals run
            // the filter over ViolationList again.
            var driverLogs = ViolationList.Where(v => v.DriverId == SelectedDriver.DriverId).OrderBy(v => v.LogDate);

            foreach (var driverLog in driverLogs)
            {
                DriverLogs.Add(driverLog);
            }

            // TotalDays is the driver's number of rows in ViolationList, the same count that
            // DriverLogs now holds.
            TotalDays = ViolationList.Count(v => v.DriverId == SelectedDriver.DriverId);

            // Each field counts the driver's rows where that check is not complete, so one row can
            // add to several fields; a row missing both DVIR and SHL adds 1 to each.
            InfractionTotals.Add(new InfractionTotal
            {
                DVIR = driverLogs.Count(i => !i.IsDvirComplete),
                EqInsp = driverLogs.Count(i => !i.IsEqInspComplete),
                SpotCheck = driverLogs.Count(i => !i.IsSpotCheckComplete),
                Shl = driverLogs.Count(i => !i.IsShlComplete)
            });

            // Set last, after DriverLogs, TotalDays and the totals are filled.
            ShowDetail = true;
        }
        public ICommand PrintReportCommand => printReportCommand;
        /// <summary>
        /// Takes the first InfractionTotals entry, so the command is enabled only once a driver is
        /// selected and that list is filled.
        /// </summary>
        private void PrintReport(object parameter)
        {
            // The suggested name is the driver's last name, a hyphen and today's date as
            // yyyy-MM-dd; the .pdf extension comes from DefaultExt.
            SaveFileDialog saveFileDialog = new()
            {
                FileName = $@"{SelectedDriver.LastName}-{DateTime.Now:yyyy-MM-dd}",
                DefaultExt = ".pdf",
                Filter = "PDF Documents (*.pdf)|*.pdf"
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                var fileName = saveFileDialog.FileName;

                // The report gets a list copy of DriverLogs, the single total, the date range and
                // TotalDays, then QuestPDF writes the file at the chosen path.
                new DriverInfractionReport(
                        SelectedDriver,
                        DriverLogs.ToList(),
                        InfractionTotals.First(),
                        StartDate,
                        EndDate,
                        TotalDays)
                    .GeneratePdf(fileName);
            }
        }
    }
}
