using InfractionTracker.Models;

namespace InfractionTracker.ViewModels;

/// <summary>
/// Design-time data context; it holds nothing yet.
/// </summary>
public class DesignViewModel : BindableBase
{
}
