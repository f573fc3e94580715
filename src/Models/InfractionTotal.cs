/*
 * Holds totals for each check over TotalDays, with a completion percentage. The Any flags report
 * whether the four text-valued checks counted above zero.
 */
using System.ComponentModel.DataAnnotations;

namespace InfractionTracker.Models;

public class InfractionTotal
{
    public int TotalDays { get; set; }
    public int DVIR { get; set; }
    public int EqInsp { get; set; }
    public int SpotCheck { get; set; }
    public int Shl { get; set; }
    public int TruckClean { get; set; }
    public int SuppliesRemoved { get; set; }
    public int CabClean { get; set; }
    public int KeyReturned { get; set; }
    public int WindowsUp { get; set; }
    public int EBrakeEngaged { get; set; }
    public int AreChocksOut { get; set; }
    public double PercentComplete { get; set; }
    public bool AnyDVIR => DVIR > 0;
    public bool AnyEqInsp => EqInsp > 0;
    public bool AnySpotCheck => SpotCheck > 0;
    public bool AnyShl => Shl > 0;
}
