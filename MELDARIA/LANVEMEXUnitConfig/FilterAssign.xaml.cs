/*
 * User control for picking one value of 0, 6, 12, 18 or 24 for a single channel through a group of
 * radio buttons. The constructor fixes the channel's area, number and physical position and shows
 * a title built from them. For inputs it also hides the 12, 18 and 24 choices. Selection converts
 * between the checked button and the number. Each change reported to the handler raises the
 * bubbling SelectionChanged routed event, and a parent can call CheckRemain with a remaining count
 * to disable the choices that count cannot cover.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// FilterAssign.xaml の相互作用ロジック
    /// </summary>
    public partial class FilterAssign : UserControl
    {
        /// <summary>
        /// Registered with Bubble routing, so handlers on any ancestor element receive it after
        /// this control raises it.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
       EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble,
       typeof(RoutedEventHandler), typeof(FilterAssign));


        public FilterAssign(CHAREA nChArea, int nChannel, PhysicalNo nPhysicalNo)
        {
            try
            {
                // Must run first, because the named buttons and the title label used just below
                // are created here.
                InitializeComponent();

                ChArea = nChArea;
                Channel = nChannel;
                PhysicalNo = nPhysicalNo;
                this.m_lblTitle.Text = GetTitle(nChArea, nChannel, nPhysicalNo);
                if (nChArea == CHAREA.Input)
                {
                    m_rdb12.Visibility = Visibility.Hidden;
                    m_rdb18.Visibility = Visibility.Hidden;
                    m_rdb24.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception e)
            {
                // Failures are logged and then thrown again to the caller.
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        public int Selection
        {
            get
            {
                // Buttons are tested from 6 upwards and the first checked one wins. When none of
                // the four is checked, including when the 0 button is, the result is 0.
                if (this.m_rdb6.IsChecked == true)
                {
                    return 6;
                }
                else if (this.m_rdb12.IsChecked == true)
                {
                    return 12;
                }
                else if (this.m_rdb18.IsChecked == true)
                {
                    return 18;
                }
                else if (this.m_rdb24.IsChecked == true)
                {
                    return 24;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // Any value other than 6, 12, 18 or 24, such as 7 or -1, checks the 0 button.
                switch (value)
                {
                    case 6:
                        this.m_rdb6.IsChecked = true;
                        break;
                    case 12:
                        this.m_rdb12.IsChecked = true;
                        break;
                    case 18:
                        this.m_rdb18.IsChecked = true;
                        break;
                    case 24:
                        this.m_rdb24.IsChecked = true;
                        break;
                    default:
                        this.m_rdb0.IsChecked = true;
                        break;
                }
            }
        }

        public CHAREA ChArea { get; private set; }
        public int Channel { get; private set; }
        public PhysicalNo PhysicalNo { get; private set; }


        #region "イベント処理"

        /// <summary>
        /// チェックボックス状態変化時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_chkSelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Raised for every change the handler receives, with this control as the source.
                this.RaiseEvent(new RoutedEventArgs(FilterAssign.SelectionChangedEvent, this));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion

        public void CheckRemain(int nRemainCount, bool bIsStereo)
        {
            bool bRdb6Enabled = true;
            bool bRdb12Enabled = true;
            bool bRdb18Enabled = true;
            bool bRdb24Enabled = true;

            // The first pass disables every button above the current Selection and keeps those at
            // or below it. The 0 button is never touched.
            if (Selection < 24)
            {
                bRdb24Enabled = false;

                if (Selection < 18)
                {
                    bRdb18Enabled = false;

                    if (Selection < 12)
                    {
                        bRdb12Enabled = false;

                        if (Selection < 6)
                        {
                            bRdb6Enabled = false;
                        }
                    }
                }
            }

            // The second pass only re-enables buttons, up to the remaining count plus the current
            // value. Example: Selection 6 and nRemainCount 8 give 14, so 6 and 12 are enabled
            // while 18 and 24 stay off.
            if (bIsStereo == false)
            {
                if (nRemainCount + Selection >= 6)
                {
                    bRdb6Enabled = true;

                    if (nRemainCount + Selection >= 12)
                    {
                        bRdb12Enabled = true;

                        if (nRemainCount + Selection >= 18)
                        {
                            bRdb18Enabled = true;

                            if (nRemainCount + Selection >= 24)
                            {
                                bRdb24Enabled = true;
                            }
                        }
                    }
                }
            }
            else
            {
                // For stereo, the current value counts twice and each threshold is doubled.
                // Example: Selection 6 and nRemainCount 8 give 8 + 12 = 20, which reaches 12 but
                // not 24, so only 6 is enabled.
                if (nRemainCount + (Selection * 2) >= 12)
                {
                    bRdb6Enabled = true;

                    if (nRemainCount + (Selection * 2) >= 24)
                    {
                        bRdb12Enabled = true;

                        if (nRemainCount + (Selection * 2) >= 36)
                        {
                            bRdb18Enabled = true;

                            if (nRemainCount + (Selection * 2) >= 48)
                            {
                                bRdb24Enabled = true;
                            }
                        }
                    }
                }
            }

            // Hidden buttons still get their enabled state set here, and their visibility is not
            // changed.
            this.m_rdb6.IsEnabled = bRdb6Enabled;
            this.m_rdb12.IsEnabled = bRdb12Enabled;
            this.m_rdb18.IsEnabled = bRdb18Enabled;
            this.m_rdb24.IsEnabled = bRdb24Enabled;
        }

        private static string GetTitle(CHAREA nChArea, int nChannel, PhysicalNo nPhysicalNo)
        {
            // The range checks compare PhysicalNo values by their numeric order. Example: output
            // channel 5 on Slot2 gives "DSP#1:Audio Out:5".
            if (nChArea == CHAREA.Input)
            {
                // Inputs in Slot1 to Slot4, plus ConsoleIn, are labelled DSP#1; the rest of the
                // range is labelled DSP#2. Outside the range the title is empty.
                if (nPhysicalNo >= PhysicalNo.Slot1 && nPhysicalNo <= PhysicalNo.ConsoleIn)
                {
                    if (nPhysicalNo <= PhysicalNo.Slot4 || nPhysicalNo == PhysicalNo.ConsoleIn)
                    {
                        return string.Format("DSP#1:Audio In:{0}", nChannel);
                    }
                    else
                    {
                        return string.Format("DSP#2:Audio In:{0}", nChannel);
                    }
                }
            }
            else if (nChArea == CHAREA.Output)
            {
                // Outputs in Slot1 to Slot4 are labelled DSP#1; every other output is labelled
                // DSP#2.
                if (nPhysicalNo >= PhysicalNo.Slot1 && nPhysicalNo <= PhysicalNo.Slot4)
                {
                    return string.Format("DSP#1:Audio Out:{0}", nChannel);
                }
                else
                {
                    return string.Format("DSP#2:Audio Out:{0}", nChannel);
                }
            }

            // Reached for any area other than Input and Output, and for inputs outside the checked
            // range.
            return string.Empty;
        }


        #region "RoutedEventHander定義"

        /// <summary>
        /// CLR wrapper, so SelectionChanged can be subscribed with += or in XAML like an ordinary
        /// event.
        /// </summary>
        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        #endregion
    }
}
