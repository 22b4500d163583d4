/*
 * Converts between the CFSFunction enumeration and its Int32 value in both directions, so a WPF
 * binding can show or store a CFSFunction as a plain integer.
 */
#region Using Directives
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using MELDARIA.LANVEMEX.Data;
#endregion
namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// 自动当机功能值换算成资料Index对应
    /// </summary>
    public class CFSFunctionToInt32Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Convert the value to Int32.
            CFSFunction eCFSFunction = (CFSFunction)value;
            Int32 nReturn = (Int32)eCFSFunction;

            return nReturn;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Convert the int to the target type before returning.
            Int32 nValue = (Int32)value;
            // The cast does no range check, so an integer that matches no CFSFunction member still
            // comes back as a CFSFunction value.
            CFSFunction eCFSFunction = (CFSFunction)nValue;

            return eCFSFunction;
        }

    }
}
