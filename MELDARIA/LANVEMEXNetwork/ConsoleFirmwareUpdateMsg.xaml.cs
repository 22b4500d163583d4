/*
 * Sets up a WPF message window whose title, notes, two group box headers, captions and two images
 * all come from project resources, and which closes when its OK button is clicked. All setup
 * happens in the constructor once the XAML is loaded. A failure there is logged and passed on to
 * the caller, while a failure while closing is only logged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using MELDARIA.WPFHelper;
using MELDARIA.NetworkConfig;
using System.Windows.Interop;


namespace MELDARIA.LANVEMEXNetwork {
    /// <summary>
    /// ConsoleFirmwareUpdateMsg.xaml の相互作用ロジック
    /// </summary>
    public partial class ConsoleFirmwareUpdateMsg : Window {
        public ConsoleFirmwareUpdateMsg()
        {
            try
            {
                // Must run first: it creates the named controls from the XAML, and they are null
                // before this call.
                InitializeComponent();
                Title = Properties.Resources.D2012C_FADER_ADJUSTMENT;

                m_txtNote1.Text = Properties.Resources.D2012C_NOTE_VERSIONUP;
                m_txtNote2.Text = Properties.Resources.D2012C_NOTE_POWEROFF;

                m_gbCalibrationHeader.Header = Properties.Resources.D2012C_CALIBRATING;
                m_txtCal1.Text = Properties.Resources.D2012C_CAL_1;
                m_txtCal2.Text = Properties.Resources.D2012C_CAL_2;
                m_gbPositionHeader.Header = Properties.Resources.D2012C_POSITION;
                m_txtPos1.Text = Properties.Resources.D2012C_POS_1;
                m_txtPos2.Text = Properties.Resources.D2012C_POS_2;
                m_txtPos3.Text = Properties.Resources.D2012C_POS_3;
                m_txtPos4.Text = Properties.Resources.D2012C_POS_4;
                m_txtPos5.Text = Properties.Resources.D2012C_POS_5;
                m_txtPos6.Text = Properties.Resources.D2012C_POS_6;
                m_txtPos7.Text = Properties.Resources.D2012C_POS_7;
                m_txtPos8.Text = Properties.Resources.D2012C_POS_8;
                m_txtNext.Text = Properties.Resources.D2012C_NEXT;
                // Each resource bitmap is turned into a GDI handle and then into a WPF
                // BitmapSource; IntPtr.Zero means no palette, and Int32Rect.Empty takes the whole
                // image.
                m_imgCal.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    Properties.Resources.IMG_D2012C_CAL.GetHbitmap(),
                    IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                m_imgPos.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    Properties.Resources.IMG_D2012C_POS.GetHbitmap(),
                    IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // Rethrown after logging so the code creating the window still sees the failure.
                throw ex;
            }
        }

        private void m_btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                // Logged only: the exception is not passed on, so the window may stay open.
                LoggingHelper.ErrorLog(ex);
            }
        }
    }
}
