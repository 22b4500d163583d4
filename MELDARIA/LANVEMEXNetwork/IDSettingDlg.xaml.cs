/*
 * A modal dialog for choosing a unit ID from DataConst.UnitIDEnumeration, leaving out any value
 * already in ExistingID. The constructor sets the localized captions. Window_Loaded fills the
 * combo box with the remaining IDs as strings. OK converts the selected string back to an int,
 * stores it in ResultID and closes the window with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXNetwork
{
    public partial class IDSettingDlg : Window
    {
        public IDSettingDlg(int nUnitID)
        {
            try
            {
                InitializeComponent();

                // Starts empty. Callers add the IDs that are already taken after construction and
                // before the window loads, because Window_Loaded reads the list when it builds the
                // combo box.
                this.ExistingID = new List<int>();

                this.Title = MELDARIA.LANVEMEX.Data.Properties.Resources.ID_UNITID_SETTING;
                this.m_txtLabel.Text = MELDARIA.LANVEMEX.Data.Properties.Resources.ID_UNITID;
                this.m_btnOK.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OK;
                this.m_btnCancel.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.CANCEL;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public int ResultID
        {
            get;
            private set;
        }

        public List<int> ExistingID
        {
            get;
            private set;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (MELDARIA.LANVEMEX.Data.UnitIDType item in DataConst.UnitIDEnumeration())
                {
                    int nITem = (int)item;
                    // Example: if ExistingID holds 1 and the enumeration yields 1, 2 and 3, only
                    // "2" and "3" are added as items.
                    if (this.ExistingID.Contains(nITem) == false)
                    {
                        this.m_cmbUnitID.Items.Add(nITem.ToString());
                    }

                    this.m_cmbUnitID.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedItem is one of the strings added in Window_Loaded, and Convert.ToInt32
                // turns it back into a number. When nothing is selected, SelectedItem is null and
                // Convert.ToInt32(object) returns 0.
                this.ResultID = Convert.ToInt32(this.m_cmbUnitID.SelectedItem);
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
    }
}
