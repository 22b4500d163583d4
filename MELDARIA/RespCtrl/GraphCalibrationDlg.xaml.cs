/*
 * Lets the user adjust a GraphCalibration's gain and receive delay in place, and reverts both when
 * the window closes without OK. The constructor snapshots the incoming values, Window_Loaded shows
 * them on the buttons, and each click or spin handler writes straight into the shared object and
 * refreshes its button. Window_Closed restores the snapshot unless m_btnOK_Click has set
 * m_bApplied first. The caller therefore sees edits on the object while the dialog is still open.
 */
using System;
using System.Windows;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;
using MELDARIA.LegacyControls;
using MELDARIA.RespCtrl.Properties;
using MELDARIA.DelayCtrl.Logic;

namespace MELDARIA.RespCtrl
{
    public partial class GraphCalibrationDlg : Window
    {
        /// <summary>
        /// Shared with the caller, not copied, so every change made here is visible to the caller
        /// at once.
        /// </summary>
        protected GraphCalibration m_gc;
        /// <summary>
        /// Gain at open, written back by Window_Closed when the dialog is cancelled.
        /// </summary>
        protected double m_dCalibrationGain;
        /// <summary>
        /// Receive delay in raw steps at open, restored in the same way as the gain.
        /// </summary>
        protected UInt16 m_nReceiveDelay;
        /// <summary>
        /// Only OK sets this, so closing by any other route counts as a cancel.
        /// </summary>
        protected bool m_bApplied = false;

        public GraphCalibrationDlg(GraphCalibration gc)
        {
            try
            {
                InitializeComponent();
                m_gc = gc;
                m_dCalibrationGain = m_gc.CalibrationGain;
                m_nReceiveDelay = m_gc.ReceiveDelay;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw (ex);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Gain is shown with one decimal and the delay in milliseconds with three.
                m_btnAmplitude.Content = String.Format("{0:F1}", m_gc.CalibrationGain);
                m_btnReceiveDelay.Content = String.Format("{0:F3}", DelayHelper.GetDelayValue(m_gc.ReceiveDelay, DELAYUNIT.ms));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Restoring here covers the title-bar close, Escape and any other path that skips
                // OK.
                if (!m_bApplied)
                {
                    m_gc.CalibrationGain = m_dCalibrationGain;
                    m_gc.ReceiveDelay = m_nReceiveDelay;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Opens a single-value entry seeded with the current gain and, on confirm, clamps it to
        /// ±120 dB; for example, 150 becomes 120.0 and -200 becomes -120.0.
        /// </summary>
        private void m_btnAmplitude_Click(object sender, RoutedEventArgs e)
        {
            string strTitle = "Amplitude Setting";
            string strCaption = String.Format("{0} (dB)", "Amplitude");
            SingleValueDlg dlg = new SingleValueDlg(strTitle, strCaption, m_gc.CalibrationGain);
            dlg.Owner = Window.GetWindow(this);
            // A cancelled entry leaves the gain untouched.
            if ((bool)dlg.ShowDialog())
            {
                double dVal = dlg.Value;
                if (dVal > 120.0)
                {
                    dVal = 120.0;
                }
                else if (dVal < -120.0)
                {
                    dVal = -120.0;
                }
                m_gc.CalibrationGain = dVal;
                m_btnAmplitude.Content = String.Format("{0:F1}", m_gc.CalibrationGain);
            }
        }

        /// <summary>
        /// Steps the gain by 1 dB per spin click, and the button text follows each change.
        /// </summary>
        private void m_spnAmplitude_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Object.Equals(e.OriginalSource, SpinButton.CLICK.UP))
                {
                    // The step is allowed only while the gain is below 120; a value such as 119.5
                    // still steps once to 120.5.
                    if (m_gc.CalibrationGain < 32767 && m_gc.CalibrationGain < 120.0)
                    {
                        m_gc.CalibrationGain += 1;
                        m_btnAmplitude.Content = String.Format("{0:F1}", m_gc.CalibrationGain);
                    }
                }
                else if (Object.Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                {
                    // Down steps stop once the gain is at or below -120.
                    if (m_gc.CalibrationGain > -120.0)
                    {
                        m_gc.CalibrationGain -= 1;
                        m_btnAmplitude.Content = String.Format("{0:F1}", m_gc.CalibrationGain);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Edits the delay in milliseconds, then converts it back to a step position with 32767
        /// passed as the upper limit.
        /// </summary>
        private void m_btnReceiveDelay_Click(object sender, RoutedEventArgs e)
        {
            string strTitle = "Receive Delay Setting";
            string strCaption = String.Format("{0} (ms)", "Time");
            SingleValueDlg dlg = new SingleValueDlg(strTitle, strCaption, DelayHelper.GetDelayValue(m_gc.ReceiveDelay, DELAYUNIT.ms));
            dlg.Owner = Window.GetWindow(this);
            if ((bool)dlg.ShowDialog())
            {
                int iPos = DelayHelper.GetDelayPos(dlg.Value, DELAYUNIT.ms, 32767);
                // Clamping to 0..32767 keeps the value inside UInt16, so the conversion below
                // cannot throw.
                if (iPos < 0)
                {
                    iPos = 0;
                }
                else if (iPos > 32767)
                {
                    iPos = 32767;
                }
                m_gc.ReceiveDelay = Convert.ToUInt16(iPos);
                // The label is rebuilt from the stored step, so it shows the value the step
                // actually holds rather than what was typed.
                m_btnReceiveDelay.Content = String.Format("{0:F3}", DelayHelper.GetDelayValue(m_gc.ReceiveDelay, DELAYUNIT.ms));
            }
        }

        /// <summary>
        /// Moves the receive delay by one raw step per click, within 0..32767.
        /// </summary>
        private void m_spnReceiveDelay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Object.Equals(e.OriginalSource, SpinButton.CLICK.UP))
                {
                    if (m_gc.ReceiveDelay < 32767)
                    {
                        m_gc.ReceiveDelay += 1;
                        m_btnReceiveDelay.Content = String.Format("{0:F3}", DelayHelper.GetDelayValue(m_gc.ReceiveDelay, DELAYUNIT.ms));
                    }
                }
                else if (Object.Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
                {
                    // Checking for zero first keeps the UInt16 from wrapping round to 65535.
                    if (m_gc.ReceiveDelay > 0)
                    {
                        m_gc.ReceiveDelay -= 1;
                        m_btnReceiveDelay.Content = String.Format("{0:F3}", DelayHelper.GetDelayValue(m_gc.ReceiveDelay, DELAYUNIT.ms));
                    }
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
                // Must be set before Close, because Close raises Window_Closed, which reads this
                // flag.
                m_bApplied = true;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
    }
}
