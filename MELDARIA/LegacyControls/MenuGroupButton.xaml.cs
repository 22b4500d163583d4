/*
 * A menu button with a down arrow, a text label and a group color. On each TargetUpdated, the
 * handler copies bound text into the label and repaints the background and label foreground from
 * GroupContent. TextContent stores text in the label when unbound and in its dependency property
 * when bound. DispArrow works like the plain menu button's, except that Layout also keeps a group
 * border between the arrow's border and the label.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELDARIA.WPFHelper;

using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LegacyControls
{
    /// <summary>
    /// MenuGroupButton.xaml の相互作用ロジック
    /// </summary>
    public partial class MenuGroupButton : Button
    {
        private bool m_bDispArrow;

        public MenuGroupButton()
            : base()
        {
            this.InitializeComponent();
            m_bDispArrow = true;
            m_imgArrow.Source = m_pngArrow;
            m_imgArrow.Width = m_pngArrow.Width - 1;
            m_imgArrow.Height = m_pngArrow.Height - 1;

            // TargetUpdated fires only for bindings with NotifyOnTargetUpdated set, and it is the
            // only place where colors are applied.
            this.TargetUpdated += MenuButton_TargetUpdated;
        }

        private void MenuButton_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            m_lblText.Content = this.TextContent;

            // The == comparison is ordinal and case-sensitive. "A" through "D" each take the brush
            // ColorAttribute returns for the matching AUTOMIXGROUP value, with white text. Any
            // other value, including null, an empty string or lowercase "a", falls through to a
            // yellow background with black text.
            if (GroupContent == "A")
            {
                this.Background = ColorAttribute.GetAttribute(AUTOMIXGROUP.A);
                m_lblText.Foreground = Brushes.White;
            }
            else if (GroupContent == "B")
            {
                this.Background = ColorAttribute.GetAttribute(AUTOMIXGROUP.B);
                m_lblText.Foreground = Brushes.White;
            }
            else if (GroupContent == "C")
            {
                this.Background = ColorAttribute.GetAttribute(AUTOMIXGROUP.C);
                m_lblText.Foreground = Brushes.White;
            }
            else if (GroupContent == "D")
            {
                this.Background = ColorAttribute.GetAttribute(AUTOMIXGROUP.D);
                m_lblText.Foreground = Brushes.White;
            }
            else
            {
                this.Background = Brushes.Yellow;
                m_lblText.Foreground = Brushes.Black;
            }
        }
        /// <summary>
        /// This bitmap is converted once from the embedded DownArrow resource and shared by every
        /// MenuGroupButton.
        /// </summary>
        protected static readonly BitmapSource m_pngArrow = ImageHelper.ConvertToBitmapSource(global::MELDARIA.LegacyControls.Properties.Resources.DownArrow);

        private void Layout()
        {
            if (m_bDispArrow)
            {
                // The order fixes the child sequence as arrow, border, group border, then label,
                // whatever order the children were in before.
                m_panel.Children.Clear();
                m_panel.Children.Add(m_imgArrow);
                m_panel.Children.Add(m_bdr);
                m_panel.Children.Add(m_bdrGroup);
                m_panel.Children.Add(m_lblText);
            }
            else
            {
                // Hiding removes only the arrow and its border, so the group border and label stay
                // and keep their relative order.
                m_panel.Children.Remove(m_imgArrow);
                m_panel.Children.Remove(m_bdr);
            }
        }

        public static readonly DependencyProperty TextContentProperty = DependencyProperty.Register("TextContentProperty", typeof(string), typeof(MenuGroupButton));
        public string TextContent
        {
            get
            {
                BindingExpression s = this.GetBindingExpression(TextContentProperty);
                if (s == null)
                {
                    return m_lblText.Content as string;
                }
                return this.GetValue(TextContentProperty) as string;
            }
            set
            {
                BindingExpression s = this.GetBindingExpression(TextContentProperty);
                // When the property is unbound, the value goes directly into the label; when it is
                // bound, it goes into the dependency property and reaches the label on the next
                // TargetUpdated.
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

        public static readonly DependencyProperty GroupContentProperty = DependencyProperty.Register("GroupContentProperty", typeof(string), typeof(MenuGroupButton));
        public string GroupContent
        {
            get
            {
                // Setting this from code stores the value but does not recolor the button; colors
                // change only in the TargetUpdated handler.
                return this.GetValue(GroupContentProperty) as string;
            }
            set
            {
                this.SetValue(GroupContentProperty, value);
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
                // Layout runs only when the value actually changes.
                if (m_bDispArrow != value)
                {
                    m_bDispArrow = value;
                    this.Layout();
                }
            }
        }
    }
}
