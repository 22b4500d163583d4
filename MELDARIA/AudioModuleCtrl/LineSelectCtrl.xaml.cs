/*
 * Shows four line-select entries for an audio module and writes the choice back into the module's
 * LineSel bitmask, where bit n-1 stands for line n. BindObject sets up a protection-level binding
 * and a two-way LineSel binding, rebuilds the item list from the current mask and supplies the
 * number labels. Double click, Enter, Space and Delete go through OnSelectLine, which changes the
 * mask; the binding's TargetUpdated event then refreshes each item's IsOn through
 * OnLineSelChanged. With the D936R flag a stereo mode combo is added: in MIXALL mode lines toggle
 * independently, otherwise one line is selected alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.WPFHelper;
using MELDARIA.AudioModuleCtrl.Logic;

namespace MELDARIA.AudioModuleCtrl
{
    public partial class LineSelectCtrl : UserControl, IBindAudioModuleObject
    {
        /// <summary>
        /// SetUpForD936R must run after InitializeComponent because it uses the named elements
        /// m_txtMode and m_stackMode; the TargetUpdated handler is attached once here, not per
        /// bind.
        /// </summary>
        public LineSelectCtrl(Boolean b936R)
        {
            try
            {
                InitializeComponent();
                IsD936R = b936R;
                SetUpForD936R();

                this.TargetUpdated += new EventHandler<DataTransferEventArgs>(LineSelectCtrl_TargetUpdated);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Set only by BindObject; the selection helpers dereference it, so a bind must come before
        /// any input is handled.
        /// </summary>
        public AudioModuleObj ActiveObject
        {
            get;
            private set;
        }
        public Boolean IsD936R
        {
            get;
            private set;
        }

        //Protection Level
        private static readonly DependencyProperty ProtectionLevelProperty =
            DependencyProperty.Register("ProtectionLevel", typeof(ProtectionLevel), typeof(LineSelectCtrl),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnProtectionLevelChanged)));
        /// <summary>
        /// Bound in BindObject; every change runs OnProtectionLevelChanged to re-evaluate which
        /// parts are editable.
        /// </summary>
        public ProtectionLevel ProtectionLevel
        {
            get { return (ProtectionLevel)GetValue(ProtectionLevelProperty); }
            set { SetValue(ProtectionLevelProperty, value); }
        }

        //Event Handle
        private void m_lbLineSelect_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The selected item's line goes through the same path as a key press.
                LineSelectItem it = (sender as ListBox).SelectedItem as LineSelectItem;
                if (it != null)
                {
                    OnSelectLine(it.Channel);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        private void m_lbLineSelect_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // With no selected entry, no key has any effect.
                if (this.m_lbLineSelect.SelectedIndex == -1)
                {
                    return;
                }

                if (e.Key == Key.Space || e.Key == Key.Enter || e.Key == Key.Return)
                {
                    LineSelectItem it = (sender as ListBox).SelectedItem as LineSelectItem;
                    if (it != null)
                    {
                        OnSelectLine(it.Channel);
                    }
                }
                else if (e.Key == Key.Delete)
                {
                    LineSelectItem it = (sender as ListBox).SelectedItem as LineSelectItem;
                    if (it != null && it.IsOn)
                    {
                        OnSelectLine(it.Channel);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        private void m_cmbMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Rebinds the whole control to the same module after the mode changes, rebuilding
                // its bindings and item list.
                BindObject(ActiveObject);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        private void LineSelectCtrl_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                // Within this control, only the LineSel binding set in BindObject requests
                // NotifyOnTargetUpdated, so a new mask value from the source arrives here.
                OnLineSelChanged();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        //Protection Level Dependency property change callback
        private static void OnProtectionLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The static callback forwards to the instance so the enabled state is recomputed
                // for that control.
                LineSelectCtrl ctrl = d as LineSelectCtrl;
                if (ctrl != null)
                {
                    ctrl.OnProtectionLevelChanged();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        //Protection Level check
        protected Boolean IsEnableEdit()
        {
            // The comparison uses the enum ordering: a protection level equal to or below the
            // logged-on user level allows editing.
            if (ProtectionLevel <= DataDynamic.UserLogonLevel)
            {
                return true;
            }
            return false;
        }

        //Setup For D936R
        private void SetUpForD936R()
        {
            if (IsD936R)
            {
                this.m_txtMode.Visibility = Visibility.Visible;
                // The combo exists as a field in every instance but joins the visual tree only
                // here; its ModeSel binding resolves once BindObject gives it a DataContext.
                this.m_stackMode.Children.Add(m_cmbMode);
                this.m_cmbMode.SetBinding(StereoModeSelectComboBox.SelectedItemProperty, "ModeSel");
                this.m_cmbMode.SelectionChanged += new SelectionChangedEventHandler(m_cmbMode_SelectionChanged);
            }
            else
            {
                // Hidden rather than Collapsed keeps the mode label's layout space, so both
                // variants line up.
                this.m_txtMode.Visibility = Visibility.Hidden;
            }
        }
        
        /// <summary>
        /// Rebinds everything for the given module; calling it again with another module replaces
        /// the bindings and items.
        /// </summary>
        public void BindObject(AudioModuleObj objAudioModule)
        {
            this.ActiveObject = objAudioModule;
            //Protection Level binding
            this.SetBinding(LineSelectCtrl.ProtectionLevelProperty,
                            BoxProtectionManager.CreateBinding(objAudioModule.UnitID, objAudioModule.ChArea, objAudioModule.Channel,
                                                                Convert.ToInt32(InputBoxOrder.IN_CONNECTOR)));
            //Set Binding
            Binding b = new Binding("LineSel");
            // TwoWay lets the dependency property and the module's LineSel stay in step, and
            // NotifyOnTargetUpdated raises TargetUpdated whenever the source pushes a new value.
            b.Mode = BindingMode.TwoWay;
            b.NotifyOnTargetUpdated = true;
            this.SetBinding(LineSelectCtrl.LineSelProperty, b);
            // The path-only bindings above resolve against this DataContext.
            this.DataContext = objAudioModule;
            // Cleared after DataContext, whose change can select a mode in the D936R combo and
            // re-enter this method, so repeated binds never stack a second set of items.
            this.m_LineSelectItemList.Clear();
            //Set source for Line Sel
            for (Int32 i = 1; i <= LINESEL_NUM; i++)
            {
                this.m_LineSelectItemList.Add(new LineSelectItem(i, IsLineSelectItemOn(i)));
            }
            // A fresh one-column grid template is built on every bind.
            this.m_lbLineSelect.ItemsPanel = SetUpItemsPanelTemplate();
            this.m_lbLineSelect.ItemsSource = m_LineSelectItemList;

            //Set source for Number
            IList<Label> lbList = new ObservableCollection<Label>();
            lbList = SetUpNoItemList();
            // Number labels "1" to "4" are shown beside the entries.
            this.m_lbNo.ItemsSource = lbList;

            if (IsD936R)
            {
                // Gives the mode combo the module so its ModeSel binding has a source.
                this.m_cmbMode.DataContext = ActiveObject;
            }

        }

        private ItemsPanelTemplate SetUpItemsPanelTemplate()
        {
            FrameworkElementFactory stackPanelFactory = new FrameworkElementFactory(typeof(System.Windows.Controls.Primitives.UniformGrid));
            stackPanelFactory.SetValue(UniformGrid.IsItemsHostProperty, true);
            // One column and LINESEL_NUM rows give a vertical list with equal row heights,
            // matching each item's Row and Col values.
            stackPanelFactory.SetValue(System.Windows.Controls.Primitives.UniformGrid.ColumnsProperty, 1);
            stackPanelFactory.SetValue(System.Windows.Controls.Primitives.UniformGrid.RowsProperty, LINESEL_NUM);
            ItemsPanelTemplate template = new ItemsPanelTemplate();
            template.VisualTree = stackPanelFactory;
            return template;
        }

        private IList<Label> SetUpNoItemList() 
        {
            IList<Label> lbList = new ObservableCollection<Label>();
            for (Int32 i = 0; i < LINESEL_NUM; i++)
            {
                Label lb = new Label();
                lb.Width = ITEM_SIZE;
                lb.Height = ITEM_SIZE;
                lb.HorizontalContentAlignment = HorizontalAlignment.Center;
                lb.VerticalContentAlignment = VerticalAlignment.Center;
                lb.HorizontalAlignment = HorizontalAlignment.Center;
                lb.VerticalAlignment = VerticalAlignment.Center;
                // Labels count from 1 so that they match the 1-based Channel of each item.
                lb.Content = String.Format("{0}", (i + 1));
                lbList.Add(lb);
            }
            return lbList;
        }

        private Boolean IsLineSelectItemOn(Int32 nChannel)
        {
            Int32 val = 1 << (nChannel - 1);

            if ((ActiveObject.LineSel & val) == 0)
            {
                return false;
            }
            return true;
        }

        private void OnSelectLine(Int32 nChannel)
        {
            Int32 val = 0;
            // The requested state is the inverse of the line's current state.
            Boolean bStereoVal = (IsLineSelectItemOn(nChannel)) ? false : true;
            Int32 nPosition = 1 << (nChannel - 1);

            if (IsD936R && (ActiveObject.ModeSel == Sel936Mode.MIXALL))
            {     
                val = ActiveObject.LineSel;
                if (bStereoVal)
                {
                    val = val | nPosition;
                }
                else
                {
                    val = val & ~nPosition;
                }
            }
            else
            {
                val = nPosition;
            }
            // Writing the source property, rather than the items, leaves the item refresh to the
            // LineSel binding's TargetUpdated path.
            ActiveObject.LineSel = val;
        }

        private void OnLineSelChanged()
        {
            // Every item is recomputed from the mask, because exclusive selection can switch off
            // lines other than the one chosen.
            foreach (LineSelectItem it in m_LineSelectItemList)
            {
                it.IsOn = IsLineSelectItemOn(it.Channel);
            }
        }

        //Change Enable/Disable for ProtectionLevel
        protected void OnProtectionLevelChanged()
        {
            //ListBox for selecting Line
            this.m_lbLineSelect.IsEnabled = IsEnableEdit();

            //ComboBox for Stereo Mode
            this.m_cmbMode.IsEnabled = IsEnableEdit();
        }

        /// <summary>
        /// Number of lines; it sets the grid rows, the number labels and the highest mask bit used
        /// (bit 3).
        /// </summary>
        public const int LINESEL_NUM = 4;
        public const int ITEM_SIZE = 25;
        /// <summary>
        /// Registered without metadata; its value serves only as the binding target that raises
        /// TargetUpdated.
        /// </summary>
        public static readonly DependencyProperty LineSelProperty =
            DependencyProperty.Register("LineSel", typeof(int), typeof(LineSelectCtrl));

        //Stereo Mode Select
        private StereoModeSelectComboBox m_cmbMode = new StereoModeSelectComboBox();
        /// <summary>
        /// A single list is reused for the life of the control and cleared on each bind.
        /// </summary>
        private IList<LineSelectItem> m_LineSelectItemList = new ObservableCollection<LineSelectItem>();
    }

    /// <summary>
    /// One selectable line: a 1-based Channel and an IsOn flag that raises PropertyChanged so the
    /// list's template can follow it.
    /// </summary>
    public class LineSelectItem : INotifyPropertyChanged
    {
        public LineSelectItem(Int32 nChannel, Boolean bOn)
        {
            try
            {
                this.Channel = nChannel;
                this.IsOn = bOn;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        public Int32 Channel 
        {
            get;
            private set;
        }

        public Int32 Row
        {
            get 
            {
                return Channel - 1;
            }
        }

        public Int32 Col
        {
            get
            {
                return 0;
            }
        }

        public Boolean IsOn
        {
            get
            {
                return isOn;
            }
            set
            {
                // The event is raised on every set, even when the value does not change.
                isOn = value;
                OnPropertyChanged("IsOn");
            }
        }
        
        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        private Boolean isOn = false;
    }
}
