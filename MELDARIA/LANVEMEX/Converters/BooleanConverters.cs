using System;
using System.Globalization;
using System.Windows.Data;

namespace MELDARIA.LANVEMEX.Converters
{
    /// <summary>true to false and back (a menu check that shows the opposite of a setting).</summary>
    public class BooleanReverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }

    /// <summary>A switch's state as the caption of its button: "On" or "Off".</summary>
    public class BooleanToOnOffStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? "On" : "Off";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "On".Equals(value);
        }
    }

    /// <summary>
    /// The bound flag and, as well, the condition that the parameter (a Func&lt;bool&gt;) gives at
    /// the time: true only when both are.
    /// </summary>
    public class BooleanWithOtherConditionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Func<bool> funcCondition = parameter as Func<bool>;
            return (bool)value && (funcCondition == null || funcCondition());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// An enum value as the check of the button for one member (the parameter names it): true
    /// when the value is that member; checking the button gives that member back.
    /// </summary>
    public class EnumRadioConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && parameter != null && value.ToString() == parameter.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
            {
                return Enum.Parse(targetType, parameter.ToString());
            }
            return Binding.DoNothing;
        }
    }
}
