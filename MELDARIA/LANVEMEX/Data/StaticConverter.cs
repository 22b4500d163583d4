/*
 * WPF value converters that turn a bound channel index or gate state into a brush by calling the
 * matching ColorAttribute.GetAttribute overload. Both are one-way, and ConvertBack only returns 0.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace MELDARIA.LANVEMEX.Data
{
    [ValueConversion(typeof(int), typeof(Brush))]
    public class ChannelColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed directly, so a null or non-int source throws instead of falling
            // back to a default brush.
            int nChannel = (int)value;
            return ColorAttribute.GetAttribute(nChannel);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return 0;
        }
    }

    [ValueConversion(typeof(Boolean), typeof(Brush))]
    public class GateOnOffColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean bGateOn = (Boolean)value;
            return ColorAttribute.GetAttribute(bGateOn);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return 0;
        }
    }
}
