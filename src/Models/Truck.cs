using System.ComponentModel.DataAnnotations;

namespace InfractionTracker.Models;

/// <summary>
/// A fleet truck; default trucks get a row of their own on each new day's report.
/// </summary>
public class Truck
{
    [Key]
    public int TruckId { get; set; }
    public string TruckNumber { get; set; } = string.Empty;
    public bool IsDefaultTruck { get; set; }
}
