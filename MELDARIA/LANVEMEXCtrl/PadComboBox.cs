/*
 * Combo box prefilled with the display label of each MODULE_PAD value, in Enum.GetValues order.
 * The items are label strings, not enum values, so SelectedItem is a string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// パッド選択コンボボックスコントロール
    /// </summary>
    public class PadComboBox : ComboBox
    {
        public PadComboBox()
        {
            try
            {
                this.Items.Clear();
                this.IsSynchronizedWithCurrentItem = true; // SelectedItemがNullになるのを回避
                // Each value is unboxed as int, so MODULE_PAD must have int as its underlying
                // type.
                foreach (int nVal in Enum.GetValues(typeof(MODULE_PAD)))
                {
                    // Enumを取得
                    MODULE_PAD nEnum = (MODULE_PAD)Enum.ToObject(typeof(MODULE_PAD), nVal);
                    // Enumの属性取得（enumのみに適応する）
                    this.Items.Add(LabeledEnumAttribute.GetLabel(nEnum));
                }
            }
            catch (Exception e)
            {
                // Logged and rethrown so the creator of the combo box still sees the failure.
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
    }
}
