/*
 * Dialog for editing a graph's frequency range, vertical range and vertical step through a shared
 * GraphMinMax object. The constructor records the object's Horz, Vert and StepY values. Each
 * button opens a SingleValueDlg, and each spin control sends an increment or decrement command.
 * Both kinds of edit write straight into the shared object and then refresh the button text from
 * it. Closing with OK keeps those edits, while any other way of closing makes Window_Closed put
 * the recorded values back. Labels and units follow the object's GraphType.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data.Properties;

namespace MELDARIA.EQCtrl
{
    public partial class GraphScaleDlg : Window
    {
        /// <summary>
        /// Every handler writes to this object directly. The three fields below exist only so those
        /// writes can be undone.
        /// </summary>
        protected GraphMinMax m_grpMinMax;
        /// <summary>
        /// Values read from the shared object at construction. Window_Closed assigns them back
        /// unless OK was clicked.
        /// </summary>
        protected Range m_horz;
        protected Range m_vert;
        protected double m_dStepY;
        /// <summary>
        /// Only the OK button sets this. It stays false for any other close, which makes
        /// Window_Closed restore the recorded values.
        /// </summary>
        protected bool m_bApplied;

        public GraphScaleDlg(GraphMinMax gmm)
        {
            try
            {
                InitializeComponent();

                // Texts come from the resource table so the dialog follows the application's
                // language. Window_Loaded replaces m_grpY's header again for the three known graph
                // types.
                this.Title = MELDARIA.LANVEMEX.Data.Properties.Resources.SCALE;
                this.m_grpFreq.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.EQ_FREQ_SCALE;
                this.m_grpY.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.EQ_GAIN_SCALE;
                this.m_btnOK.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OK;
                this.m_btnCancel.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.CANCEL;

                // Recorded before any handler can run, so Window_Closed has the starting state to
                // return to.
                m_grpMinMax = gmm;
                m_horz = gmm.Horz;
                m_vert = gmm.Vert;
                m_dStepY = gmm.StepY;
            }
            catch (Exception exp)
            {
                // Failures here are logged and passed on to the caller. Every handler below, by
                // contrast, logs the error and carries on.
                LoggingHelper.ErrorLog(exp);
                throw exp;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Adds the unit to the vertical group header: dB, deg. or ms. Any other GraphType
                // keeps the gain-scale header set in the constructor.
                switch (m_grpMinMax.GraphType)
                {
                    case GraphTypeMode.Amplitude:
                        m_grpY.Header = string.Format("{0} (dB)", LANVEMEX.Data.Properties.Resources.IDS_AMPLITUDE);
                        break;
                    case GraphTypeMode.Phase:
                        m_grpY.Header = string.Format("{0} (deg.)", LANVEMEX.Data.Properties.Resources.IDS_PHASE);
                        break;
                    case GraphTypeMode.GroupDelay:
                        m_grpY.Header = string.Format("{0} (ms)", LANVEMEX.Data.Properties.Resources.IDS_GROUPDELAY);
                        break;
                }

                // At load time the recorded fields and the shared object still match, so reading
                // m_horz here shows the same values as m_grpMinMax would.
                m_btnFreqMin.Content = Logic.EQPointObj.GetFreqText(m_horz.dMin);
                m_btnFreqMax.Content = Logic.EQPointObj.GetFreqText(m_horz.dMax);

                // F1 shows one decimal place, so a top of 12.34 appears as 12.3.
                m_btnYTop.Content = string.Format("{0:F1}", m_grpMinMax.Vert.dMax);
                m_btnYBottom.Content = string.Format("{0:F1}", m_grpMinMax.Vert.dMin);
                m_btnYStep.Content = string.Format("{0:F1}", m_grpMinMax.StepY); 
            }
            catch (Exception exp)
            {
                // A failure while filling the texts is only logged, so the dialog still opens with
                // whatever was set before the failure.
                LoggingHelper.ErrorLog(exp);
            }
           
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Restores the recorded values when the dialog closes without OK, which undoes
                // every button and spin edit made while it was open.
                if (!m_bApplied)
                {
                    m_grpMinMax.Horz = m_horz;
                    m_grpMinMax.Vert = m_vert;
                    m_grpMinMax.StepY = m_dStepY;
                }
            }
            catch (Exception exp)
            {
                // If restoring fails, the error is logged and the window still closes.
                LoggingHelper.ErrorLog(exp);
            }
        }

        private void m_btnFreqMin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The value dialog opens on the current minimum. Cancelling it leaves the range
                // untouched.
                double dValue = m_grpMinMax.Horz.dMin;
                SingleValueDlg dlg = new SingleValueDlg("Frequency Setting", "Frequency(Hz) ", dValue);
                // Making this window the owner keeps the value dialog in front of it while
                // ShowDialog blocks.
                dlg.Owner = Window.GetWindow(this);
                if (dlg.ShowDialog() == true)
                {
                    // The button text is read back from the shared object rather than taken from
                    // dlg.Value, so it shows what SetFreqMin stored.
                    m_grpMinMax.SetFreqMin(dlg.Value);
                    m_btnFreqMin.Content = Logic.EQPointObj.GetFreqText(m_grpMinMax.Horz.dMin);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        private void m_spnFreqMin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Compares OriginalSource with the UP and DOWN markers to tell which half of the
                // spin button was pressed. Any other source does nothing.
                if (Object.Equals(e.OriginalSource, LegacyControls.SpinButton.CLICK.UP))
                {
                    // FuncXRange decides the size of each step. The button then shows the
                    // resulting minimum.
                    m_grpMinMax.FuncXRange(XRangeCommand.INC_FREQ_MIN);
                    m_btnFreqMin.Content = Logic.EQPointObj.GetFreqText(m_grpMinMax.Horz.dMin);
                }
                else if (Object.Equals(e.OriginalSource, LegacyControls.SpinButton.CLICK.DOWN))
                {
                    m_grpMinMax.FuncXRange(XRangeCommand.DEC_FREQ_MIN);
                    m_btnFreqMin.Content = Logic.EQPointObj.GetFreqText(m_grpMinMax.Horz.dMin);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        private void m_btnFreqMax_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double dValue = m_grpMinMax.Horz.dMax;
                // Follows the same flow as the minimum button, but takes the title and prompt from
                // resources and stores the result through SetFreqMax.
                SingleValueDlg dlg = new SingleValueDlg(LANVEMEX.Data.Properties.Resources.IDS_FREQUENCY, LANVEMEX.Data.Properties.Resources.IDS_FREQUENCY_HZ, dValue);
                dlg.Owner = Window.GetWindow(this);
                if (dlg.ShowDialog() == true)
                {
                    m_grpMinMax.SetFreqMax(dlg.Value);
                    m_btnFreqMax.Content = Logic.EQPointObj.GetFreqText(m_grpMinMax.Horz.dMax);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        private void m_spnFreqMax_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Object.Equals(e.OriginalSource, LegacyControls.SpinButton.CLICK.UP))
                {
                    // Mirrors the minimum spin handler but sends the commands for the maximum.
                    m_grpMinMax.FuncXRange(XRangeCommand.INC_FREQ_MAX);
                    m_btnFreqMax.Content = Logic.EQPointObj.GetFreqText(m_grpMinMax.Horz.dMax);
                }
                else if (Object.Equals(e.OriginalSource, LegacyControls.SpinButton.CLICK.DOWN))
                {
                    m_grpMinMax.FuncXRange(XRangeCommand.DEC_FREQ_MAX);
                    m_btnFreqMax.Content = Logic.EQPointObj.GetFreqText(m_grpMinMax.Horz.dMax);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        private void m_btnYTop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sTitle = string.Empty;
                string sContent = string.Empty;
                // Title and prompt depend on GraphType: the prompt is the label's content followed
                // by the unit. For any other GraphType both stay empty.
                switch (m_grpMinMax.GraphType)
                {
                    case GraphTypeMode.Amplitude:
                        sTitle = LANVEMEX.Data.Properties.Resources.IDS_AMPLITUDE;
                        sContent = string.Format("{0} (dB)", m_lblYTop.Content);
                        break;
                    case GraphTypeMode.Phase:
                        sTitle = LANVEMEX.Data.Properties.Resources.IDS_PHASE;
                        sContent = string.Format("{0} (deg.)", m_lblYTop.Content);
                        break;
                    case GraphTypeMode.GroupDelay:
                        sTitle = LANVEMEX.Data.Properties.Resources.IDS_GROUPDELAY;
                        sContent = string.Format("{0} (ms)", m_lblYTop.Content);
                        break;
                }

                double dValue = m_grpMinMax.Vert.dMax;
                SingleValueDlg dlg = new SingleValueDlg(sTitle, sContent, dValue);
                dlg.Owner = Window.GetWindow(this);
                if (dlg.ShowDialog() == true)
                {
                    // The top is stored as Vert.dMax and read back for display, as with the
                    // frequency buttons.
                    m_grpMinMax.SetYMax(dlg.Value);
                    m_btnYTop.Content = string.Format("{0:F1}", m_grpMinMax.Vert.dMax);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        private void m_spnYTop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Object.Equals(e.OriginalSource, LegacyControls.SpinButton.CLICK.UP))
                {
                    // Top spin commands go through FuncYRange, and the display is refreshed from
                    // Vert.dMax.
                    m_grpMinMax.FuncYRange(YRangeCommand.INC_TOP);
                    m_btnYTop.Content = string.Format("{0:F1}", m_grpMinMax.Vert.dMax);
                }
                else if (Object.Equals(e.OriginalSource, LegacyControls.SpinButton.CLICK.DOWN))
                {
                    m_grpMinMax.FuncYRange(YRangeCommand.DEC_TOP);
                    m_btnYTop.Content = string.Format("{0:F1}", m_grpMinMax.Vert.dMax);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        private void m_btnYBottom_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sTitle = string.Empty;
                string sContent = string.Empty;
                // Same title and prompt rules as the top button, but built from the bottom label.
                switch (m_grpMinMax.GraphType)
                {
                    case GraphTypeMode.Amplitude:
                        sTitle = LANVEMEX.Data.Properties.Resources.IDS_AMPLITUDE;
                        sContent = string.Format("{0} (dB)", m_lblYBottom.Content);
                        break;
                    case GraphTypeMode.Phase:
                        sTitle = LANVEMEX.Data.Properties.Resources.IDS_PHASE;
                        sContent = string.Format("{0} (deg.)", m_lblYBottom.Content);
                        break;
                    case GraphTypeMode.GroupDelay:
                        sTitle = LANVEMEX.Data.Properties.Resources.IDS_GROUPDELAY;
                        sContent = string.Format("{0} (ms)", m_lblYBottom.Content);
                        break;
                }

                double dValue = m_grpMinMax.Vert.dMin;
                SingleValueDlg dlg = new SingleValueDlg(sTitle, sContent, dValue);
                dlg.Owner = Window.GetWindow(this);
                if (dlg.ShowDialog() == true)
                {
                    // The bottom is stored as Vert.dMin and read back for display.
                    m_grpMinMax.SetYMin(dlg.Value);
                    m_btnYBottom.Content = string.Format("{0:F1}", m_grpMinMax.Vert.dMin);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }
        
        private void m_spnYBottom_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Object.Equals(e.OriginalSource, LegacyControls.SpinButton.CLICK.UP))
                {
                    // Bottom spin commands change Vert.dMin through FuncYRange.
                    m_grpMinMax.FuncYRange(YRangeCommand.INC_BOTTOM);
                    m_btnYBottom.Content = string.Format("{0:F1}", m_grpMinMax.Vert.dMin);
                }
                else if (Object.Equals(e.OriginalSource, LegacyControls.SpinButton.CLICK.DOWN))
                {
                    m_grpMinMax.FuncYRange(YRangeCommand.DEC_BOTTOM);
                    m_btnYBottom.Content = string.Format("{0:F1}", m_grpMinMax.Vert.dMin);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        private void m_btnYStep_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sTitle = string.Empty;
                string sContent = string.Empty;
                // Built the same way as for top and bottom, so the step is prompted in the same
                // unit as the vertical values.
                switch (m_grpMinMax.GraphType)
                {
                    case GraphTypeMode.Amplitude:
                        sTitle = LANVEMEX.Data.Properties.Resources.IDS_AMPLITUDE;
                        sContent = string.Format("{0} (dB)", m_lblYStep.Content);
                        break;
                    case GraphTypeMode.Phase:
                        sTitle = LANVEMEX.Data.Properties.Resources.IDS_PHASE;
                        sContent = string.Format("{0} (deg.)", m_lblYStep.Content);
                        break;
                    case GraphTypeMode.GroupDelay:
                        sTitle = LANVEMEX.Data.Properties.Resources.IDS_GROUPDELAY;
                        sContent = string.Format("{0} (ms)", m_lblYStep.Content);
                        break;
                }

                double dValue = m_grpMinMax.StepY;
                SingleValueDlg dlg = new SingleValueDlg(sTitle, sContent, dValue);
                dlg.Owner = Window.GetWindow(this);
                if (dlg.ShowDialog() == true)
                {
                    // SetYStep stores the step in StepY, which is shown with one decimal place
                    // like the range values.
                    m_grpMinMax.SetYStep(dlg.Value);
                    m_btnYStep.Content = string.Format("{0:F1}", m_grpMinMax.StepY);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        private void m_spnYStep_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Object.Equals(e.OriginalSource, LegacyControls.SpinButton.CLICK.UP))
                {
                    // The step goes through FuncYStep rather than FuncYRange, although its
                    // commands also come from YRangeCommand.
                    m_grpMinMax.FuncYStep(YRangeCommand.INC_YSTEP);
                    m_btnYStep.Content = string.Format("{0:F1}", m_grpMinMax.StepY);
                }
                else if (Object.Equals(e.OriginalSource, LegacyControls.SpinButton.CLICK.DOWN))
                {
                    m_grpMinMax.FuncYStep(YRangeCommand.DEC_YSTEP);
                    m_btnYStep.Content = string.Format("{0:F1}", m_grpMinMax.StepY);
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        private void m_btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Must be set before Close, because Close raises Closed and Window_Closed checks
                // this flag there.
                m_bApplied = true;
                Close();
            }
            catch (Exception exp)
            {
                // If closing fails, the error is logged and the dialog stays open.
                LoggingHelper.ErrorLog(exp);
            }
        }
    } 
}
