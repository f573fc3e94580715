/*
 * Drives the fleet and per-driver report view models against a fresh migrated database. The tests
 * cover counts of missed checks within a date range, and the percent complete over 4 primary
 * checks a day or over all 11. They also cover the failing flags, the order of drivers by number
 * of logs, selecting a driver's detail and the print guard that depends on it, and how the date
 * filter widens to whole days.
 */
using InfractionTracker.Commands;
using InfractionTracker.Models;
using InfractionTracker.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace InfractionTracker.Tests;

public class ReportTests
{
    private static readonly DateTime Day = new(2026, 3, 10);

    [Fact]
    public async Task FleetReportCountsMissesAndRecomputesWhenPrimaryOnlyChanges()
    {
        var db = TestDatabase.Create();
        var amy = db.AddDriver("Adams", "Amy");
        var bob = db.AddDriver("Baker", "Bob");
        db.AddLog(amy, Day, l => { l.IsDvirComplete = false; l.IsTruckClean = false; });
        db.AddLog(amy, Day.AddDays(1));
        db.AddLog(bob, Day.AddDays(2), l => { l.IsShlComplete = false; l.IsSpotCheckComplete = false; });
        // Bob's log on Day+5 falls outside the Day..Day+2 range below, so his total stays at 1 and
        // his DVIR miss is not counted.
        db.AddLog(bob, Day.AddDays(5), l => l.IsDvirComplete = false);

        var viewModel = new FleetReportViewModel(db) { StartDate = Day, EndDate = Day.AddDays(2) };
        // The command is cast so its work can be awaited, making sure the rows are filled before
        // they are read.
        await ((RelayCommandAsync)viewModel.ViewReportCommand).ExecuteAsync(null);

        var rows = viewModel.FleetReportItems.ToDictionary(i => i.DriverName);
        Assert.Equal(["Adams, Amy", "Baker, Bob"], rows.Keys.Order());
        Assert.Equal((2, 1, 1), (rows["Adams, Amy"].TotalCount, rows["Adams, Amy"].DVIRCount, rows["Adams, Amy"].TruckCleanCount));
        Assert.Equal((1, 0, 1, 1), (rows["Baker, Bob"].TotalCount, rows["Baker, Bob"].DVIRCount, rows["Baker, Bob"].ShlCount, rows["Baker, Bob"].SpotCheckCount));
        // Primary checks only: 4 a day.
        Assert.Equal(87.5f, rows["Adams, Amy"].PercentComplete);
        Assert.True(rows["Adams, Amy"].IsFailing);
        Assert.Equal(50f, rows["Baker, Bob"].PercentComplete);
        Assert.True(rows["Baker, Bob"].IsReallyFailing);

        // All eleven checks a day.
        viewModel.PrimaryOnly = false;
        // The rows dictionary still holds the item objects read before this call, so the command
        // must recompute those same objects.
        viewModel.PrimaryUncheckedCommand.Execute(null);
        // Eleven checks on each of Amy's 2 days make 22.
        Assert.Equal(22, rows["Adams, Amy"].CalculatedTotal);
        // Amy has 2 misses out of 22, giving about 90.9, which is no longer failing; Bob has 2 out
        // of 11, giving about 81.8, which still fails.
        Assert.Equal(100 - 2f / 22 * 100, rows["Adams, Amy"].PercentComplete, 3);
        Assert.False(rows["Adams, Amy"].IsFailing);
        Assert.Equal(100 - 2f / 11 * 100, rows["Baker, Bob"].PercentComplete, 3);
        Assert.True(rows["Baker, Bob"].IsFailing);
    }

    [Fact]
    public async Task DriverReportListsMostLoggedDriverFirstAndShowsTheSelectedDriversDetail()
    {
        var db = TestDatabase.Create();
        var amy = db.AddDriver("Adams", "Amy");
        var bob = db.AddDriver("Baker", "Bob");
        db.AddLog(amy, Day);
        db.AddLog(bob, Day.AddDays(2), l => l.IsShlComplete = false);
        db.AddLog(bob, Day, l => { l.IsDvirComplete = false; l.IsShlComplete = false; });

        var viewModel = new ReportViewModel(db) { StartDate = Day, EndDate = Day.AddDays(6) };
        await ((RelayCommandAsync)viewModel.ViewReportCommand).ExecuteAsync(null);
        // Bob has two logs and Amy one, so Bob comes first.
        Assert.Equal(["Baker, Bob", "Adams, Amy"], viewModel.Drivers.Select(d => d.FullName));

        // Printing needs a selected driver's totals.
        Assert.False(viewModel.PrintReportCommand.CanExecute(null));
        // Drivers[0] is Bob, by the order checked above.
        viewModel.SelectDriverCommand.Execute(viewModel.Drivers[0]);
        Assert.True(viewModel.PrintReportCommand.CanExecute(null));
        Assert.True(viewModel.ShowDetail);
        Assert.Same(bob, viewModel.SelectedDriver);
        Assert.Equal(2, viewModel.TotalDays);
        // The logs come back in date order, although the Day log was added after the Day+2 one.
        Assert.Equal([Day, Day.AddDays(2)], viewModel.DriverLogs.Select(l => l.LogDate));
        var totals = Assert.Single(viewModel.InfractionTotals);
        // Both of Bob's logs missed SHL, but only one missed DVIR.
        Assert.Equal((1, 2, 0, 0), (totals.DVIR, totals.Shl, totals.EqInsp, totals.SpotCheck));

        // An argument that is not a Driver clears the selection's detail.
        viewModel.SelectDriverCommand.Execute("not a driver");
        Assert.False(viewModel.ShowDetail);
        Assert.Empty(viewModel.DriverLogs);
        Assert.Empty(viewModel.InfractionTotals);
    }

    [Fact]
    public async Task DateRangeTakesWholeDaysAtBothEndsAndStartMustNotFollowEnd()
    {
        var db = TestDatabase.Create();
        var amy = db.AddDriver("Adams", "Amy");
        foreach (var time in new[] { Day.AddMinutes(-1), Day, Day.AddDays(2).AddHours(23.99), Day.AddDays(3) })
        {
            db.AddLog(amy, time);
        }

        // A start at noon and an end at midnight: the test expects the start to be taken back to
        // the start of its day and the end carried to the end of its day. So it keeps the Day log
        // and the Day+2 log at 23:59:24, and leaves out the log one minute before Day and the one
        // on Day+3.
        var logs = await db.GetViolationsByDateAsync(Day.AddHours(12), Day.AddDays(2));
        Assert.Equal([Day, Day.AddDays(2).AddHours(23.99)], logs.Select(l => l.LogDate).Order());

        var viewModel = new ReportViewModel(db) { StartDate = Day.AddDays(1), EndDate = Day };
        // A start date later than the end date disables the command.
        Assert.False(viewModel.ViewReportCommand.CanExecute(null));
    }

    [Fact]
    public void MigrationCreatesTheSchemaOnAnEmptyFile()
    {
        var db = TestDatabase.Create();
        // The schema comes from a single migration.
        Assert.Single(db.Database.GetAppliedMigrations());
        Assert.Empty(db.Database.GetPendingMigrations());
        Assert.Empty(db.Logs);
    }
}
