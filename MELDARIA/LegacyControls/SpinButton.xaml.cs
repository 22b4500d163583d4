/*
 * A pair of repeat buttons that act as a spin control and report presses through one bubbling
 * Click routed event. The constructor creates both buttons as unfocusable, attaches their click
 * handlers and calls Layout. With the default VERTICAL mode, Layout stacks the buttons in two rows
 * with up and down arrows. Setting ArrowMode to HORIZONTAL rebuilds the grid as two columns with
 * left and right arrows. Each press raises ClickEvent from this control, passing CLICK.UP or
 * CLICK.DOWN as the event args' source argument.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using MELDARIA.WPFHelper;

namespace MELDARIA.LegacyControls
{
    public class SpinButton : UserControl
    {
        #region Constructor/Destructor
        public SpinButton()
        {
            // The control and both buttons are unfocusable, so clicking an arrow does not move
            // keyboard focus onto them.
            Focusable = false;

            m_btnArrowUp = new RepeatButton();
            m_btnArrowUp.Focusable = false;

            m_btnArrowDown = new RepeatButton();
            m_btnArrowDown.Focusable = false;

            m_btnArrowUp.Click += new RoutedEventHandler(m_btnArrowUp_Click);
            m_btnArrowDown.Click += new RoutedEventHandler(m_btnArrowDown_Click);

            // m_nArrowMode has not been assigned yet, so it holds VERTICAL, the enum's first
            // member with value 0, and the first layout is the two-row grid.
            Layout();
        }
        #endregion

        #region Local変数
        public enum ARROWMODE
        {
            VERTICAL,
            HORIZONTAL
        }
        /// <summary>
        /// This field drives Layout. It changes only through the ArrowMode setter, which rebuilds
        /// the grid.
        /// </summary>
        private ARROWMODE m_nArrowMode;
        protected static readonly BitmapSource m_pngArrowDown = ImageHelper.ConvertToBitmapSource(global::MELDARIA.LegacyControls.Properties.Resources.DownArrow);
        protected static readonly BitmapSource m_pngArrowUp = ImageHelper.ConvertToBitmapSource(global::MELDARIA.LegacyControls.Properties.Resources.UpArrow);
        protected static readonly BitmapSource m_pngArrowLeft = ImageHelper.ConvertToBitmapSource(global::MELDARIA.LegacyControls.Properties.Resources.LeftArrow);
        protected static readonly BitmapSource m_pngArrowRight = ImageHelper.ConvertToBitmapSource(global::MELDARIA.LegacyControls.Properties.Resources.RightArrow);
        private RepeatButton m_btnArrowUp;
        private RepeatButton m_btnArrowDown;
        private Grid m_panel;

        public enum CLICK
        {
            UP,
            DOWN
        }

        /// <summary>
        /// With the Bubble strategy, the event travels from this control up through its ancestors,
        /// so a containing element can handle it with AddHandler.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SpinButton));
        #endregion

        #region レイアウト関数
        private void Layout()
        {
            if (m_nArrowMode == ARROWMODE.VERTICAL)
            {
                // The old grid is emptied first to detach the RepeatButtons. A WPF element can
                // have only one parent, so adding them to the new grid while they are still
                // children of the old one would throw.
                if (m_panel != null)
                {
                    m_panel.Children.Clear();
                }

                Grid panel = new Grid();
                panel.RowDefinitions.Add(new RowDefinition());
                panel.RowDefinitions.Add(new RowDefinition());

                Grid.SetRow(m_btnArrowUp, 0);
                Grid.SetRowSpan(m_btnArrowUp, 1);
                panel.Children.Add(m_btnArrowUp);

                Grid.SetRow(m_btnArrowDown, 1);
                Grid.SetRowSpan(m_btnArrowDown, 1);
                panel.Children.Add(m_btnArrowDown);
                m_panel = panel;
                this.Content = panel;

                // Every Layout call creates new Image elements over the shared bitmaps, each one
                // unit smaller than its bitmap in width and height.
                Image img = new Image();
                img.Source = m_pngArrowUp;
                img.Width = m_pngArrowUp.Width - 1;
                img.Height = m_pngArrowUp.Height - 1;
                m_btnArrowUp.Content = img;

                Image img1 = new Image();
                img1.Source = m_pngArrowDown;
                img1.Width = m_pngArrowDown.Width - 1;
                img1.Height = m_pngArrowDown.Height - 1;
                m_btnArrowDown.Content = img1;
            }
            else if (m_nArrowMode == ARROWMODE.HORIZONTAL)
            {
                if (m_panel != null)
                {
                    m_panel.Children.Clear();
                }

                Grid panel = new Grid();
                panel.ColumnDefinitions.Add(new ColumnDefinition());
                panel.ColumnDefinitions.Add(new ColumnDefinition());

                // In horizontal mode, the "up" button sits in the right column with the right
                // arrow and the "down" button in the left column with the left arrow. So CLICK.UP
                // means right and CLICK.DOWN means left.
                Grid.SetColumn(m_btnArrowUp, 1);
                Grid.SetColumnSpan(m_btnArrowUp, 1);
                panel.Children.Add(m_btnArrowUp); // Right

                Grid.SetColumn(m_btnArrowDown, 0);
                Grid.SetColumnSpan(m_btnArrowDown, 1);
                panel.Children.Add(m_btnArrowDown); // Left
                m_panel = panel;
                this.Content = panel;


                Image img = new Image();
                img.Source = m_pngArrowRight;
                img.Width = m_pngArrowRight.Width - 1;
                img.Height = m_pngArrowRight.Height - 1;
                m_btnArrowUp.Content = img;

                Image img1 = new Image();
                img1.Source = m_pngArrowLeft;
                img1.Width = m_pngArrowLeft.Width - 1;
                img1.Height = m_pngArrowLeft.Height - 1;
                m_btnArrowDown.Content = img1;
            }
        }
        #endregion

        #region Property
        public ARROWMODE ArrowMode
        {
            // The grid is rebuilt only when the mode actually changes; assigning the current mode
            // does nothing.
            set { if (m_nArrowMode != value) { m_nArrowMode = value; Layout(); } }
            get { return m_nArrowMode; }
        }
        #endregion

        private void m_btnArrowUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An exception thrown by any Click handler while the event routes is caught and
                // dropped here, so it never reaches the RepeatButton's own click handling.
                this.RaiseEvent(new RoutedEventArgs(SpinButton.ClickEvent, CLICK.UP));
            }
            catch (Exception)
            {
            }
        }

        private void m_btnArrowDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.RaiseEvent(new RoutedEventArgs(SpinButton.ClickEvent, CLICK.DOWN));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// These accessors store handlers with the routed event system, so += in code and a Click
        /// attribute in XAML both register for ClickEvent.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add
            {
                this.AddHandler(SpinButton.ClickEvent, value);
            }
            remove
            {
                this.RemoveHandler(SpinButton.ClickEvent, value);
            }
        }
    }
}
