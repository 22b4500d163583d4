/*
 * Shows a window telling the user that a newer version exists. It has two message lines and a link
 * whose text and target both come from the same resource URL; clicking the link opens that URL
 * through the shell.
 */
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEXNetwork.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace MELDARIA.LANVEMEXNetwork
{
    public partial class DetectNewerVersionMsg : Window
    {
        #region DetectNewerVersionMsg
        /// <summary>
        /// DetectNewerVersionMsg를 생성한다.
        /// </summary>
        public DetectNewerVersionMsg()
        {
            try
            {
                InitializeComponent();

                m_tbMessage1.Text = Properties.Resources.DETECTNEWERVERMSG1;
                m_tbMessage2.Text = Properties.Resources.DETECTNEWERVERMSG2;

                m_tbURL.Text = Properties.Resources.URLFORNEWESTVERSION;
                // A resource value that is not an absolute URI makes new Uri throw; the error is
                // logged and rethrown, so the window is not created.
                m_hlMELDARIA.NavigateUri = new Uri(Properties.Resources.URLFORNEWESTVERSION);
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
                throw exp;
            }
        }

        #endregion

        #region EventHandler
        /// <summary>
        /// <para>웹 페이지 이동 버튼 클릭시 발생</para>
        /// <para>Occurs when you click the Web page navigation button</para>
        /// </summary>
        private void m_hlMELDARIA_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Process.Start with a URL string hands it to the shell's default handler; a
                // failure is only logged.
                Process.Start(m_hlMELDARIA.NavigateUri.AbsoluteUri);
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        #endregion
    }
}
