using System;
using System.Windows.Data;

namespace MELDARIA.DataGridSetting
{
    ///<summary>
    /// Checks a channel radio button when the bound Channel equals the button's own channel
    /// (the converter parameter); checking the button writes that channel back.
    ///</summary>
    public class ChannelRadioButtonIsCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToInt32(value) == System.Convert.ToInt32(parameter);
        }

        /// <summary>
        /// Unchecking a button leaves Channel as it is; the button checked instead writes its own.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool && (bool)value)
            {
                return parameter;
            }
            return Binding.DoNothing;
        }
    }
}
