/*
 * A WPF dialog that collects an IPv4 host address, and in its editing form also a subnet mask and
 * default gateway, through four single-octet text boxes per address. The caller sets the public
 * address properties before showing it, and Window_Loaded copies their bytes into the boxes and
 * enables only the host octets that the NIC mask leaves open. Each keystroke is filtered to one
 * digit, with "." moving focus to the next box. Every text change re-runs CheckEntries, which
 * records invalid boxes in a shared list and sets OK's enabled state, and then CheckValidHost,
 * which disables OK again when the host clashes with a known address. OK parses the boxes back
 * into the properties and closes with a true DialogResult.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Input;
using MELDARIA.WPFHelper;
using MELDARIA.NetworkConfig;
using System.Collections.Generic;

namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary>
    /// Interaction logic for IPSettingDlg.xaml
    /// </summary>
    public partial class IPSettingDlg : System.Windows.Window
    {
        /// <summary>
        /// Host octet boxes in address order, so index 0 holds the most significant octet and is
        /// the one CheckEntries range-checks more strictly.
        /// </summary>
        private TextBox[] m_aryHost;
        private TextBox[] m_arySubnet;
        /// <summary>
        /// Gateway octet boxes; the host-only constructor leaves this and m_arySubnet null, which
        /// Window_Loaded tests before filling them.
        /// </summary>
        private TextBox[] m_aryDG;
        /// <summary>
        /// Boxes that currently fail CheckEntries, each held at most once; host and gateway boxes
        /// share this list, so OK stays disabled while any box in either group is invalid.
        /// </summary>
        private List<object> m_lstInvalid = new List<object>();

        /// <summary>
        /// Editing form: keeps the setting being edited, the collection to check against and the
        /// NIC mask that decides which octets may change, with OK disabled until validation on load
        /// passes.
        /// </summary>
        public IPSettingDlg(TCPIPSettingInfo tsi,
            TCPIPSettingCollection lstSettings)
        {
            try
            {
                InitializeComponent();

                SelectedInfo = tsi;
                lstOthers = lstSettings;
                NICIPv4Mask = tsi.NICIPv4Mask;

                m_aryHost = new TextBox[] { m_tbHost1, m_tbHost2, m_tbHost3, m_tbHost4 };
                m_arySubnet = new TextBox[] { m_tbSubnet1, m_tbSubnet2, m_tbSubnet3, m_tbSubnet4 };
                m_aryDG = new TextBox[] { m_tbDG1, m_tbDG2, m_tbDG3, m_tbDG4 };

                m_btnOK.IsEnabled = false;

                Title = MELDARIA.LANVEMEX.Data.Properties.Resources.IP_IPSETTING;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Host-only form: hides the subnet, gateway and checkbox controls and leaves SelectedInfo
        /// and NICIPv4Mask null, so on load every host octet becomes editable and only the
        /// collection is checked for clashes.
        /// </summary>
        public IPSettingDlg(TCPIPSettingCollection lstSettings)
        {
            try
            {
                InitializeComponent();

                lstOthers = lstSettings;

                m_grdSubnet.Visibility = Visibility.Hidden;
                m_grdDefaultGW.Visibility = Visibility.Hidden;
                m_chkIsEditGWEnabled.Visibility = Visibility.Hidden;
                m_aryHost = new TextBox[] { m_tbHost1, m_tbHost2, m_tbHost3, m_tbHost4 };

                Title = MELDARIA.LANVEMEX.Data.Properties.Resources.IP_IPSETTING;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #region Properties
        public IPAddress HostAddress { get; set; }
        public IPAddress SubnetMask { get; set; }
        public IPAddress DefaultGW { get; set; }
        /// <summary>
        /// Bytes equal to 255 mark octets the user may not change, for both the host and the
        /// gateway boxes.
        /// </summary>
        private IPAddress NICIPv4Mask { get; set; }
        private TCPIPSettingInfo SelectedInfo { get; set; }
        private TCPIPSettingCollection lstOthers { get; set; }
        #endregion

        #region Events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                // The properties must be set before the window loads, because this handler is the
                // only place their bytes are copied into the boxes.
                if (HostAddress != null)
                {
                    InitEntries(m_aryHost, HostAddress.GetAddressBytes());
                }
                if (SubnetMask != null && m_arySubnet != null)
                {
                    InitEntries(m_arySubnet, SubnetMask.GetAddressBytes());
                }
                if (DefaultGW != null && m_aryDG != null)
                {
                    InitEntries(m_aryDG, DefaultGW.GetAddressBytes());
                }

                if (NICIPv4Mask != null)
                {
                    byte[] bSubnets = NICIPv4Mask.GetAddressBytes();
                    int i = 0;

                    foreach (TextBox tb in m_aryHost)
                    {
                        if (bSubnets[i] != 255)
                        {
                            tb.IsEnabled = true;
                        }
                        i++;
                    }
                }
                else
                {
                    foreach (TextBox tb in m_aryHost)
                    {
                        tb.IsEnabled = true;
                    }
                }

                foreach (TextBox tb in m_aryHost)
                {
                    if (tb.IsEnabled)
                    {
                        tb.Focus();
                        break;
                    }
                }

                // CheckValidHost runs only once OK is enabled, because it parses the host text,
                // which requires all four boxes to hold valid numbers.
                CheckEntries(m_aryHost);
                if (m_btnOK.IsEnabled)
                {
                    CheckValidHost();
                }

                m_chkIsEditGWEnabled.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.IP_ENABLE_DEFAULTGATEWAY;
                m_btnOK.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OK;
                m_btnCancel.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.CANCEL;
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
                string sHost = String.Format("{0}.{1}.{2}.{3}",
                    m_tbHost1.Text, m_tbHost2.Text, m_tbHost3.Text, m_tbHost4.Text);
                HostAddress = IPAddress.Parse(sHost);

                // Visibility tells the two constructors apart; in host-only mode SubnetMask and
                // DefaultGW are left as the caller set them.
                if (m_grdSubnet.Visibility == Visibility.Visible)
                {
                    string sSubnet = String.Format("{0}.{1}.{2}.{3}",
                        m_tbSubnet1.Text, m_tbSubnet2.Text, m_tbSubnet3.Text, m_tbSubnet4.Text);
                    SubnetMask = IPAddress.Parse(sSubnet);
                }

                if (m_grdDefaultGW.Visibility == Visibility.Visible)
                {
                    string sDG = String.Format("{0}.{1}.{2}.{3}",
                        m_tbDG1.Text, m_tbDG2.Text, m_tbDG3.Text, m_tbDG4.Text);
                    DefaultGW = IPAddress.Parse(sDG);
                }

                // Any exception before this point is logged and the dialog stays open with
                // DialogResult unset.
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Selecting the whole text on the way out means that text typed after returning to the box
        /// replaces the old octet rather than extending it.
        /// </summary>
        private void ProcessLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tb = e.OriginalSource as TextBox;
                if (tb != null)
                {
                    tb.SelectAll();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void ProcessTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox tb = e.OriginalSource as TextBox;

                if (m_aryHost.Contains(tb))
                {
                    CheckEntries(m_aryHost);
                    if (m_btnOK.IsEnabled)
                    {
                        CheckValidHost();
                    }
                }
                else if (m_aryDG.Contains(tb))
                {
                    CheckEntries(m_aryDG);
                    // The unit's own address is no clash here, so a gateway-only change is kept.
                    if (m_btnOK.IsEnabled)
                    {
                        CheckValidHost(true);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Re-enables gateway octets with the same mask rule as the host boxes; unchecking disables
        /// every gateway box but keeps its text, so the parsed gateway still reflects it.
        /// </summary>
        private void m_chkIsEditGWEnabled_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chk = e.OriginalSource as CheckBox;

                if (chk.IsChecked == true)
                {
                    byte[] bSubnets = NICIPv4Mask.GetAddressBytes();
                    int i = 0;

                    foreach (TextBox tb in m_aryDG)
                    {
                        if (bSubnets[i] != 255)
                        {
                            tb.IsEnabled = true;
                        }
                        i++;
                    }
                }
                else
                {
                    foreach (TextBox tb in m_aryDG)
                    {
                        tb.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Runs before text reaches a box: "." is swallowed and moves focus to the next control,
        /// giving dotted-style typing, and any input that is not a single digit from 0 to 9, such
        /// as a letter or "-", is rejected.
        /// </summary>
        private void ProcessPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                int nResult;

                if (e.Text.Equals("."))
                {
                    e.Handled = true;
                    System.Windows.UIElement elt = e.OriginalSource as System.Windows.UIElement;
                    if (elt != null)
                        elt.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
                else if (!IsValidEntry(e.Text, 0, 9, out nResult))
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region Methods
        public static long GetValueOfIPAddress(IPAddress ipa)
        {
            byte[] bArray = ipa.GetAddressBytes();
            return BitConverter.ToInt32(bArray, 0) & 0x0ffffffff;
        }

        public static bool IsValidEntry(string sEntry, out int nResult)
        {
            return IsValidEntry(sEntry, 0, 255, out nResult);
        }

        /// <summary>
        /// Bounds are inclusive; empty or non-numeric text fails the parse, which leaves nResult at
        /// 0 and returns false.
        /// </summary>
        public static bool IsValidEntry(string sEntry, int nMin, int nMax, out int nResult)
        {
            if (int.TryParse(sEntry, out nResult)
                && nResult >= nMin && nResult <= nMax)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// bEntries needs at least as many bytes as there are boxes; an IPv4 address supplies four,
        /// one per box.
        /// </summary>
        public static void InitEntries(TextBox[] aryEntries, byte[] bEntries)
        {

            int i = 0;
            foreach (TextBox tb in aryEntries)
            {
                tb.Text = bEntries[i].ToString();
                tb.SelectAll();
                i++;
            }
        }

        /// <summary>
        /// The first octet must be 1 to 223 and not 127, so 0, 127 and 224 fail, while the others
        /// accept 0 to 255; an empty box is always invalid. OK is enabled only when no box in
        /// either group is recorded as invalid.
        /// </summary>
        public void CheckEntries(TextBox[] aryEntries)
        {
            bool bValid;
            int nResult;

            foreach (TextBox tb in aryEntries)
            {
                bValid = true;
                if (tb.Text.Length < 1)
                {
                    bValid = false;
                }
                else if (tb == aryEntries[0])
                {
                    if (!IsValidEntry(tb.Text, 1, 223, out nResult))
                    {
                        bValid = false;
                    }
                    else if (nResult == 127)
                    {
                        bValid = false;
                    }
                }
                else if (!IsValidEntry(tb.Text, 0, 255, out nResult))
                {
                    bValid = false;
                }

                if (bValid)
                {
                    m_lstInvalid.Remove(tb);
                }
                else if (!m_lstInvalid.Contains(tb))
                {
                    m_lstInvalid.Add(tb);
                }

            }

            if (m_lstInvalid.Count == 0)
            {
                m_btnOK.IsEnabled = true;
            }
            else
            {
                m_btnOK.IsEnabled = false;
            }
        }

        /// <summary>
        /// Only ever disables OK and never enables it, so it must follow CheckEntries;
        /// bSkipSelected leaves the setting being edited out of the collection comparison, so its
        /// own unchanged address does not count as a clash.
        /// </summary>
        private void CheckValidHost(bool bSkipSelected = false)
        {
            string sHost = String.Format("{0}.{1}.{2}.{3}",
            m_tbHost1.Text, m_tbHost2.Text, m_tbHost3.Text, m_tbHost4.Text);

            IPAddress ipNew = IPAddress.Parse(sHost);
            bool bIsCurrent = false;
            foreach (TCPIPSettingInfo tsi in lstOthers)
            {
                if (tsi.HostAddress.Equals(ipNew) && !(bSkipSelected && tsi == SelectedInfo))
                    bIsCurrent = true;
            }

            // SelectedInfo is null in host-only mode, so the NIC comparison applies only when
            // editing an existing setting.
            if (!bIsCurrent && SelectedInfo != null)
            {
                if (ipNew.Equals(SelectedInfo.NICAddress))
                {
                    bIsCurrent = true;
                }
            }

            if (bIsCurrent)
                m_btnOK.IsEnabled = false;
        }

        #endregion
    }
}
