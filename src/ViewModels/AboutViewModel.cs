using System.Reflection;
using InfractionTracker.Models;

namespace InfractionTracker.ViewModels;

/// <summary>
/// The program's name and version, read from its assembly.
/// </summary>
public class AboutViewModel : BindableBase
{
    public string ProgramName { get; }
    public string Version { get; }

    public AboutViewModel()
    {
        var name = Assembly.GetExecutingAssembly().GetName();
        ProgramName = name.Name ?? string.Empty;
        Version = $"Version {name.Version}";
    }
}
