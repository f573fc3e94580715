/*
 * Provides an Entity Framework Core context over a SQLite file, with queries for logs by date
 * range, drivers by id, and a per-driver fleet report. The settings constructor reads the
 * PrimaryDb connection string and turns it into the file path that OnConfiguring uses. The
 * parameterless constructor leaves ConnectionString and DbPath null.
 */
using Microsoft.EntityFrameworkCore;
using InfractionTracker.Services;

namespace InfractionTracker.Models;

public class ItDbContext : DbContext
{
    public string ConnectionString { get; set; }
    public DbSet<Driver> Drivers { get; set; }
    public DbSet<DriverTask> Tasks { get; set; }
    public DbSet<Truck> Trucks { get; set; }
    public DbSet<DriverLog> Logs { get; set; }

    public string DbPath { get; }
    public ItDbContext()
    {
        
    }

    public ItDbContext(SettingsService settingsService)
    {
        ConnectionString = settingsService.ReadConnectionString("PrimaryDb");
        // The stored connection string is used as the SQLite file path, not as a full connection
        // string; a relative one names a file beside the program, whatever folder it started in.
        DbPath = System.IO.Path.Combine(AppContext.BaseDirectory, ConnectionString);
    }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        => optionsBuilder.UseSqlite($"Data Source={DbPath}");

    public async Task<List<DriverLog>> GetViolationsByDateAsync(DateTime startDate, DateTime endDate)
    {
        // Both ends are inclusive by calendar day because the times are dropped, so equal start
        // and end dates return every log on that day.
        return await Logs.Where(l => l.LogDate.Date >= startDate.Date && l.LogDate.Date <= endDate.Date).ToListAsync().ConfigureAwait(false);
    }

    public async Task<List<Driver>> GetDriversByIdAsync(List<int> idList)
    {
        // Contains is translated to an SQL IN over the ids. Ids with no driver are skipped,
        // duplicates don't repeat rows, and an empty list returns nothing.
        return await Drivers.Where(d => idList.Contains(d.DriverId)).ToListAsync().ConfigureAwait(false);
    }

    public async Task<List<FleetReportItem>> GetFleetReportAsync(DateTime startDate, DateTime endDate)
    {
        // Groups by DriverId only, so drivers with no logs in range get no row. Each count adds 1
        // for every log with that flag false. Example: three logs with one uncleaned truck give
        // TruckCleanCount 1 and TotalCount 3.
        return await Logs.Where(l => l.LogDate.Date >= startDate.Date && l.LogDate.Date <= endDate.Date)
            .GroupBy(l => l.DriverId).Select(g => new FleetReportItem()
            {
                DriverId = g.Key,
                DVIRCount = g.Sum(y => y.IsDvirComplete ? 0 : 1),
                SpotCheckCount = g.Sum(y => y.IsSpotCheckComplete ? 0 : 1),
                EqInspCount = g.Sum(y => y.IsEqInspComplete ? 0 : 1),
                ShlCount = g.Sum(y => y.IsShlComplete ? 0 : 1),
                TruckCleanCount = g.Sum(y => y.IsTruckClean ? 0 : 1),
                SuppliesRemovedCount = g.Sum(y => y.AreSuppliesRemoved ? 0 : 1),
                CabCleanCount = g.Sum(y => y.IsCabClean ? 0 : 1),
                KeyReturnCount = g.Sum(y => y.IsKeyReturned ? 0 : 1),
                WindowsUpCount = g.Sum(y => y.AreWindowsUp ? 0 : 1),
                EBrakeCount = g.Sum(y => y.IsEBrakeEngaged ? 0 : 1),
                ChocksCount = g.Sum(y => y.AreChocksOut ? 0 : 1),
                TotalCount = g.Count()
            }).ToListAsync().ConfigureAwait(false);
    }
}
