// AllMutePanel.xaml 的互動邏輯

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

// self lib
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.MonitorView
{
    /// <summary>
    /// AllMutePanel.xaml 的互動邏輯
    /// </summary>
    public partial class AllMutePanel : UserControl, IDisposable
    {
        #region Constructor and Destructor

        /// <summary>
        /// The named parts inside the button template are looked up only in the Loaded handler,
        /// after the control has loaded, so the constructor only assigns the template and
        /// subscribes to Loaded.
        /// </summary>
        public AllMutePanel()
        {
            try
            {
                InitializeComponent();
                // do uncool UI by code 2010/2/5
                ControlTemplate sampleButtonTemplate = FindResource("ControlTemplate_MuteButton") as ControlTemplate;
                // FindResource throws if the key is not found. The catch below then logs the
                // error, and Loaded is never subscribed, so no bindings or data object are ever
                // attached.
                m_btnAllMute.Template = sampleButtonTemplate;

                // due to that UI is dynamically create by code, need to bind itself in code
                Loaded += new RoutedEventHandler(AllMutePanel_Loaded);
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        #endregion Constructor and Destructor

        #region Private Properties

        /// <summary>
        /// Only BindAllMuteObject sets this and only Dispose clears it. Until the first Loaded it
        /// is null, so an earlier click throws inside the click handler, and that handler's catch
        /// logs it.
        /// </summary>
        public AllMuteStatusObj ActiveObj { get; private set; }

        #endregion Private Properties

        #region Routed Events

        /// <summary>
        /// Handlers go through the routed-event system, so an ancestor element can subscribe to
        /// this bubbling event as well as the panel itself.
        /// </summary>
        public event RoutedEventHandler AllMuteChanged
        {
            add { AddHandler(AllMuteChangedEvent, value); }
            remove { RemoveHandler(AllMuteChangedEvent, value); }
        }

        // Using a RoutedEvent
        public static readonly RoutedEvent AllMuteChangedEvent = EventManager.RegisterRoutedEvent(
            "AllMuteChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(AllMutePanel));
        #endregion Routed Events

        #region Control Event

        /// <summary>
        /// Removing a new delegate instance works because delegates compare equal by target and
        /// method.
        /// </summary>
        public void Dispose()
        {
            Loaded -= new RoutedEventHandler(AllMutePanel_Loaded);

            ActiveObj = null;
            // Clearing the DataContext leaves the template bindings with no source, so the status
            // object is no longer referenced through the button.
            m_btnAllMute.DataContext = null;
        }

        /// <summary>
        /// Both template parts get their Visibility from IsAllMuteOn on the button's DataContext:
        /// true gives Visible and false gives Collapsed. The bindings are created first and resolve
        /// once BindAllMuteObject sets the DataContext.
        /// </summary>
        private void AllMutePanel_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // set fader mute image (muted or not)
                Border badge = m_btnAllMute.Template.FindName("m_bdAllMute", m_btnAllMute) as Border;
                if (badge != null)
                {
                    Binding binding = new Binding("IsAllMuteOn");
                    binding.Converter = new System.Windows.Controls.BooleanToVisibilityConverter();
                    badge.SetBinding(Border.VisibilityProperty, binding);
                }
                Grid cross = m_btnAllMute.Template.FindName("m_crossAllMute", m_btnAllMute) as Grid;
                if (cross != null)
                {
                    Binding binding = new Binding("IsAllMuteOn");
                    binding.Converter = new System.Windows.Controls.BooleanToVisibilityConverter();
                    // Border.VisibilityProperty is the inherited UIElement.VisibilityProperty, so
                    // it also applies to this Grid.
                    cross.SetBinding(Border.VisibilityProperty, binding);
                }

                // Loaded can fire again if the panel is re-added to the tree. Each time it fetches
                // the object again and replaces the DataContext.
                BindAllMuteObject();
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }


        private void m_btnAllMute_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The using block disposes the ChangeCursor scope on exit, even when the setter
                // throws.
                using (new ChangeCursor(Cursors.Wait))
                {
                    // A value of true becomes false, and any other value becomes true.
                    ActiveObj.IsAllMuteOn = (ActiveObj.IsAllMuteOn == true) ? false : true;
                }
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
            }
        }

        #endregion Control Event


        #region Bind Data

        private void BindAllMuteObject()
        {
            // The object comes from DataDynamic on every call. Assigning it as the button's
            // DataContext is what drives the two Visibility bindings made in the Loaded handler.
            ActiveObj = DataDynamic.GetAllMuteStatusObj();
            m_btnAllMute.DataContext = ActiveObj;
        }

        #endregion Bind Data
    }
}
