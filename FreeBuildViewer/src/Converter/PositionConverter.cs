/*
 * Two multi-value binding converters that each combine a position, a size and a scale into one
 * double. The first divides the size by the scale and adds it to the position, and the second
 * multiplies the position by the scale and adds the size. Neither supports converting back.
 */
using System;
using System.Globalization;

using System.Windows.Data;


namespace FreeBuildViewer.Converter
{
    public class PositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double _x = 0.0;

            // A first value that is not a boxed double leaves x at 0 instead of throwing. The size
            // and scale casts below have no such check.
            if (values[0].GetType() == typeof(double))
            {
                _x = (double)values[0];
            }

            double _sizeW = (double)values[1];
            double _scale = (double)values[2];

            // Example: x 10, width 50 and scale 2 give 10 + 50 / 2 = 35. A scale of 0 follows
            // double division and gives infinity or NaN.
            return _x + (_sizeW / _scale);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class PositionConverterReverse : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double _x = GetValue(values[0]);
            double _sizeW = GetValue(values[1]);
            double _scale = GetValue(values[2]);

            // Example: x 10, size 50 and scale 2 give 10 * 2 + 50 = 70.
            return _x * _scale + _sizeW;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Accepts a boxed int or a boxed double, and returns 0.0 for any other type, so mixed int
        /// and double bindings both work.
        /// </summary>
        private double GetValue(object _obj)
        {
            if (_obj.GetType() == typeof(int))
            {
                return (int)_obj;
            }
            else if(_obj.GetType() == typeof(double))
            {
                return (double)_obj;
            }

            return 0.0;
        }
    }
}
