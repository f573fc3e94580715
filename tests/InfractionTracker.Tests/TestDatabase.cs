using System.Configuration;
using InfractionTracker.Models;
using InfractionTracker.Services;
using Microsoft.EntityFrameworkCore;

// The tests share one configuration file and the process's current directory.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace InfractionTracker.Tests;

/// <summary>
/// Gives each test a new SQLite file, reached the way the program reaches it: PrimaryDb in the
/// configuration that SettingsService reads, then ItDbContext and Database.Migrate().
/// </summary>
internal static class TestDatabase
{
    private static readonly string configFile = Path.Combine(Path.GetTempPath(), $"it-{Guid.NewGuid():N}.config");

    static TestDatabase()
    {
        AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", configFile);
    }

    public static ItDbContext Create()
    {
        var context = Open(Path.Combine(Path.GetTempPath(), $"it-{Guid.NewGuid():N}.db"));
        context.Database.Migrate();
        return context;
    }

    /// <summary>
    /// Points PrimaryDb at dbFile and opens a context on it, not yet migrated.
    /// </summary>
    public static ItDbContext Open(string dbFile)
    {
        File.WriteAllText(configFile, $"<configuration><connectionStrings><add name=\"PrimaryDb\" connectionString=\"{dbFile}\" /></connectionStrings></configuration>");
        ConfigurationManager.RefreshSection("connectionStrings");
        return new ItDbContext(new SettingsService());
    }

    public static Driver AddDriver(this ItDbContext context, string last, string first, bool active = true)
    {
        var driver = new Driver { LastName = last, FirstName = first, IsActive = active };
        context.Drivers.Add(driver);
        context.SaveChanges();
        return driver;
    }

    /// <summary>
    /// Saves one log on the given day, with a task of its own as the daily report gives it; change
    /// clears the checks that were missed.
    /// </summary>
    public static void AddLog(this ItDbContext context, Driver driver, DateTime date, Action<DriverLog>? change = null)
    {
        var log = new DriverLog { Driver = driver, Truck = context.Trucks.FirstOrDefault() ?? new Truck { TruckNumber = "101" }, Task = new(), LogDate = date };
        change?.Invoke(log);
        context.Logs.Add(log);
        context.SaveChanges();
    }
}
