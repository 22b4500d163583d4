/*
 * Wizard page for choosing crossover filter slopes and templates per channel group. OnSetActive
 * builds a XoverSlopeCollection from the shared UnitConfigParam and binds it to the list view. The
 * check box and button handlers pass each change to that collection, indexed by the source's
 * ChannelGroup minus one. The template handlers also enable or disable the sheet's Back and Finish
 * buttons, depending on whether the group has a usable template file. On Back and on Finish, the
 * collection's results are copied into the UnitConfigParam's crossover combination info by key.
 * Every handler relies on OnSetActive having run first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MELDARIA.WPFHelper;
using System.Windows.Threading;
using MELDARIA.LANVEMEX;
using MELDARIA.LANVEMEX.Data;
using System.IO;


namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// XoverSlope.xaml の相互作用ロジック
    /// </summary>
    public partial class XoverSlope : UserControl, MELDARIA.WPFHelper.IPropertyPage
    {
        /// <summary>
        /// Replaced on each activation, so edits not copied out by Back or Finish are discarded
        /// when the page becomes active again.
        /// </summary>
        private XoverSlopeCollection m_xsc;
        /// <summary>
        /// Read when the collection is built, and written by OnWizardBack and OnWizardFinish.
        /// </summary>
        private UnitConfigParam m_ucp;

        public XoverSlope(UnitConfigParam ucp)
        {
            try
            {
                InitializeComponent();
                m_ucp = ucp;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #region IPropertyPage メンバ

        public PropertySheet ParentSheet { get; set; }

        public string SheetTitle
        {
            get
            {
                return Properties.Resources.XOVERSLOPE;
            }
        }

        private void m_chkHPF12_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                SlopeCheckBox chk = e.OriginalSource as SlopeCheckBox;
                // For example, a check box with ChannelGroup 1 addresses m_xsc[0]. If the source
                // is not a SlopeCheckBox, chk is null and the resulting exception is only logged.
                int nGroup = chk.ChannelGroup - 1;
                m_xsc.OnCheckedHPF(nGroup, false);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_chkHPF24_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                SlopeCheckBox chk = e.OriginalSource as SlopeCheckBox;
                int nGroup = chk.ChannelGroup - 1;
                // The 12 handlers pass false and the 24 handlers pass true; otherwise the HPF and
                // LPF handlers are identical.
                m_xsc.OnCheckedHPF(nGroup, true);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_chkLPF12_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                SlopeCheckBox chk = e.OriginalSource as SlopeCheckBox;
                int nGroup = chk.ChannelGroup - 1;
                m_xsc.OnCheckedLPF(nGroup, false);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_chkLPF24_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                SlopeCheckBox chk = e.OriginalSource as SlopeCheckBox;
                int nGroup = chk.ChannelGroup - 1;
                m_xsc.OnCheckedLPF(nGroup, true);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_chkHPF12_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                SlopeCheckBox chk = e.OriginalSource as SlopeCheckBox;
                int nGroup = chk.ChannelGroup - 1;
                m_xsc.OnUncheckedHPF(nGroup, false);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_chkHPF24_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                SlopeCheckBox chk = e.OriginalSource as SlopeCheckBox;
                int nGroup = chk.ChannelGroup - 1;
                m_xsc.OnUncheckedHPF(nGroup, true);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_chkLPF12_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                SlopeCheckBox chk = e.OriginalSource as SlopeCheckBox;
                int nGroup = chk.ChannelGroup - 1;
                m_xsc.OnUncheckedLPF(nGroup, false);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_chkLPF24_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                SlopeCheckBox chk = e.OriginalSource as SlopeCheckBox;
                int nGroup = chk.ChannelGroup - 1;
                m_xsc.OnUncheckedLPF(nGroup, true);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_chkTemplate_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                SlopeCheckBox chk = e.OriginalSource as SlopeCheckBox;
                int nGroup = chk.ChannelGroup - 1;
                m_xsc.OnCheckedTemplate(nGroup);
                // While the group's template path does not name an existing file, Back and Finish
                // stay disabled. They come back when a valid file is picked in m_btnTemplate_Click
                // or when this box is unchecked.
                if (!File.Exists(m_xsc[nGroup].TemplatePath))
                {
                    ParentSheet.EnablePrevButton(false);
                    ParentSheet.EnableFinishButton(false);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_chkTemplate_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                SlopeCheckBox chk = e.OriginalSource as SlopeCheckBox;
                int nGroup = chk.ChannelGroup - 1;
                m_xsc.OnUncheckedTemplate(nGroup);
                // Re-enabled without checking other groups, even if another group still has a
                // template box checked with no file.
                ParentSheet.EnablePrevButton(true);
                ParentSheet.EnableFinishButton(true);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SlopeButton btn = e.OriginalSource as SlopeButton;
                int nGroup = btn.ChannelGroup - 1;

                System.Windows.Forms.OpenFileDialog oFD = new System.Windows.Forms.OpenFileDialog();
                string strFileName = string.Empty;
                oFD.Filter = "D-901 Template Files (*.d9x)|*.d9x||";
                oFD.DefaultExt = "d9x";
                oFD.InitialDirectory = strFileName;
                oFD.FilterIndex = 0;
                oFD.Multiselect = false;
                oFD.ReadOnlyChecked = false;
                oFD.ShowReadOnly = false;

                // A cancelled dialog, or a name that no longer exists, leaves the stored path and
                // button states unchanged.
                if ((oFD.ShowDialog() == System.Windows.Forms.DialogResult.OK) && (File.Exists(oFD.FileName)))
                {
                    // The file must match the group's CombinationNum. Only then is the path stored
                    // and Back and Finish enabled; otherwise a message is shown and the previous
                    // path is kept.
                    if (XoverTemplate.CheckTemplateSize(m_xsc[nGroup].CombinationNum, oFD.FileName))
                    {
                        m_xsc[nGroup].TemplatePath = oFD.FileName;
                        ParentSheet.EnablePrevButton(true);
                        ParentSheet.EnableFinishButton(true);
                    }
                    else
                    {
                        MessageBox.Show(ParentSheet, Properties.Resources.ERROR_COMBINATIONNUM, "D-2000 Series", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// ページがアクティブになった場合に呼ばれるメソッド
        /// </summary>
        /// <returns>適切な処理が行われた場合はtrue、それ以外はfalseを返す。</returns>
        public bool OnSetActive()
        {
            // Rebuilt from the current m_ucp, so changes other pages made to it are picked up each
            // time the page is shown.
            m_xsc = new XoverSlopeCollection(m_ucp);
            m_lvConfig.ItemsSource = m_xsc;
            ParentSheet.EnableFinishButton(true);
            return true;
        }

        /// <summary>
        /// 前へボタンが押された場合に呼ばれる。
        /// </summary>
        public bool OnWizardBack()
        {
            //UIを無視してデータのみ
            var xcc = m_xsc.GetResult(false);
            // Every key in the result must already exist in m_ucp.XoverCombInfo; values are copied
            // into the existing objects rather than replacing them.
            foreach (var key in xcc.Keys)
            {
                xcc[key].CopyTo(m_ucp.XoverCombInfo[key]);
            }
            return true;
        }

        /// <summary>
        /// 次へボタンが押された場合に呼ばれる。
        /// </summary>
        public bool OnWizardNext()
        {
            // Nothing is copied here; the page writes its data out only on Back and Finish.
            return true;
        }

        /// <summary>
        /// 完了ボタンが押された場合に呼ばれる。
        /// </summary>
        public bool OnWizardFinish()
        {
            // Passes true here, where OnWizardBack passes false; the copy that follows is
            // otherwise the same.
            var xcc = m_xsc.GetResult(true);
            foreach (var key in xcc.Keys)
            {
                xcc[key].CopyTo(m_ucp.XoverCombInfo[key]);
            }
            return true;
        }

        /// <summary>
        /// ページがアクティブな場合に呼ばれる
        /// </summary>
        public bool IsPageEnabled()
        {
            // The page is never skipped.
            return true;
        }

        #endregion

    }
}
