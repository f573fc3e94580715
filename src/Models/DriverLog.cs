/*
 * Records one day's log for a driver, truck and task, holding a checklist of inspection and
 * end-of-shift results. Each inspection pairs a text value with a completion flag. All flags
 * default to true, so a new log counts as fully compliant until a flag is cleared. The fleet
 * report counts missed checks from these flags, not from the text values.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace InfractionTracker.Models;

public class DriverLog
{
    [Key]
    public int DriverLogId { get; set; }
    public int DriverId { get; set; }
    public int TruckId { get; set; }
    public int TaskId { get; set; }
    /// <summary>
    /// Navigation properties start unset, so a log added with only its ids keeps pointing at the
    /// rows those ids name instead of making EF Core insert empty ones.
    /// </summary>
    public Driver Driver { get; set; } = null!;
    public Truck Truck { get; set; } = null!;
    public DriverTask Task { get; set; } = null!;
    /// <summary>
    /// Defaults to local time at creation; the date-range queries compare only its date part.
    /// </summary>
    public DateTime LogDate { get; set; } = DateTime.Now;
    public string Notes { get; set; } = string.Empty;

    public string DVIR { get; set; } = "NO";
    public bool IsDvirComplete { get; set; } = true;
    public string SpotCheck { get; set; } = "NO";
    public bool IsSpotCheckComplete { get; set; } = true;
    public string EqInsp { get; set; } = "NO";
    public bool IsEqInspComplete { get; set; } = true;
    public string Shl { get; set; } = "YES";
    public bool IsShlComplete { get; set; } = true;

    public bool IsTruckClean { get; set; } = true;
    public bool AreSuppliesRemoved { get; set; } = true;
    public bool IsTruckEqOrganized { get; set; } = true;
    public bool IsCabClean { get; set; } = true;
    public bool IsKeyReturned { get; set; } = true;
    public bool AreWindowsUp { get; set; } = true;
    public bool IsEBrakeEngaged { get; set; } = true;
    public bool AreChocksOut { get; set; } = true;
    [NotMapped]
    public int ViolationCount { get; set; }
}
