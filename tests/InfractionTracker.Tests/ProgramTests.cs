/*
 * Checks program-level behaviour: that the database shipped with the build opens and migrates,
 * that a log added by ids creates no new related rows, and how Driver derives its MVR due date and
 * day counts. It also covers the driver picker's active/inactive split, DriverService adding and
 * listing drivers, release notes read from the program folder, and the fallback for an unknown
 * connection string. Most tests get a new migrated SQLite file from TestDatabase.
 */
using System.Configuration;
using InfractionTracker.Models;
using InfractionTracker.Services;
using InfractionTracker.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace InfractionTracker.Tests;

public class ProgramTests
{
    [Fact]
    public void FirstStartConnectsToTheShippedDatabaseAndMigratesIt()
    {
        // The program's own output folder, where it runs: this test's output with src in place of
        // the test project's folder.
        var programFolder = AppContext.BaseDirectory.Replace(Path.Combine("tests", "InfractionTracker.Tests"), "src");
        // The program's configuration is read from its own output folder through a file map, not
        // from the test process's configuration file.
        var file = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(programFolder, "InfractionTracker.dll.config") };
        var config = ConfigurationManager.OpenMappedExeConfiguration(file, ConfigurationUserLevel.None);
        // The connection string is joined to the program folder, so a relative path in the shipped
        // configuration resolves beside the program.
        var shipped = Path.Combine(programFolder, config.ConnectionStrings.ConnectionStrings["PrimaryDb"].ConnectionString);

        // A copy is migrated, so the program's own file stays as the build left it; File.Copy
        // throws when the build shipped none.
        var copy = Path.Combine(Directory.CreateTempSubdirectory().FullName, Path.GetFileName(shipped));
        File.Copy(shipped, copy);
        // Open points PrimaryDb at the copy without migrating, so CanConnect tests the file
        // exactly as shipped.
        var db = TestDatabase.Open(copy);
        Assert.True(db.Database.CanConnect());
        db.Database.Migrate();
        Assert.Empty(db.Database.GetPendingMigrations());
        Assert.Empty(db.Drivers);
    }

    [Fact]
    public void ALogAddedByIdsKeepsPointingAtTheRowsTheyName()
    {
        var db = TestDatabase.Create();
        db.AddLog(db.AddDriver("Adams", "Amy"), DateTime.Today);
        var saved = db.Logs.Single();

        // The new log sets only foreign key ids, with no navigation objects; the next assertion
        // shows no extra driver, truck or task rows come of it.
        db.Logs.Add(new DriverLog { DriverId = saved.DriverId, TruckId = saved.TruckId, TaskId = saved.TaskId });
        db.SaveChanges();

        Assert.Equal((1, 1, 1), (db.Drivers.Count(), db.Trucks.Count(), db.Tasks.Count()));
        Assert.All(db.Logs, l => Assert.Equal((saved.DriverId, saved.TruckId, saved.TaskId), (l.DriverId, l.TruckId, l.TaskId)));
    }

    [Fact]
    public void MvrReportDateSetsTheNextDueDateAndDayCountsFollowTheDates()
    {
        var driver = new Driver { MvrReportDate = new DateTime(2023, 3, 1) };
        // The expected due date falls one day short of a year after the report date: 2023-03-01
        // gives 2024-02-29.
        Assert.Equal(new DateTime(2024, 2, 29), driver.NextMvrDueDate);

        // Clearing the report date must leave the due date already set in place.
        driver.MvrReportDate = null;
        Assert.Equal(new DateTime(2024, 2, 29), driver.NextMvrDueDate);

        driver.NextMvrDueDate = DateTime.Today.AddDays(30);
        driver.DriversLicenseExpiration = DateTime.Today.AddDays(-1);
        // The day counts are strings; the DOT date, never set here, reads "0".
        Assert.Equal(("30", "-1", "0"), (driver.DaysToMvrExpiration, driver.DaysToDlExpiration, driver.DaysToDotExpiration));
    }

    [Fact]
    public void DriverPickerSplitsDriversByIsActive()
    {
        var db = TestDatabase.Create();
        db.AddDriver("Adams", "Amy");
        db.AddDriver("Baker", "Bob", active: false);

        var viewModel = new DriverPickerViewModel(db);
        Assert.Equal("Adams, Amy", Assert.Single(viewModel.ActiveDrivers).FullName);
        Assert.Equal("Baker, Bob", Assert.Single(viewModel.InactiveDrivers).FullName);
    }

    [Fact]
    public async Task DriverServiceAddsAndListsDrivers()
    {
        var service = new DriverService(TestDatabase.Create());
        service.AddDriver(new Driver { LastName = "Adams", FirstName = "Amy" });
        await service.AddDriverAsync(new Driver { LastName = "Baker", FirstName = "Bob" });

        // Order is applied because the test does not depend on the order in which the service
        // returns drivers.
        Assert.Equal(["Adams, Amy", "Baker, Bob"], service.GetAllDrivers().Select(d => d.FullName).Order());
    }

    [Fact]
    public void ReleaseNotesAreReadFromTheFileBesideTheProgram()
    {
        // The current directory belongs to the whole process, so it is saved here and restored in
        // finally.
        var start = Directory.GetCurrentDirectory();
        var file = Path.Combine(AppContext.BaseDirectory, "release-notes.txt");
        try
        {
            // Started from another folder, as from a shortcut.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            var notes = new ReleaseNotesViewModel();
            Assert.Equal(File.ReadAllText(file), notes.ReleaseNotes);
            Assert.StartsWith("Release Notes - v", notes.Version);

            // With the file moved away, a new view model must fall back to the error text.
            File.Move(file, file + ".moved");
            Assert.Equal("Could not read release notes!", new ReleaseNotesViewModel().ReleaseNotes);
        }
        finally
        {
            Directory.SetCurrentDirectory(start);
            // Moving the file back in finally restores it even when an assertion above fails.
            if (File.Exists(file + ".moved")) File.Move(file + ".moved", file);
        }
    }

    [Fact]
    public void MissingConnectionStringReadsNotFound()
    {
        // Create is called first so the configuration file that TestDatabase writes is the one
        // SettingsService reads; that file holds only PrimaryDb.
        TestDatabase.Create();
        Assert.Equal("Not Found", new SettingsService().ReadConnectionString("NoSuchDb"));
    }
}
