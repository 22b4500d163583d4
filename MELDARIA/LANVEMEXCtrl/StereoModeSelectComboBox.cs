using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// ステレオモード選択コンボボックスコントロール
    /// </summary>
    public class StereoModeSelectComboBox : ComboBox
    {
        public StereoModeSelectComboBox()
        {
            try
            {
                this.Items.Clear();
                this.IsSynchronizedWithCurrentItem = true; // SelectedItemがNullになるのを回避
                // The enum values themselves are added, so SelectedItem is a Sel936Mode and each
                // item displays its ToString name.
                foreach (int nVal in Enum.GetValues(typeof(Sel936Mode)))
                {
                    // Enumを取得
                    Sel936Mode nEnum = (Sel936Mode)Enum.ToObject(typeof(Sel936Mode), nVal);
                    this.Items.Add(nEnum);
                }
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
    }
}
