/*
 * Holds a dialog that edits the CobraNet bundle numbers of four channels (Rx A/B, Tx A/B), along
 * with bit latency, resolution and priority settings taken from two child controls. The
 * constructor fills the bundle boxes from the caller's dictionary and disables boxes for channels
 * missing from it. It then focuses the first enabled box and adds the latency and priority
 * controls to the advanced panel. Text changes and the priority control's check event both run
 * CheckEntries. CheckEntries validates every box, writes the accepted numbers into BundleNoResult,
 * and enables OK only when everything passes. After the dialog closes with a true DialogResult,
 * the caller reads BundleNoResult and the three other result properties.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// Interaction logic for CobraBundleSetting.xaml
    /// </summary>
    public partial class CobraBundleSetting : Window
    {
        private CobraBitLatencyCtrl m_ctrlBitLatency;
        private CobraPriorityCtrl m_ctrlPriority;
        /// <summary>
        /// Maps each CobraNet channel to its bundle text box. CheckEntries walks this map, so its
        /// keys are exactly the set of bundle numbers that can be validated and reported.
        /// </summary>
        private Dictionary<MELDARIA.LANVEMEX.Data.PhysicalNo, System.Windows.Controls.TextBox> m_dicBandleNo = new Dictionary<MELDARIA.LANVEMEX.Data.PhysicalNo, System.Windows.Controls.TextBox>();

        public CobraBundleSetting( 
            MELDARIA.LANVEMEX.Data.UnitIDType nUnitID, Dictionary<MELDARIA.LANVEMEX.Data.PhysicalNo, int> dicBundleNo, int nLatency, int nResolution, bool bEnabled )
        {
            try
            {
                InitializeComponent();

                // Starts empty. Only CheckEntries adds entries, so a channel appears here once its
                // box has been checked.
                BundleNoResult = new Dictionary<MELDARIA.LANVEMEX.Data.PhysicalNo, int>();
                m_dicBandleNo[MELDARIA.LANVEMEX.Data.PhysicalNo.CobraRxA] = m_edtRxA;
                m_dicBandleNo[MELDARIA.LANVEMEX.Data.PhysicalNo.CobraRxB] = m_edtRxB;
                m_dicBandleNo[MELDARIA.LANVEMEX.Data.PhysicalNo.CobraTxA] = m_edtTxA;
                m_dicBandleNo[MELDARIA.LANVEMEX.Data.PhysicalNo.CobraTxB] = m_edtTxB;
                // Each channel yielded by CobraNetEnumeration must be one of the four keys mapped
                // above, or the indexer below throws.
                foreach( MELDARIA.LANVEMEX.Data.PhysicalNo cobraNet in MELDARIA.LANVEMEX.Data.DataConst.CobraNetEnumeration() )
                {
                    if( dicBundleNo.ContainsKey( cobraNet))
                    {
                        m_dicBandleNo[cobraNet].Text = dicBundleNo[cobraNet].ToString();
                    }
                    else
                    {
                        // A channel the caller did not supply keeps its XAML text and is disabled.
                        // CheckEntries still reads it, so an empty disabled box reports 0.
                        m_dicBandleNo[cobraNet].IsEnabled = false;
                    }
                }

                // Preselects the text of every enabled box so that typing replaces the existing
                // number instead of appending to it.
                foreach( System.Windows.Controls.TextBox tb in m_dicBandleNo.Values )
                {
                    if( tb.IsEnabled == true )
                    {
                        tb.SelectAll();
                    }
                }

                // Focuses only the first enabled box in the map's order, for example RxB when RxA
                // is disabled.
                foreach( TextBox tb in m_dicBandleNo.Values )
                {
                    if( tb.IsEnabled == true )
                    {
                        tb.Focus();
                        break;
                    }
                }

                // Create and Add the Cobra Net Bit Latency Control
                m_ctrlBitLatency = new CobraBitLatencyCtrl( nLatency, nResolution, bEnabled );
                m_ctrlBitLatency.VerticalAlignment = VerticalAlignment.Top;                
                m_stackAdvanced.Children.Add( m_ctrlBitLatency );

                 // Create and Add the Cobra Net Priority Control
                m_ctrlPriority = new CobraPriorityCtrl( nUnitID,bEnabled );
                // When the priority control reports a check, validation runs again, so the OK
                // button follows both the bundle boxes and the priority state.
                m_ctrlPriority.CobraPriorityCheckOk += new RoutedEventHandler( m_ctrlPriority_CobraPriorityCheckOk );
                m_stackAdvanced.Children.Add( m_ctrlPriority );

                Title = Properties.Resources.CobraNetBundleSetting;
                m_tbInputA.Text = Properties.Resources.CobraNetInputA;
                m_tbInputB.Text = Properties.Resources.CobraNetInputB;
                m_tbOutputA.Text = Properties.Resources.CobraNetOutputA;
                m_tbOutputB.Text = Properties.Resources.CobraNetOutputB;
                m_gbBundleNum.Header = Properties.Resources.BundleNumber;
                m_tbMultiBundle.Text = Properties.Resources.BundleMulticast;
                m_tbUniBundle.Text = Properties.Resources.BundleUnicast;

                m_lblAdvanced.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.AdvancedSetting;
                m_btnOK.Content = Properties.Resources.OK;
                m_btnCancel.Content = Properties.Resources.Cancel;

            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
                throw ex;
            }
        }

        public Dictionary<MELDARIA.LANVEMEX.Data.PhysicalNo, int> BundleNoResult
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads the child control live rather than a stored copy, so the value is whatever the
        /// latency control currently holds.
        /// </summary>
        public int LatencyResult
        {
            get { return m_ctrlBitLatency.Latency; }
        }

        public int ResolutionResult
        {
            get { return m_ctrlBitLatency.Resolution; }
        }

        public int PriorityResult
        {
            get { return m_ctrlPriority.PriorityResult; }
        }

        /// <summary>
        /// Takes the TextBox from OriginalSource and selects all of its text. Sources that are not
        /// text boxes are ignored.
        /// </summary>
        private void ProcessLostFocus( object sender, RoutedEventArgs e )
        {
            try
            {
                System.Windows.Controls.TextBox edit = e.OriginalSource as System.Windows.Controls.TextBox;
                if( edit != null )
                {
                    edit.SelectAll();
                }
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }
        }

        private void ProcessTextChanged( object sender, TextChangedEventArgs e )
        {
            try
            {
                object o = e.OriginalSource;
                CheckEntries();
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }
        }

        private void m_ctrlPriority_CobraPriorityCheckOk( object sender, RoutedEventArgs e )
        {
            try
            {
                CheckEntries();
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }
        }

        private void m_btnOK_Click( object sender, RoutedEventArgs e )
        {
            try
            {
                this.DialogResult = true;
                this.Close();
            }
            catch ( Exception ex )
            {
                LoggingHelper.ErrorLog( ex );
            }
        }

        /// <summary>
        /// Runs over all boxes. An empty box stores 0. A number in 0..65279 is stored. Anything
        /// else blocks OK and leaves that channel's earlier stored value as it was. For example,
        /// "12345" stores 12345, "" stores 0, and "70000" or "abc" disables OK.
        /// </summary>
        public void CheckEntries()
        {
            bool bCanClose = true;
            int nResult;
            foreach( KeyValuePair<MELDARIA.LANVEMEX.Data.PhysicalNo, System.Windows.Controls.TextBox> pair in m_dicBandleNo )
            {
                System.Windows.Controls.TextBox edit = pair.Value;
                if( edit.Text.Length > 0 )
                {
                    if( !IsValidEntry( edit.Text, 0, 65279, out nResult ) )
                    {
                        bCanClose = false;
                    }  
                    else
                    {
                        BundleNoResult[pair.Key] = nResult;
                    }
                }
                else
                {
                    BundleNoResult[pair.Key] = 0;
                }
            }

            // m_ctrlPriority is null until the constructor creates it, so a check that runs before
            // that skips the priority test.
            if( m_ctrlPriority != null && m_ctrlPriority.EnableOK == false )
            {
                bCanClose = false;
            }

            m_btnOK.IsEnabled = bCanClose;
        }

        /// <summary>
        /// Both limits are inclusive. For example, "65279" passes and "65280" fails. nResult holds
        /// the parsed number even when it is out of range, for example -5 for "-5", and 0 when
        /// parsing fails.
        /// </summary>
        public static bool IsValidEntry( string sEntry, int nMin, int nMax, out int nResult )
        {
            if( int.TryParse( sEntry, out nResult ) &&
                nResult >= nMin && nResult <= nMax )
            {
                return true;
            }
            return false;
        }
    }
}
