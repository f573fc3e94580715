/*
 * Holds one driver's row in the fleet report: counts of logs where each check was missed, out of
 * TotalCount logs, plus a percentage that sets two failure bands. GetFleetReportAsync leaves
 * DriverName, CalculatedTotal and PercentComplete at their defaults.
 */
using System.ComponentModel.DataAnnotations;

namespace InfractionTracker.Models;

public class FleetReportItem
{
    public int DriverId { get; set; }
    public string DriverName { get; set; } = string.Empty;
    public int DVIRCount { get; set; }
    public int SpotCheckCount { get; set; }
    public int EqInspCount { get; set; }
    public int ShlCount { get; set; }
    public int TruckCleanCount { get; set; }
    public int SuppliesRemovedCount { get; set; }
    public int CabCleanCount { get; set; }
    public int KeyReturnCount { get; set; }
    public int WindowsUpCount { get; set; }
    public int EBrakeCount { get; set; }
    public int ChocksCount { get; set; }
    public int TotalCount { get; set; }
    public int CalculatedTotal { get; set; }
    public float PercentComplete { get; set; }
    /// <summary>
    /// Below 90 but at least 75 is failing, and below 75 only IsReallyFailing holds. At the default
    /// 0 a row reads as really failing.
    /// </summary>
    public bool IsFailing => (PercentComplete < 90 && PercentComplete >= 75);
    public bool IsReallyFailing => PercentComplete < 75;
}
