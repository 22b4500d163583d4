/*
 * Wizard page for choosing a combination level from 0 to 4 for each channel row. On activation it
 * first resets stored entries that no longer fit the output channel count, the filter counts or
 * the stereo links. It then builds the row collection from the cleaned data and binds it to the
 * list. Each level radio button maps its group name to a row and asks the collection to apply the
 * level, and the collection may refuse it and restore the previous value. After every change the
 * Finish button state is recomputed, and leaving the page by Back, Next or Finish writes the rows
 * back into the shared parameters.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// XoverComb.xaml の相互作用ロジック
    /// </summary>
    public partial class XoverComb : UserControl, IPropertyPage
    {
        /// <summary>
        /// Rebuilt on each activation and null until OnSetActive has run, so the handlers and
        /// wizard callbacks depend on that order.
        /// </summary>
        XoverCombCollection m_xcc;
        UnitConfigParam m_ucp;

        public XoverComb(UnitConfigParam ucp)
        {
            try
            {
                InitializeComponent();
                // Only stores the parameters, and no rows exist until the page is activated.
                this.m_ucp = ucp;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        public PropertySheet ParentSheet
        {
            get;
            set;
        }

        public string SheetTitle
        {
            get { return Properties.Resources.XOVERCOMBINATION; }
        }


        #region "イベント処理"

        /// <summary>
        /// Noneチェック追加時のイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_rdbNone_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The group name carries the 1-based row number, so group "3" addresses row index
                // 2. A group name that is not a number throws, and the exception is only logged.
                RadioButton rdbSelectedRadio = e.OriginalSource as RadioButton;
                int nSelectedIndex = Convert.ToInt32(rdbSelectedRadio.GroupName) - 1;
                // Passes the current value as the previous type, so the rows of the old set are
                // resized to the new one.
                this.m_xcc.CalcCombination(nSelectedIndex, 0, this.m_xcc[nSelectedIndex].CombinationNum);
                SetFinishButton();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Singleチェック追加時のイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_rdbSingle_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rdbSelectedRadio = e.OriginalSource as RadioButton;
                int nSelectedIndex = Convert.ToInt32(rdbSelectedRadio.GroupName) - 1;
                // CombinationNum is read before the change, so it is the value restored if level 1
                // is refused.
                this.m_xcc.CalcCombination(nSelectedIndex, 1, this.m_xcc[nSelectedIndex].CombinationNum);
                SetFinishButton();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Two-wayチェック追加時のイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_rdbTwoway_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rdbSelectedRadio = e.OriginalSource as RadioButton;
                int nSelectedIndex = Convert.ToInt32(rdbSelectedRadio.GroupName) - 1;
                this.m_xcc.CalcCombination(nSelectedIndex, 2, this.m_xcc[nSelectedIndex].CombinationNum);
                SetFinishButton();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Three-wayチェック追加時のイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_rdbThreeway_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rdbSelectedRadio = e.OriginalSource as RadioButton;
                int nSelectedIndex = Convert.ToInt32(rdbSelectedRadio.GroupName) - 1;
                this.m_xcc.CalcCombination(nSelectedIndex, 3, this.m_xcc[nSelectedIndex].CombinationNum);
                SetFinishButton();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Four-wayチェック追加時のイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_rdbFourway_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rdbSelectedRadio = e.OriginalSource as RadioButton;
                int nSelectedIndex = Convert.ToInt32(rdbSelectedRadio.GroupName) - 1;
                // Level 4 is refused for rows whose maximum is below 4, and the row keeps its
                // earlier level.
                this.m_xcc.CalcCombination(nSelectedIndex, 4, this.m_xcc[nSelectedIndex].CombinationNum);
                SetFinishButton();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// 全てのチャンネルにNoneがセットされていたら、Finishを抑制する
        /// </summary>
        private void SetFinishButton()
        {
            // An empty collection also counts as all zero.
            bool bCombFlg = false;
            foreach (var xci in this.m_xcc)
            {
                if (xci.CombinationNum != 0)
                {
                    bCombFlg = true;
                }
            }

            // true is passed only when every row's CombinationNum is 0, and a single nonzero row
            // passes false. ParentSheet must be set before this runs.
            if (bCombFlg == false)
            {
                this.ParentSheet.EnableFinishButton(true);
            }
            else
            {
                this.ParentSheet.EnableFinishButton(false);
            }
        }
        #endregion

        #region "IPropertyPageインターフェイス実装"

        public bool OnSetActive()
        {
            // The checks change the stored info, and they must run before the collection is built
            // because the rows take their layout and maximum level from it.
            CheckMaxChannel();
            CheckFilterNums();
            CheckStereoLinkCfg();
            this.m_xcc = new XoverCombCollection(this.m_ucp);
            this.m_lvConfig.ItemsSource = this.m_xcc;

            SetFinishButton();

            return true;
        }
        public bool OnWizardBack()
        {
            // The result is built from the current rows, with box types, filter counts and
            // templates taken from the stored info, before being copied back into it.
            this.m_xcc.GetResult(this.m_ucp.XoverCombInfo).CopyTo(m_ucp.XoverCombInfo);
            // Back also passes false to EnableFinishButton, unlike Next and Finish.
            ParentSheet.EnableFinishButton(false);
            return true;
        }
        public bool OnWizardNext()
        {
            // Same write-back as Back, without touching the Finish button.
            this.m_xcc.GetResult(this.m_ucp.XoverCombInfo).CopyTo(m_ucp.XoverCombInfo);
            return true;
        }
        public bool OnWizardFinish()
        {
            this.m_xcc.GetResult(this.m_ucp.XoverCombInfo).CopyTo(m_ucp.XoverCombInfo);
            return true;
        }
        public bool IsPageEnabled()
        {
            // Returns true unconditionally.
            return true;
        }

        #endregion

        private void CheckMaxChannel()
        {
            // Example: with 8 output channels, an entry at channel 7 with CombinationNum 3 and
            // ChOffset 0 reaches 7 + 3 - 1 = 9, which exceeds 8, so channel 7 is reset. Entries at
            // level 0 are never reset here.
            int nMaxOutputChannel = this.m_ucp.GetChannelNum(CHAREA.Output);

            foreach (var kvpXoverCombinationInfo in this.m_ucp.XoverCombInfo as Dictionary<int, XoverCombination>)
            {
                if (kvpXoverCombinationInfo.Value.Channel + (kvpXoverCombinationInfo.Value.CombinationNum - (kvpXoverCombinationInfo.Value.ChOffset + 1))
                    > nMaxOutputChannel
                    && kvpXoverCombinationInfo.Value.CombinationNum > 0)
                {
                    this.m_ucp.XoverCombInfo.Reset(kvpXoverCombinationInfo.Value.Channel);
                }
            }
        }

        private void CheckFilterNums()
        {
            foreach (var kvpXoverCombination in m_ucp.XoverCombInfo as Dictionary<int, XoverCombination>)
            {
                // Entries that fail the check against the current filter counts are reset by their
                // key.
                if ((m_ucp.XoverCombInfo.CheckFilterNums(kvpXoverCombination.Key, m_ucp.FilterNums)) == false)
                {
                    m_ucp.XoverCombInfo.Reset(kvpXoverCombination.Key);
                }
            }
        }

        private void CheckStereoLinkCfg()
        {
            foreach (var kvpStereoCfg in m_ucp.StereoCfg)
            {
                // Only output channels with a stereo setting of true are reset. Inputs and outputs
                // set to false are left alone.
                if (kvpStereoCfg.Key.ChArea == CHAREA.Output && kvpStereoCfg.Value == true)
                {
                    m_ucp.XoverCombInfo.Reset(kvpStereoCfg.Key.Channel);
                }
            }
        }
    }
}
