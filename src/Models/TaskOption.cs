/*
 * Holds one named option for a driver task and whether it is complete.
 */
using System.ComponentModel.DataAnnotations;
namespace InfractionTracker.Models;

public class TaskOption
{
    [Key]
    public int TaskOptionId { get; set; }
    public string TaskOptionName { get; set; } = string.Empty;
    public bool IsTaskComplete { get; set; }

}
