using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// D2Kのスライダーコントロール
    /// </summary>
    public class LANVEMEXSliderCtrl : Slider
    {
        /// <summary>
        /// Maximizeボタン押下時の挙動は何もしない
        /// </summary>
        protected override void OnMaximizeValue()
        {
        }
        /// <summary>
        /// Minimizeボタン押下時の挙動は何もしない
        /// </summary>
        protected override void OnMinimizeValue()
        {
        }
    }
}
