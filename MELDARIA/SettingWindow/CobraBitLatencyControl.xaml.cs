/*
 * Shows a group of radio buttons for the CobraNet bit-latency setting and reports the choice back
 * through two integer properties, Resolution (row) and Latency (column). The constructor checks
 * the button for the given pair and can disable the whole group with an explanatory tooltip. After
 * that, each Checked event recomputes both properties from whichever button is now checked.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using System.Windows.Shapes;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using RowDefinition = System.Windows.Controls.RowDefinition;
using Path = System.Windows.Shapes.Path;
using Brushes = System.Windows.Media.Brushes;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// CobraBitLatencyCtrl.xaml の相互作用ロジック
    /// </summary>
    public partial class CobraBitLatencyCtrl : UserControl
    {
        /// <summary>
        /// Lookup table indexed [Resolution, Latency]; it is used only in the constructor to find
        /// the button to pre-check.
        /// </summary>
        private RadioButton[,] m_rbResolutionLatencyArray;

        public CobraBitLatencyCtrl(int nLatency, int nResolution, bool bEnabled)
        {
            try
            {
                InitializeComponent();

                // Row 0 holds the three "20" buttons and row 1 the two "24" buttons; slot [1, 0]
                // is null, so resolution 1 with latency 0 has no button.
                m_rbResolutionLatencyArray = new RadioButton[2, 3] { { m_rb20_533, m_rb20_267, m_rb20_133 }, 
                                                           { null, m_rb24_267, m_rb24_133 } };
                this.Latency = nLatency;
                this.Resolution = nResolution;

                // Arguments outside 0..1 for resolution or 0..2 for latency throw here; the catch
                // below only logs, so the rest of the setup is skipped.
                RadioButton rb = m_rbResolutionLatencyArray[this.Resolution, this.Latency];
                // For the pair (1, 0) the slot is null and no button is pre-checked, though the
                // properties still hold 1 and 0.
                if (rb != null) rb.IsChecked = true;

                //グループボックスのヘッダー文字列を設定
                m_gbBitLatency.Header = Properties.Resources.CobraNetBitLatency;
                
                
                // Disabling the group box greys out every radio button inside it while the control
                // itself stays enabled.
                m_gbBitLatency.IsEnabled = bEnabled;
                if (!bEnabled)
                {
                    // The tooltip is set on the control itself rather than on the disabled group
                    // box.
                    System.Windows.Controls.ToolTip ttip = new System.Windows.Controls.ToolTip();
                    ttip.Content = Properties.Resources.MES_ONLINE_DISABLE;
                    this.ToolTip = ttip;
                }
            }
            catch (Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }

        /// <summary>速度</summary>
        public int Latency{ get; private set; }
        /// <summary>解像度</summary>
        public int Resolution { get; private set; }

        /// <summary>
        /// Any exception from the recomputation is logged and swallowed, so the radio selection
        /// stays as the user left it.
        /// </summary>
        private void m_rbBitLatency_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBitLatency();
            }
            catch (Exception exception)
            {
                LoggingHelper.ErrorLog(exception);
            }
        }

        /// <summary>解像度とレイテンシ情報を取得する</summary>
        private void CheckBitLatency()
        {
            //解像度
            if (m_rb20_533.IsChecked == true ||
                m_rb20_267.IsChecked == true ||
                m_rb20_133.IsChecked == true)
            {
                // If no button is checked, neither branch runs and Resolution and Latency keep
                // their previous values.
                Resolution = 0;
            }
            else if (m_rb24_267.IsChecked == true ||
                m_rb24_133.IsChecked == true )
            {
                Resolution = 1;
            }

            //レイテンシ
            if (m_rb20_533.IsChecked == true)
            {
                // Latency is the column: checking m_rb24_133, for example, gives Resolution 1 and
                // Latency 2.
                Latency = 0;
            }
            else if (m_rb20_267.IsChecked == true ||
                     m_rb24_267.IsChecked == true )
            {
                Latency = 1;
            }
            else if (m_rb20_133.IsChecked == true ||
                     m_rb24_133.IsChecked == true )
            {
                Latency = 2;
            }

        }
    }
}
