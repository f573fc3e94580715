using System.ComponentModel.DataAnnotations;

namespace InfractionTracker.Models;

/// <summary>
/// The task a log belongs to; its options are joined through DriverTaskTaskOption.
/// </summary>
public class DriverTask
{
    [Key]
    public int DriverTaskId { get; set; }
}
