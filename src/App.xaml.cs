using System.Windows;

namespace InfractionTracker
{
    public partial class App : Application
    {
    }
}
