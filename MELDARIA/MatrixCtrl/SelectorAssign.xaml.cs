/*
 * Lets the user pick a source for a SelectorObj in two steps: a position (area), then a selection
 * (channel) within it. BindObject wires the object's SrcArea and SrcChannel into the PositionType
 * and SelectionType dependency properties, and its text properties into the two buttons. Each
 * button click builds a fresh context menu whose callback, SetPosition or SetSelection, writes the
 * choice straight into the bound object; the bindings then carry the new values back into the
 * properties. After construction, a change of PositionType resets the selection to 1 and shows the
 * selection button only while an area other than None is chosen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.MatrixCtrl.Logic;
using MELDARIA.SettingWindow;
using MELDARIA.WPFHelper;

namespace MELDARIA.MatrixCtrl
{
    /// <summary>
    /// SelectorAssign.xaml 的互動邏輯
    /// </summary>
    public partial class SelectorAssign : UserControl, IBindSelectorObject
    {
        public static readonly DependencyProperty PositionTypeProperty;
        public static readonly DependencyProperty SelectionTypeProperty;

        /// <summary>
        /// True only until the constructor finishes, so PositionType changes raised while
        /// InitializeComponent loads the XAML skip the reset and visibility logic in
        /// OnPositionTypeChanged.
        /// </summary>
        private bool m_bDefault = true;

        public SelectorAssign(UnitIDType nUnitID)
        {
            InitializeComponent();

            UnitID = nUnitID;
            
            m_bDefault = false;
        }       

        static SelectorAssign()
        {
            try
            {
                // Both properties default to int 0 and are registered once for the type; a failure
                // here is logged and swallowed, leaving the fields null.
                FrameworkPropertyMetadata ObjPositionTypePropertyMetadata = new FrameworkPropertyMetadata(OnPositionTypeChanged);
                PositionTypeProperty = DependencyProperty.Register("PositionType",
                                                              typeof(int),
                                                              typeof(SelectorAssign),
                                                              ObjPositionTypePropertyMetadata);

                FrameworkPropertyMetadata ObjSelectionTypePropertyMetadata = new FrameworkPropertyMetadata(OnSelectionTypeChanged);
                SelectionTypeProperty = DependencyProperty.Register("SelectionType",
                                                              typeof(int),
                                                              typeof(SelectorAssign),
                                                              ObjSelectionTypePropertyMetadata);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        public SelectorObj ActiveObject { get; private set;}

        /// <summary>
        /// 該按鈕之所屬Unit
        /// </summary>
        public UnitIDType UnitID { get; private set; }

        /// <summary>
        /// 指定Position種類
        /// Position: Zone, MatrixInput
        /// </summary>
        public int PositionType
        {
            get { return Convert.ToInt32(GetValue(PositionTypeProperty)); }
            set { SetValue(PositionTypeProperty, value); }
        }

        /// <summary>
        /// 指定Selection種類
        /// MatrixInput: CobraConn、RelayPort、Zone
        /// MatrixOutput: Zone、CobraConn、RelayPort、SysCall、MixPort、RCPPort(MatrixX)
        /// </summary>
        public int SelectionType
        {
            get { return Convert.ToInt32(GetValue(SelectionTypeProperty)); }
            set { SetValue(SelectionTypeProperty, value); }
        }

        /// <summary>
        /// 綁定物件
        /// </summary>
        /// <param name="objSelector"></param>
        public void BindObject(SelectorObj objSelector)
        {
            ActiveObject = objSelector;
            DataContext = ActiveObject;

            m_btnPosition.SetBinding(ContentControl.ContentProperty, "SrcAreaText");
            m_btnSelection.SetBinding(ContentControl.ContentProperty, "SrcChannelText");

            // These bindings take the default mode of properties registered without
            // BindsTwoWayByDefault, so values flow from the object into PositionType and
            // SelectionType; the menus write back through SetPosition and SetSelection instead.
            Binding binding = new Binding("SrcArea");
            binding.Converter = new COBRASELAREAToInt32Converter();
            binding.NotifyOnTargetUpdated = true;
            SetBinding(PositionTypeProperty, binding);

            binding = new Binding("SrcChannel");
            binding.NotifyOnTargetUpdated = true;
            SetBinding(SelectionTypeProperty, binding);          

            m_btnPosition.DataContext = ActiveObject;
            m_btnSelection.DataContext = ActiveObject;

            // Called directly because OnPositionTypeChanged fires only when the bound area differs
            // from the current PositionType.
            ShowOrHideControls();
        }
        
        /// <summary>
        /// 設定Position
        /// </summary>
        /// <param name="nPosition"> See COBRASELAREA </param>
        /// <returns> The success flag. </returns>
        public bool SetPosition(int nPosition)
        {
            // Example: moving from SlotInput to BusPreFader sets SrcChannel to 1, while picking
            // SlotInput again leaves the channel as it was. Returns true in every case.
            bool bChanged = ActiveObject.SrcArea != (COBRASELAREA)nPosition;
            ActiveObject.SrcArea = (COBRASELAREA)nPosition;
            if (bChanged)
            {
                ActiveObject.SrcChannel = 1;
            }
            return true;
        }

        /// <summary>
        /// 設定Selection
        /// </summary>
        /// <param name="nSelection"> see CHAREA </param>
        /// <returns> The success flag. </returns>
        public bool SetSelection(int nSelection)
        {
            // Writes the channel without any range check and returns true in every case.
            ActiveObject.SrcChannel = nSelection;
            return true;
        }

        private static void OnPositionTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as SelectorAssign;
            if (obj != null && !obj.m_bDefault)
            {
                // SetCurrentValue changes the value without replacing the SrcChannel binding,
                // which SetValue would do; this keeps SelectionType at 1 in step with the channel
                // reset done in SetPosition.
                obj.SetCurrentValue(SelectionTypeProperty, 1);
                obj.ShowOrHideControls();
            }
        }
        private static void OnSelectionTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        private void m_btnPosition_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new menu is built on each click, seeded with the current PositionType. It is
                // cleared from the button after opening, and the open menu stays shown.
                m_btnPosition.ContextMenu = new CobraSelectMenu(PositionType, SetPosition);
                m_btnPosition.ContextMenu.PlacementTarget = m_btnPosition;
                m_btnPosition.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                m_btnPosition.ContextMenu.IsOpen = true;// ContextMenu開啟
                m_btnPosition.ContextMenu = null;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        private void m_btnSelection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The channel area passed in comes from the current position through
                // GetAttachedCHAREA, so BusPostFader, for example, gives AudioBus.
                m_btnSelection.ContextMenu = new SelectionMenu(
                                                    CCFunction.AUXDCARD, 
                                                    SelectionType, 
                                                    SetSelection, 
                                                    UnitID,
                                                    GetAttachedCHAREA((COBRASELAREA)PositionType));
                m_btnSelection.ContextMenu.PlacementTarget = m_btnSelection;
                m_btnSelection.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                m_btnSelection.ContextMenu.IsOpen = true;// ContextMenu開啟
                m_btnSelection.ContextMenu = null;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// Several areas share one channel area: the pre-fader and post-fader bus areas both use
        /// the audio bus. Any area not listed gives None.
        /// </summary>
        private CHAREA GetAttachedCHAREA(COBRASELAREA nCobraArea)
        {
            switch (nCobraArea)
            {
                case COBRASELAREA.SlotInput:
                    return CHAREA.Input;

                case COBRASELAREA.SlotOutput:
                    return CHAREA.Output;

                case COBRASELAREA.CobraOutput:
                    return CHAREA.COBRAOutput;

                case COBRASELAREA.BusPreFader:
                case COBRASELAREA.BusPostFader:
                    return CHAREA.AudioBus;

                case COBRASELAREA.None:
                default:
                    return CHAREA.None;
            }
        }
        /// <summary>
        /// Makes the element's parent panel visible, but only when that panel is hidden and
        /// objParent (the control's Content here) is a Panel; the element itself is not touched.
        /// </summary>
        private static void ShowUIElement(FrameworkElement element, object objParent)
        {
            var panel = element.Parent as Panel;
            if (panel != null && !panel.IsVisible)
            {
                var parent = objParent as Panel;
                if (parent != null)
                {
                    panel.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Collapses the element's parent panel, not the element, and only when that panel sits
        /// inside another Panel.
        /// </summary>
        private static void HideUIElement(FrameworkElement element)
        {
            var panel = element.Parent as Panel;
            if (panel != null)
            {
                var parent = panel.Parent as Panel;
                if (parent != null)
                {
                    panel.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Hides first and then shows, so the selection button ends up visible only with a bound
        /// object and a position other than None.
        /// </summary>
        private void ShowOrHideControls()
        {
            HideUIElement(m_btnSelection);
            if (ActiveObject != null && PositionType != (int)COBRASELAREA.None)
            {                
                ShowUIElement(m_btnSelection, Content);         
            }
        }
    }

    /// <summary>
    /// CobraSelectMenu的ContextMenu
    /// 繼承自D2KContextMenu
    /// </summary>
    public class CobraSelectMenu : LANVEMEXContextMenu
    {
        /// <summary>
        /// The current index is passed to the base twice along with the callback, and each entry of
        /// the area menu table is added at one level.
        /// </summary>
        public CobraSelectMenu(int nCurrentIndex, Func<int, bool> dlgSetPosition)
            : base(nCurrentIndex, nCurrentIndex, dlgSetPosition)
        {
            try
            {
                foreach (var menuItem in MenuElementConst.m_aryCOBRASELAREAMenu)
                {
                    AddSameLevelMenuItem(menuItem, true, typeof(CobraSelectMenu));
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
    }
    /// <summary>
    /// COBRASELAREA與Int32轉換之Converter
    /// </summary>
    public class COBRASELAREAToInt32Converter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing a null value throws NullReferenceException, so the bound SrcArea must hold
            // a value.
            COBRASELAREA cobraArea = (COBRASELAREA)value;
            int nCobraArea = (int)cobraArea;
            return nCobraArea;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Reverse of Convert: any int casts to the enum, even one with no named member.
            int nCobraArea = (int)value;
            COBRASELAREA cobraArea = (COBRASELAREA)nCobraArea;
            return cobraArea;
        }

        #endregion
    }
}
