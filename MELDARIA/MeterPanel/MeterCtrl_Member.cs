/*
 * Drives a progress bar as a level meter. BindParameter sets the bar's range and binds its Value
 * one way to a source path through MeterConverter, which maps a level to a meter position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.MeterPanel
{
    /// <summary>
    /// MeterCtrl.xaml の相互作用ロジック
    /// </summary>
    public partial class MeterCtrl : UserControl
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public MeterCtrl()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // A failure here is only logged, and construction continues.
                LoggingHelper.ErrorLog(e);
            }
        }

        /// <summary>
        /// パラメータにバインドする
        /// </summary>
        public void BindParameter(string pathValue, double dMax, double dMin)
        {
            // The range is set first because the converter is built from the bar's Maximum and
            // Minimum.
            m_ProgressMeter.Maximum = dMax;
            m_ProgressMeter.Minimum = dMin;

            Binding binding = new Binding(pathValue);
            binding.Mode = BindingMode.OneWay;
            binding.Converter = new MeterConverter(m_ProgressMeter.Maximum, m_ProgressMeter.Minimum);

            m_ProgressMeter.SetBinding(ProgressBar.ValueProperty, binding);
        }

        #endregion // Method
    }

    /// <summary>
    /// レベル値をメーター上の位置に変換するコンバーター
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class MeterConverter : IValueConverter
    {
        public MeterConverter(double dMax, double dMin)
        {
            Max = dMax;
            Min = dMin;
        }
        public double Max { get; private set; }
        public double Min { get; private set; }

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Convert.ToInt16 rounds a fractional level and throws for values outside the short
            // range; the result is then clamped to -60..20.
            short nInput = System.Convert.ToInt16(value);
            if (nInput < -60)
            {
                nInput = -60;
            }
            if (nInput > 20)
            {
                nInput = 20;
            }

            // The offset turns the clamped level into a table index from 0 to 80; for example, -75
            // becomes 0 and 25 becomes 80.
            nInput += 60;

            // The table position p is mirrored inside the range, so with Max 96 and Min 0 the bar
            // value is 96 − p.
            return (Max + Min - System.Convert.ToDouble(MeterPositionTable.ToPos(nInput)));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Not used.
            return System.Convert.ToDouble(0);
        }
    }
}
