/*
 * A button with a down-arrow image and a text label, where the arrow can be shown or hidden. The
 * constructor sizes the arrow from a bitmap that all instances share. It also hooks TargetUpdated
 * so bound text reaches the label, while unbound text is written straight into the label by
 * TextContent. Setting DispArrow stores the flag and calls Layout, which rebuilds or trims the
 * panel's children.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using MELDARIA.WPFHelper;

namespace MELDARIA.LegacyControls
{
    /// <summary>
    /// MenuButton.xaml の相互作用ロジック
    /// </summary>
    public partial class MenuButton : Button
    {
        private bool m_bDispArrow;

        public MenuButton()
            : base()
        {
            this.InitializeComponent();
            // The field starts true and the DispArrow setter skips equal values, so setting it to
            // true first does not run Layout.
            m_bDispArrow = true;
            m_imgArrow.Source = m_pngArrow;
            // The image is one unit smaller than the bitmap in each dimension; for example, a 9 by
            // 9 bitmap gives an 8 by 8 image.
            m_imgArrow.Width = m_pngArrow.Width - 1;
            m_imgArrow.Height = m_pngArrow.Height - 1;
            
            this.TargetUpdated += MenuButton_TargetUpdated;
        }

        private void MenuButton_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            m_lblText.Content = this.TextContent;
        }
        /// <summary>
        /// This bitmap is converted once from the embedded DownArrow resource and shared by every
        /// MenuButton.
        /// </summary>
        protected static readonly BitmapSource m_pngArrow = ImageHelper.ConvertToBitmapSource(global::MELDARIA.LegacyControls.Properties.Resources.DownArrow);

        private void Layout()
        {
            // Showing the arrow clears the panel and re-adds the image, border and label in that
            // order, so the label ends up last. Hiding it removes only the image and border and
            // leaves the label in place.
            if (m_bDispArrow)
            {
                m_panel.Children.Clear();
                m_panel.Children.Add(m_imgArrow);
                m_panel.Children.Add(m_bdr);
                m_panel.Children.Add(m_lblText);
            }
            else
            {
                m_panel.Children.Remove(m_imgArrow);
                m_panel.Children.Remove(m_bdr);
            }
        }

        public static readonly DependencyProperty TextContentProperty = DependencyProperty.Register("TextContentProperty", typeof(string), typeof(MenuButton));
        public string TextContent
        {
            get
            {
                BindingExpression s = this.GetBindingExpression(TextContentProperty);
                if (s == null)
                {
                    // An unbound property has no value of its own, so the label's current content
                    // is the value that is returned.
                    return m_lblText.Content as string;
                }
                return this.GetValue(TextContentProperty) as string;
            }
            set
            {
                BindingExpression s = this.GetBindingExpression(TextContentProperty);
                if (s == null)
                {
                    m_lblText.Content = value;
                }
                else
                {
                    this.SetValue(TextContentProperty, value);
                }
            }
        }

        /// <summary>
        /// 矢印表示プロパティ
        /// </summary>
        public bool DispArrow
        {
            get
            {
                return m_bDispArrow;
            }
            set
            {
                // Layout runs only on a real change, so assigning the same value again does not
                // touch the panel.
                if (m_bDispArrow != value)
                {
                    m_bDispArrow = value;
                    this.Layout();
                }
            }
        }
    }
}
