/*
 * Builds a dialog of four one-octet text boxes separated by dots. Each edit runs CheckEntries,
 * which asks GetEnteredAddress for a parsed unicast address and enables OK only for an address the
 * refusal list allows. OK parses the boxes once more into HostAddress and sets DialogResult, which
 * ends ShowDialog with true.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// Asks for one host address (four boxes of one octet each). OK is enabled only for a
    /// unicast address (first octet 1 to 223, not 127), and, when bRefuseListed is true, not one
    /// of the addresses given. The address entered is HostAddress after ShowDialog returns true.
    /// </summary>
    public class IPSettingDlg : Window
    {
        private readonly TextBox[] m_aryHost = new TextBox[4];
        private readonly Button m_btnOK = new Button();
        private readonly bool m_bRefuseListed;
        private readonly List<IPAddress> m_lstIPAddress;

        public IPSettingDlg(bool bRefuseListed, List<IPAddress> lstIPAddress)
        {
            m_bRefuseListed = bRefuseListed;
            m_lstIPAddress = lstIPAddress;

            DialogParts.SetUp(this);

            StackPanel spHost = new StackPanel();
            spHost.Orientation = Orientation.Horizontal;
            spHost.Margin = new Thickness(16);
            for (int i = 0; i < m_aryHost.Length; i++)
            {
                if (i > 0)
                {
                    TextBlock tbDot = new TextBlock();
                    tbDot.Text = ".";
                    tbDot.VerticalAlignment = VerticalAlignment.Bottom;
                    tbDot.Margin = new Thickness(2, 0, 2, 0);
                    spHost.Children.Add(tbDot);
                }
                TextBox tb = new TextBox();
                tb.Width = 40;
                // Three characters allow values up to 999, but byte.TryParse rejects anything over
                // 255, so such a box keeps OK disabled.
                tb.MaxLength = 3;
                tb.TextChanged += (s, e) => CheckEntries();
                m_aryHost[i] = tb;
                spHost.Children.Add(tb);
            }

            // All boxes start empty, so OK stays off until every box parses.
            m_btnOK.IsEnabled = false;
            m_btnOK.Click += OnOKClick;
            StackPanel spButtons = DialogParts.CreateOKCancel(m_btnOK);
            spButtons.Margin = new Thickness(16, 0, 16, 16);

            StackPanel spMain = new StackPanel();
            spMain.Children.Add(spHost);
            spMain.Children.Add(spButtons);
            Content = spMain;

            // Puts the caret in the first octet box when the window appears.
            Loaded += (s, e) => m_aryHost[0].Focus();
        }

        public IPAddress HostAddress { get; set; }

        private IPAddress GetEnteredAddress()
        {
            byte[] aryOctet = new byte[4];
            for (int i = 0; i < m_aryHost.Length; i++)
            {
                if (!byte.TryParse(m_aryHost[i].Text, out aryOctet[i]))
                {
                    return null;
                }
            }
            if (aryOctet[0] < 1 || aryOctet[0] > 223 || aryOctet[0] == 127)
            {
                return null;
            }
            return new IPAddress(aryOctet);
        }

        private void CheckEntries()
        {
            IPAddress ipa = GetEnteredAddress();
            // The list is consulted only when bRefuseListed is true and the list is not null.
            // Contains compares addresses by value, so an equal address typed afresh is still
            // refused.
            m_btnOK.IsEnabled = ipa != null
                && !(m_bRefuseListed && m_lstIPAddress != null && m_lstIPAddress.Contains(ipa));
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            // Reads the boxes again rather than keeping the address from CheckEntries.
            HostAddress = GetEnteredAddress();
            DialogResult = true;
        }
    }
}
