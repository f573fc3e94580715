/*
 * Maps a bound bool to Visible or Collapsed for WPF bindings. The converter parameter "Normal" or
 * "Inverted" chooses whether true or false shows the element. Conversion is one-way, because
 * ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace InfractionTracker.Utilities
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class InvertableBooleanToVisibilityConverter : IValueConverter
    {
        private enum Parameters
        {
            Normal,
            Inverted
        }
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            var boolValue = (bool)value;
            // Enum.Parse is case-sensitive here and throws on a null or unknown parameter, just as
            // the bool cast above throws for a non-bool value.
            var direction = (Parameters)Enum.Parse(typeof(Parameters),
                (string)parameter);
            if (direction == Parameters.Inverted)
                return !boolValue ? Visibility.Visible : Visibility.Collapsed;
            return boolValue ? Visibility.Visible : Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
