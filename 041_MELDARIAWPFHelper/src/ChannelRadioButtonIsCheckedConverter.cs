using System;
using System.Globalization;
using System.Windows.Data;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// The check of the radio button for one channel (the parameter): true when the bound channel
    /// is that one; checking the button sets the bound channel to it.
    /// </summary>
    public class ChannelRadioButtonIsCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return object.Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value)
            {
                return parameter;
            }
            return Binding.DoNothing;
        }
    }
}
