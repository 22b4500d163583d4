/*
 * Holds per-connector property-name tables for the audio module object, and a converter that turns
 * a pad position into the enabled state of the phantom button after an edit-permission delegate
 * gets first say.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MELDARIA.AudioModuleCtrl.Logic
{
    /// <summary>
    /// AudioModuleObj のコネクタ別プロパティ名(コネクタオフセット 0, 1 で引く)
    /// </summary>
    public static class AudioModuleConst
    {
        public static readonly string[] tbPad = new string[] { "Pad1", "Pad2" };
        public static readonly string[] tbPhantom = new string[] { "Phantom1", "Phantom2" };
        public static readonly string[] tbPhantomText = new string[] { "Phantom1Text", "Phantom2Text" };
    }

    /// <summary>
    /// PADの選択位置からファントムボタンの有効/無効を決める。ファントムはMICのPAD(2, 3)でだけ使え、
    /// パラメータの Func&lt;bool&gt; が編集可(保護レベル)を返すときだけ有効。
    /// </summary>
    public class PadPhantomEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Func<bool> dlgIsEnableEdit = parameter as Func<bool>;
            if (dlgIsEnableEdit != null && !dlgIsEnableEdit())
            {
                return false;
            }
            // Example: pad position 3 with a delegate returning true gives true, and position 1
            // gives false. A parameter that is not a Func<bool> skips the permission check.
            return System.Convert.ToInt32(value) >= 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
