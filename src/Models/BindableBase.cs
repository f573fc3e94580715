/*
 * Raises PropertyChanged for one property name; when the caller passes no name, the compiler fills
 * in the calling member's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace InfractionTracker.Models;

public class BindableBase: INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;
    public virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
