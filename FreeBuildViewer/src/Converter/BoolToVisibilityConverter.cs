/*
 * Converts a bound bool to a WPF Visibility and back: true gives Visible and false gives Hidden,
 * so a hidden element still keeps its layout space instead of collapsing.
 */
using System;
using System.Globalization;

using System.Windows;
using System.Windows.Data;

namespace FreeBuildViewer.Converter
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The direct cast throws if the bound value is null or is not a boxed bool.
            bool isVisible = (bool)value;

            if (isVisible)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = (Visibility)value;

            if (visibility == Visibility.Visible)
            {
                return true;
            }

            // Both Hidden and Collapsed convert back to false.
            return false;
        }
    }
}
