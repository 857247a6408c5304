/*
 * A WPF binding converter that shifts a double by the double passed as the converter parameter.
 * Convert subtracts it and ConvertBack adds it back, so 100 with parameter 20 shows as 80 and
 * returns as 100.
 */
using System;
using System.Windows.Data;

namespace DorteVan
{
    public class MyConverter : IValueConverter
    {

        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Both value and parameter must be boxed doubles, or these casts throw.
            double val = (double)value;
            double index = (double)parameter;
            return val - index;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            double val = (double)value;
            double index = (double)parameter;
            return val + index;
        }
    }
}
