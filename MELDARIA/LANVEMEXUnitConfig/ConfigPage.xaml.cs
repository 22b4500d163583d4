/*
 * A modal dialog that lets the user pick a primary memory from a combo box. The constructor adds
 * one "Memory n" item for each value of DataConst.MemoryEnumeration and preselects the item at the
 * 1-based number it receives. The OK handler converts the selected index back to that 1-based
 * number in ResultPrimaryMemory, sets DialogResult and closes the window, so callers read the
 * property only after ShowDialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    public partial class PrimaryMemorySettingDialog : Window
    {
        public PrimaryMemorySettingDialog(int nOriginalPrimaryMemory)
        {
            try
            {
                InitializeComponent();
                //UIの表示文字列の設定
                Title = Properties.Resources.PWONMEM_SETTING;
                m_tbMessage.Text = Properties.Resources.PWONMEM_MES;
                m_tbPrimaryMemory.Text = Properties.Resources.PWONMEM;
                m_btnOK.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OK;
                m_btnCancel.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.CANCEL;

                // The handler is subscribed before the items are added and the index is set, so
                // the preselection below also runs it.
                m_cmbPrimaryMemory.SelectionChanged += new SelectionChangedEventHandler(m_cmbPrimaryMemory_SelectionChanged);

                //Memoryコンボボックスの設定
                foreach (int nMemory in DataConst.MemoryEnumeration())
                {
                    m_cmbPrimaryMemory.Items.Add("Memory " + nMemory.ToString());
                }
                // The incoming number is 1-based, and items follow the order of MemoryEnumeration:
                // 1 selects the first item, while 0 gives index -1, which means no selection.
                m_cmbPrimaryMemory.SelectedIndex = nOriginalPrimaryMemory - 1;

                // With no selection the OK button is disabled, so the dialog cannot be confirmed
                // without a choice.
                if (m_cmbPrimaryMemory.SelectedIndex == -1)
                {
                    m_btnOK.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #region プロパティ
        /// <summary>
        /// Only the OK handler sets this, to SelectedIndex + 1, matching the constructor's
        /// numbering; it keeps the int default of 0 if OK is never clicked.
        /// </summary>
        public int ResultPrimaryMemory
        {
            get;
            private set;
        }

        #endregion


        #region イベントハンドラ

        private void m_cmbPrimaryMemory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (m_cmbPrimaryMemory.SelectedIndex == -1)
                {
                    m_btnOK.IsEnabled = false;
                }
                m_btnOK.IsEnabled = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        //OKボタンクリック
        private void m_btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Example: the third item has index 2 and gives 3.
                ResultPrimaryMemory = m_cmbPrimaryMemory.SelectedIndex + 1;
                if (ResultPrimaryMemory > -1)
                {
                    // A true DialogResult makes ShowDialog return true, which tells the caller
                    // that ResultPrimaryMemory holds the chosen value.
                    DialogResult = true;
                }
                Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion
    }
}
