/*
 * Dialog body that shows a title, a name and an editable value, with OK and Cancel buttons. Each
 * click is turned into the OK or Canceled event. Neither handler closes or hides anything, so the
 * host must react to these events and read the value itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// ValuePopup.xaml の相互作用ロジック
    /// </summary>
    public partial class ValuePopup : UserControl
    {
        public ValuePopup(string title, string name, string value)
        {
            InitializeComponent();
            // The handlers are attached after InitializeComponent, because the named buttons exist
            // only from then on.
            cmdCancel.Click += new RoutedEventHandler(cmdCancel_Click);
            cmdOK.Click += new RoutedEventHandler(cmdOK_Click);
            m_txtTitle.Text = title;
            m_txtName.Text = name;
            m_txtValue.Text = value;
        }

        /// <summary>
        /// OKボタンがクリックされたときにスローするイベント
        /// </summary>
        public event EventHandler OK;

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The event is skipped when nobody has subscribed, but the click is still marked
                // handled so it does not bubble to parent elements.
                if (this.OK != null)
                {
                    this.OK(this, new EventArgs());
                }
                e.Handled = true;
            }
            catch (Exception erro)
            {
                LoggingHelper.ErrorLog(erro);
            }
        }

        /// <summary>
        /// Cancelボタンがクリックされたときにスローするイベント
        /// </summary>
        public event EventHandler Canceled;

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.Canceled != null)
                {
                    this.Canceled(this, new EventArgs());
                }
                e.Handled = true;
            }
            catch (Exception erro)
            {
                LoggingHelper.ErrorLog(erro);
            }
        }

        /// <summary>
        /// start and length go straight to TextBox.Select after focusing. For example,
        /// SetValueSelect(0, 3) on the value "250" selects all three characters.
        /// </summary>
        public void SetValueSelect(int start, int length)
        {
            m_txtValue.Focus();
            m_txtValue.Select(start, length);
        }
    }
}
