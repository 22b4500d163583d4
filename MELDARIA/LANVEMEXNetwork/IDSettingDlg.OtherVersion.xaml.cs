/*
 * Lets the user pick a unit ID from DataConst.UnitIDEnumeration while hiding any ID listed in
 * ExistingID. The caller fills ExistingID after construction and before the window loads, since
 * Window_Loaded reads it then. On OK the chosen ID is stored in ResultID and the dialog closes
 * with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXNetwork
{
    public partial class IDSettingDlg : Window
    {
        #region Constructor

        public IDSettingDlg(int nUnitID)
        {
            try
            {
                InitializeComponent();
                ExistingID = new List<int>();

                Title = MELDARIA.LANVEMEX.Data.Properties.Resources.ID_UNITID_SETTING;
                m_txtLabel.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.ID_UNITID;

                m_btnOK.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OK;
                m_btnCancel.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.CANCEL;
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #endregion Constructor

        #region Public Properties

        public int ResultID {
            get;
            private set;
        }

        public List<int> ExistingID {
            get;
            private set;
        }

        #endregion Public Properties

        #region Event Handling

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                int nSetting;
                foreach (UnitIDType item in DataConst.UnitIDEnumeration())
                {
                    nSetting = (int)item;
                    if (ExistingID.Contains(nSetting) == false)
                        m_cmbUnitID.Items.Add(nSetting.ToString());

                    // Runs on every pass, so it leaves the first offered ID selected once the loop
                    // ends.
                    m_cmbUnitID.SelectedIndex = 0;  
                }
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Items are strings and are parsed back to int. With nothing selected,
                // Convert.ToInt32 on a null object gives 0.
                ResultID = Convert.ToInt32(m_cmbUnitID.SelectedItem);

                DialogResult = true;
                Close();
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion Event Handling
    }
}
