/*
 * Edits one preset memory's cross-fade time, or a shared time for all memories when MemoryNo is
 * -1. CrossFadeTime holds the time as whole tenths of a second, and the text box shows it as
 * seconds with one decimal. Every text change goes through the TextChanged handler, which reparses
 * the text, updates Valid and the border, and raises ValueChanged; typing, the spin buttons,
 * CopyTo and the TrueForAll methods all cause such changes. In the all-memories mode the text may
 * also be "----", meaning the memories hold differing times.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data.Properties;
using MELDARIA.LegacyControls;

namespace MELDARIA.PresetHelper
{
    public partial class PresetCrossFadePanel : UserControl
    {
        #region Public page's value & property

        public int MemoryNo { get; private set; }

        /// <summary>
        /// Counts tenths of a second, and is overwritten only when the text parses into range, so
        /// an invalid entry keeps the last valid value.
        /// </summary>
        public int CrossFadeTime { get; set; }

        public bool Valid { get; private set; }

        /// <summary>
        /// Captured on Loaded so that the red error border can be undone.
        /// </summary>
        private Brush NormalBrush { get; set; }

        // Create a custom routed event
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PresetCrossFadePanel));

        public event RoutedEventHandler ValueChanged
        {
            add { this.AddHandler(ValueChangedEvent, value); }
            remove { this.RemoveHandler(ValueChangedEvent, value); }
        }

        #endregion

        public PresetCrossFadePanel(int nMemoryNo, int nCrossFadeTime)
        {
            try
            {
                InitializeComponent();

                MemoryNo = nMemoryNo;
                CrossFadeTime = nCrossFadeTime;
                Valid = true;

                if (MemoryNo == -1)
                {
                    m_lblTitle.Visibility = System.Windows.Visibility.Visible;
                    m_lblTitle.Text = string.Format("All : ");
                }

                // Converts tenths to seconds: 25 becomes "2.5".
                m_edtTime.Text = string.Format("{0:F1}", System.Convert.ToDouble(nCrossFadeTime) / 10);
                this.m_edtTime.SelectAll();
            }
            catch (Exception ex)
            {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (MemoryNo == -1)
            {
                m_edtTime.Focus();
            }

            NormalBrush = m_edtTime.BorderBrush;
        }

        private void m_edtTime_LostFocus(object sender, RoutedEventArgs e)
        {
            m_edtTime.SelectAll();
        }

        private void m_edtTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            bool bValid = false;

            // The placeholder counts as valid only in the all-memories mode; in any other panel it
            // fails the parse below.
            if (this.MemoryNo == -1 &&
                this.m_edtTime.Text.Equals("----"))
            {
                this.Valid = true;
                this.RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
                return;
            }

            double dTime = 0;

            if (double.TryParse(m_edtTime.Text, out dTime) == true &&
                dTime >= 0 &&
                dTime <= 10)
            {
                bValid = true;

                // Convert.ToInt32 rounds halves to even, so 2.25 seconds becomes 22, not 23.
                CrossFadeTime = System.Convert.ToInt32(dTime * 10);
            }

            // The border changes only when validity flips, so the saved normal brush stays correct
            // for the restore.
            if (Valid != bValid)
            {
                if (bValid == false)
                {
                    this.m_edtTime.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
                    this.m_edtTime.BorderThickness = new System.Windows.Thickness(2);
                }
                else
                {
                    this.m_edtTime.BorderBrush = this.NormalBrush;
                    this.m_edtTime.BorderThickness = new System.Windows.Thickness(1);
                }

                Valid = bValid;
            }

            this.RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
        }

        private void m_spnTime_Click(object sender, RoutedEventArgs e)
        {
            if (this.m_edtTime.Text.Equals("----"))
            {
                m_edtTime.Text = string.Format("{0:F1}", System.Convert.ToDouble(0) / 10);

                return;
            }

            int nValue = 0;

            // Up moves to the next multiple of 5 tenths: 23 gives 25, and 25 or 27 gives 30.
            if (object.Equals(e.OriginalSource, SpinButton.CLICK.UP))
            {
                int nRemainder = this.CrossFadeTime % 10;

                if (nRemainder < 5)
                {
                    nValue = this.CrossFadeTime / 10 * 10 + 5;
                }
                else
                {
                    nValue = this.CrossFadeTime / 10 * 10 + 10;
                }
            }
            else if (object.Equals(e.OriginalSource, SpinButton.CLICK.DOWN))
            {
                // Down moves to the previous multiple of 5 tenths: 30 gives 25, 23 or 25 gives 20,
                // and 27 gives 25.
                int nRemainder = this.CrossFadeTime % 10;

                if (nRemainder == 0)
                {
                    nValue = this.CrossFadeTime - 5;
                }
                else if (nRemainder <= 5)
                {
                    nValue = this.CrossFadeTime / 10 * 10;
                }
                else
                {
                    nValue = this.CrossFadeTime / 10 * 10 + 5;
                }
            }

            // Steps below 0.0 or above 10.0 are ignored, so down from 0 (giving -5) leaves the
            // text as it is.
            if (nValue >= 0 && nValue <= 100)
            {
                m_edtTime.Text = string.Format("{0:F1}", System.Convert.ToDouble(nValue) / 10);
            }
        }

        /// <summary>
        /// Copies the given panel's text into this panel, skipping the placeholder; TextChanged
        /// then reparses the new text.
        /// </summary>
        public void CopyTo(PresetCrossFadePanel source)
        {
            if (source.m_edtTime.Text.Equals("----") == false)
            {
                this.m_edtTime.Text = source.m_edtTime.Text;
            }
        }

        /// <summary>
        /// Shows a common time given in tenths, which TextChanged parses back into CrossFadeTime.
        /// </summary>
        public void EnableTrueForAll(int nSameValue)
        {
            this.m_edtTime.Text = string.Format("{0:F1}", System.Convert.ToDouble(nSameValue) / 10);
        }

        /// <summary>
        /// Shows the placeholder that marks differing times.
        /// </summary>
        public void DisableTrueForAll()
        {
            this.m_edtTime.Text = "----";
        }
    }
}
