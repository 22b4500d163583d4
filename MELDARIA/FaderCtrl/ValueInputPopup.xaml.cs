/*
 * An OK/Cancel button bar that turns each click into an OK or Canceled event for its owner; the
 * popup itself does nothing with any entered value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.WPFHelper;

namespace MELDARIA.FaderCtrl
{
    /// <summary>
    /// ValueInputPopup.xaml の相互作用ロジック
    /// </summary>
    public partial class ValueInputPopup : UserControl
    {
        public ValueInputPopup()
        {
            InitializeComponent();

            this.cmdCancel.Click += new RoutedEventHandler(cmdCancel_Click);
            this.cmdOK.Click += new RoutedEventHandler(cmdOK_Click);
        }

        /// <summary>
        /// OKボタンの処理コールバック
        /// </summary>
        public event EventHandler OK = null;

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Subscribing is optional, and any exception a subscriber throws is logged here
                // rather than passed on to WPF.
                if (OK != null)
                {
                    OK(this, new EventArgs());
                }

                // Marking the click handled stops it from bubbling up to parent elements.
                e.Handled = true;
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Cancelボタンの処理コールバック
        /// </summary>
        public event EventHandler Canceled = null;

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Works like OK: it raises Canceled only when something has subscribed.
                if (Canceled != null)
                {
                    Canceled(this, new EventArgs());
                }

                e.Handled = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
    }
}
