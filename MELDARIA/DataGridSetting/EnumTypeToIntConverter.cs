using System;
using System.Windows.Data;

namespace MELDARIA.DataGridSetting
{
    ///<summary>
    /// Converter to convert enum type into int type
    ///</summary>    
    public class EnumTypeToIntConverter : IValueConverter
    {

        /// <summary>
        /// Convert enum type into int
        /// </summary>
        /// <param name="value">enum type</param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture information</param>
        /// <returns>Int type</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing to int only works for enums whose underlying type is int; a null value
            // throws.
            return (int)value;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value">int type</param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture information</param>
        /// <returns>Enum type</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parses the number text back to the target enum; an integer with no named member
            // still parses to an unnamed enum value, and a null value throws.
            return Enum.Parse(targetType ,value.ToString());
        }
    }
}
