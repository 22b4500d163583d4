/*
 * Builds the column of row captions that sits beside a strip of faders or trims. The constructor
 * flag picks the caption texts once, and ShowFaderParameterName can later collapse the grouping
 * and on/off rows to suit the current fader mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.FaderCtrl.Logic;

namespace MELDARIA.FaderCtrl
{
    /// <summary>
    /// FaderAllName.xaml 的交互逻辑
    /// </summary>
    public partial class FaderAllName : UserControl
    {
        #region Constructor

        /// <summary>
        /// 構造体
        /// </summary>
        public FaderAllName(bool bTrim)
        {
            try
            {
                InitializeComponent();

                // With bTrim true, the first two rows get empty captions, so a trim strip shows
                // only its gain and polarity labels.
                m_txt1.Text = bTrim ? "" : "Grouping";
                m_txt2.Text = bTrim ? "" : "GrTrim(dB)";
                m_txt3.Text = bTrim ? "Gain(dB)" : "Fader(dB)";
                m_txt4.Text = bTrim ? "Polarity" : "On/Off";
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }

        } 
		#endregion Constructor

		#region Function

		/// <summary>
		/// フェーダーモードによってフェーダーのパラメータを表示する
		/// </summary>
		/// <param name="mode"></param>
		public void ShowFaderParameterName(FaderMode mode)
		{
			switch (mode)
			{
				case FaderMode.Fader:
				// Any mode other than the three listed falls through to the fader layout, with
				// both optional rows visible.
				default:
					this.m_StackGroup.Visibility = Visibility.Visible;
					this.m_StackOn.Visibility = Visibility.Visible;
                    break;
                case FaderMode.VCA:
                    this.m_StackGroup.Visibility = Visibility.Collapsed;
                    this.m_StackOn.Visibility = Visibility.Collapsed;
                    break;
                case FaderMode.GrTrim:
                    this.m_StackGroup.Visibility = Visibility.Visible;
                    this.m_StackOn.Visibility = Visibility.Collapsed;
                    break;
            }
		}
		#endregion Function
    }
}
