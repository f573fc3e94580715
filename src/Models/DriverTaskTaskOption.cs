/*
 * Join entity linking a DriverTask to a TaskOption by their ids, keyed by its own RelationId.
 */
using System.ComponentModel.DataAnnotations;

namespace InfractionTracker.Models;

public class DriverTaskTaskOption
{
    [Key]
    public int RelationId { get; set; }
    public int DriverTaskId { get; set; }
    public int TaskOptionId { get; set; }
    public DriverTask DriverTask { get; set; } = new();
    public TaskOption TaskOption { get; set; } = new();

}
