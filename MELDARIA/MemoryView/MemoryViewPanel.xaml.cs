/*
 * A memory panel that hosts MemorySelectPanel and fills its list with one MemoryBaseObj per memory
 * number. The list's SelectedIndex is bound two-way to a shared MemorySelected object, so the
 * list, the up/down buttons and this panel all use one 0-based index. m_nCurrentMemoryNo holds the
 * 1-based panel memory, usually index + 1. Select-panel events, button clicks and static
 * DataStatic/DataParam events all funnel into ResetButtonBasePanel, which refreshes the number and
 * name display, the flash effect, the change-safe grid and the recall/store/trash buttons. Recall
 * and store are executed through LANVEMEXAppCommands with m_nCurrentMemoryNo as the parameter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Command;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.MemoryView
{
    /// <summary>
    /// MemoryViewPanel.xaml 的互動邏輯
    /// </summary>
    public partial class MemoryViewPanel : UserControl
    {
        /// <summary>
        /// Filled once in the constructor in enumeration order and then used as the list's
        /// ItemsSource, so list index i is the i-th enumerated memory.
        /// </summary>
        private IList<MemoryBaseObj> m_lstMemoryBaseObj = new ObservableCollection<MemoryBaseObj>();

        /// <summary>
        /// Created lazily in AddCommandBindings when the MemoryStore binding is added. Until then
        /// it is null, and so is Store.
        /// </summary>
        private DelegateCommand m_storeCommand = null;

        /// <summary>
        /// The 0-based selection shared with the list through a two-way binding; -1 means no
        /// selection.
        /// </summary>
        private MemorySelected m_activeMemSel = null;       // for select panel usage

        /// <summary>
        /// The dispatcher of the thread that built the control. DataParam_EditModeChanged compares
        /// against it.
        /// </summary>
        private Dispatcher m_dspWPF = null;                 // Main dispatcher of WPF Ctrl.
        /// <summary>
        /// The 1-based memory shown in the panel. It may differ from DataStatic.CurrentMemoryNo,
        /// and that difference is what enables Recall.
        /// </summary>
        private int m_nCurrentMemoryNo;                     // Current memory no.

        public MemoryViewPanel()
        {
            try
            {
                InitializeComponent();

                // Initial localized strings.
                this.m_btnRecall.Content = LANVEMEX.Data.Properties.Resources.MV_CHANGE;
                this.m_btnStore.Content = LANVEMEX.Data.Properties.Resources.MV_STORE;
                this.m_btnTrash.Content = LANVEMEX.Data.Properties.Resources.MV_TRASH;

                // Dispatcher.CurrentDispatcher returns the dispatcher of the constructing thread.
                m_dspWPF = Dispatcher.CurrentDispatcher;

                // Set event handler.
                this.m_SelectPanel.SelectionChanged += new RoutedEventHandler(OnSelectionChanged);
                this.m_SelectPanel.MemoryChanged += new RoutedEventHandler(OnMemoryRecall);
                DataStatic.MemoryNoChanged += new EventHandler(DataStatic_MemoryNoChanged);
                DataStatic.EnableChangeSafeChanged += new EventHandler(DataStatic_EnableChangeSafeChanged);
                DataParam.EditModeChanged += new EventHandler<EditModeChangedEventArgs>(DataParam_EditModeChanged);

                // Set DataBinding between MemorySelectPanel && MemoryViewPanel
                ListBox l_MemoryList = m_SelectPanel.FindName("m_MemoryList") as ListBox;
                if (l_MemoryList != null)
                {
                    // Starting at -1 means the two-way binding pushes "no selection" into the list
                    // at first.
                    this.m_activeMemSel = new MemorySelected(-1);

                    Binding binding = new Binding("SelectedIndex");
                    binding.Mode = BindingMode.TwoWay;
                    binding.Source = m_activeMemSel;

                    l_MemoryList.SetBinding(ListBox.SelectedIndexProperty, binding);
                }

                // Initial memory and current memory no.
                foreach (int nMemoryNo in DataConst.MemoryEnumeration())
                {
                    m_lstMemoryBaseObj.Add(DataStatic.GetMemoryObj(nMemoryNo));
                }

                m_SelectPanel.m_MemoryList.ItemsSource = m_lstMemoryBaseObj;

                // The panel memory starts as the data layer's current memory. The list selection
                // stays at -1 until a selection arrives.
                m_nCurrentMemoryNo = DataStatic.CurrentMemoryNo;

                // Layout change-safe & base button panel.
                ResetButtonBasePanel();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Store command, with parameter.
        /// </summary>
        public ICommand Store
        {
            get { return this.m_storeCommand; }
        }

        #region Event handler.

        private void DataStatic_MemoryNoChanged(object sender, EventArgs e)
        {
            try
            {
                // Only a number in 1..DataConst.M_MAXMEMORY is applied; any other value leaves the
                // panel as it is.
                int nRecallNo = DataStatic.CurrentMemoryNo;

                // Change current memory no. (when recall or store only)
                if (nRecallNo >= 1 && nRecallNo <= DataConst.M_MAXMEMORY)
                {
                    m_nCurrentMemoryNo = nRecallNo;

                    // SetCurrentMemory moves the list to index nRecallNo - 1, which updates
                    // m_activeMemSel through the binding and restyles the highlighted item.
                    m_SelectPanel.SetCurrentMemory(nRecallNo);
                    ResetButtonBasePanel();         // 換記憶體
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void DataParam_EditModeChanged(object sender, EditModeChangedEventArgs e)
        {
            try
            {
                // Refresh panel when edit mode changes.
                if (Dispatcher.CurrentDispatcher == m_dspWPF)
                {
                    // The refresh is posted at Normal priority, so it runs after the current
                    // handler returns. Events raised on any other thread fail the dispatcher check
                    // and are ignored.
                    m_dspWPF.BeginInvoke(DispatcherPriority.Normal, new Action(ResetButtonBasePanelAsync));
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Receive selection event form MemorySelectPanel.
        /// </summary>
        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Index 4 gives memory 5. If the list has no selection, as when the Loaded event
                // fires first, -1 gives 0, which the >= 1 checks in CheckRecallButtonText treat as
                // no memory.
                m_nCurrentMemoryNo = m_activeMemSel.SelectedIndex + 1;

                // Refresh memory list
                ResetButtonBasePanel();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void OnMemoryRecall(object sender, RoutedEventArgs e)
        {
            try
            {
                // The recall command receives the panel's memory number as its parameter, with
                // this panel as the command target.
                LANVEMEXAppCommands.MemoryRecall.Execute(m_nCurrentMemoryNo, this);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void OnMemoryStore(object sender, RoutedEventArgs e)
        {
            // Use store command.
        }
        
        /// <summary>
        /// Memory up button.
        /// </summary>
        private void m_btnUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The up button raises the index only while it is below 31, so index 31 is the
                // highest it reaches. Up/down stay disabled while the index is negative.
                if (m_activeMemSel.SelectedIndex < 31)
                {
                    // Setting the property raises PropertyChanged, which moves the list selection
                    // through the binding.
                    m_activeMemSel.SelectedIndex = m_activeMemSel.SelectedIndex + 1;
                    
                    m_nCurrentMemoryNo = m_activeMemSel.SelectedIndex + 1;

                    // Refresh memory list
                    ResetButtonBasePanel();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Memory down button.
        /// </summary>
        private void m_btnDown_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The down button stops at index 0, which is memory 1.
                if (m_activeMemSel.SelectedIndex > 0)
                {
                    m_activeMemSel.SelectedIndex = m_activeMemSel.SelectedIndex - 1;

                    m_nCurrentMemoryNo = m_activeMemSel.SelectedIndex + 1;

                    // Refresh memory list
                    ResetButtonBasePanel();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        
        private void DataStatic_EnableChangeSafeChanged(object sender, EventArgs e)
        {
            // Hidden, not Collapsed, keeps the safe-group grid's space in the layout when
            // change-safe is off.
            try
            {
                // 若區域未開放安全分割控制，隱藏 Memory Panel 安全分割設定。
                this.m_gridSafeGroup.Visibility = (DataStatic.IsChangeSafeEnabled() ? Visibility.Visible : Visibility.Hidden);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion
        
        /// <summary>
        /// Memory Command Binding 相關函式。
        /// </summary>
        public void AddCommandBindings(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            // The binding lives on this control, so commands routed through this panel use the
            // given handlers.
            this.CommandBindings.Add(new CommandBinding(command, executed, canExecute));

            // Initial command
            if(command == LANVEMEXAppCommands.MemoryStore)
            {
                // The wrapper command is built only once, even if a MemoryStore binding is added
                // again.
                if (this.m_storeCommand == null)
                {
                    Action<object> excuteStore = (obj) =>
                                            {
                                                // The lambda reads the field when the command runs,
                                                // so store targets the memory chosen at click time,
                                                // not at creation time.
                                                LANVEMEXAppCommands.MemoryStore.Execute(m_nCurrentMemoryNo, this);
                                            };

                    Func<object, bool> canExcuteStore = (obj) =>
                                            {
                                                // CanExecute gets a null parameter, so whether store
                                                // is allowed does not depend on the chosen memory.
                                                return LANVEMEXAppCommands.MemoryStore.CanExecute(null, this);
                                            };

                    this.m_storeCommand = new DelegateCommand(excuteStore, canExcuteStore);
                }
                this.m_btnStore.Command = this.Store;
            }
        }

        /// <summary>
        /// Reset Memory and Safe-Upgrade pane (Edit Mode -> Exit).
        /// </summary>
        private void ResetButtonBasePanelAsync()
        {
            try
            {
                // This runs from a dispatcher callback, outside any caller's try block, so it
                // catches and logs its own exceptions.
                ResetButtonBasePanel();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #region Private Method

        /// <summary>
        /// Check current memory and display.
        /// </summary>
        private void ResetButtonBasePanel()
        {
            // Check current no. and text
            if (m_activeMemSel.SelectedIndex < 0)
            {
                // clear no. and text.
                CheckMemoryNoText(false);
                // With no selection, the number and name are cleared, up/down are disabled and any
                // flashing stops.
                CheckUpDownButtonEnable(false);

                StopMemoryNoFlash();
            }
            else
            {
                //
                // *** Normal Mode
                //
                if (!DataParam.IsEditing() && m_activeMemSel.SelectedIndex == m_SelectPanel.GetCurrentMemory() - 1)
                {
                    // Not editing, and the list index matches the select panel's current memory
                    // (its 1-based value minus 1): a steady, non-flashing display.
                    CheckMemoryNoText(true);
                    CheckUpDownButtonEnable(true);

                    StopMemoryNoFlash();
                }
                //
                // *** Edit Mode
                //
                else if (DataParam.IsEditing() && m_nCurrentMemoryNo == DataStatic.CurrentMemoryNo)    // 目前記憶體 (編輯中) = Panel Memory = 主頁顯示中
                {
                    // Editing, and the panel memory is the data layer's current memory: the fast
                    // double-blink flash.
                    CheckMemoryNoText(true);
                    CheckUpDownButtonEnable(true);

                    StartMemoryNoFlash(true);
                }
                else
                {
                    // Every other case flashes smoothly. That covers editing a memory other than
                    // the one shown, and not editing while the selection differs from the current
                    // memory.
                    CheckMemoryNoText(true);
                    CheckUpDownButtonEnable(true);

                    StartMemoryNoFlash(false);
                }
            }

            // Change-Safe area
            Dictionary<ChangeSafeGroup, bool> dicPresets = new Dictionary<ChangeSafeGroup, bool>();

            // Presets are read for the panel memory, and a new MemoryChangeSafeInfo is built
            // around them.
            dicPresets = DataStatic.GetChangeSafePresets(m_nCurrentMemoryNo);

            MemoryChangeSafeInfo safeInfo = new MemoryChangeSafeInfo(m_nCurrentMemoryNo, dicPresets);

            // Replacing the DataContext rebinds the whole safe-group grid to this memory's
            // presets.
            this.m_gridSafeGroup.DataContext = safeInfo;

            // Memory Operation
            CheckRecallButtonText();
        }

        private void CheckMemoryNoText(bool bSet)
        {
            if (bSet)
            {
                // The name comes from the list's SelectedItem object itself, not from the shared
                // index.
                ListBox l_MemoryList = m_SelectPanel.FindName("m_MemoryList") as ListBox;
                MemoryBaseObj l_MemoryObj = l_MemoryList.SelectedItem as MemoryBaseObj;

                if (l_MemoryObj != null && this.m_txtSelectedNo != null && this.m_txtSelectedName != null)
                {
                    this.m_txtSelectedNo.Text = l_MemoryObj.No.ToString();

                    // Show memory name ********** 注意 => DataContext => DataBinding 參照 UserControl 本身！(Self)
                    this.m_txtSelectedName.SetBinding(TextBlock.TextProperty, "Name");
                    // The DataContext must be the memory object so the "Name" path follows its
                    // Name property, instead of resolving against whatever context is inherited.
                    this.m_txtSelectedName.DataContext = l_MemoryObj;
                }
            }
            else
            {
                // Setting a local Text value removes the Name binding, and clearing the
                // DataContext drops the object. The bSet branch re-creates the binding next time.
                this.m_txtSelectedNo.Text = "";
                this.m_txtSelectedName.Text = "";
                this.m_txtSelectedName.DataContext = null;
            }
        }

        private void CheckUpDownButtonEnable(bool bEnable)
        {
            this.m_btnUp.IsEnabled = bEnable;
            this.m_btnDown.IsEnabled = bEnable;
        }

        private void CheckRecallButtonText()
        {
            // Store is enabled while editing if a memory is chosen. Trash is enabled while the
            // data layer's current memory has an unsafe area being edited.
            bool bEnableRecall = false;
            bool bEnableStore = false;
            bool bEnableTrash = false;

            if (DataParam.IsEditing())
            {
                bEnableStore = (m_nCurrentMemoryNo >= 1);
            }

            if (DataParam.IsEditingUnsafeArea(DataStatic.CurrentMemoryNo))
            {
                bEnableTrash = true;
            }

            // Current memory doesn't no == what panel's has chosen.
            if (m_nCurrentMemoryNo != DataStatic.CurrentMemoryNo && m_nCurrentMemoryNo >= 1)
            {
                // A differing panel memory overrides the earlier flags. For example, panel 5 with
                // current 3 turns recall and store on and trash off. Editing with panel 3 and
                // current 3 leaves store on and recall off.
                bEnableRecall = true;
                bEnableStore = true;
                bEnableTrash = false;
            }

            this.m_btnRecall.IsEnabled = bEnableRecall;
            this.m_btnStore.IsEnabled = bEnableStore;
            this.m_btnTrash.IsEnabled = bEnableTrash;
        }

        /// <summary>
        /// 讓當前選中的記憶體緩慢閃爍。
        /// </summary>
        /// <param name="bRealTimeEdit">即時修改 (較急促頻閃)，或間接修改(較平順)。  </param>
        private void StartMemoryNoFlash(bool bRealTimeEdit)
        {
            // A fresh brush is made on each call, and its animation is started before it is
            // attached to the text.
            SolidColorBrush flashBrush = new SolidColorBrush(Colors.Red);

            if (bRealTimeEdit)
            {
                // 動畫合併閃動
                int nOneDuration = 160; // millisecond

                int nOffDelay = 800;    // millisecond

                ColorAnimationUsingKeyFrames animation = new ColorAnimationUsingKeyFrames();

                // 255 - 114 gives a red channel of 141, a dark red. The discrete frames switch to
                // dark at 160 ms, red at 320, dark at 480 and red at 1280, so each repeat is two
                // quick blinks followed by an 800 ms pause.
                animation.KeyFrames.Add(new DiscreteColorKeyFrame(Color.FromArgb(255, 255 - 114, 0, 0), KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(nOneDuration))));
                animation.KeyFrames.Add(new DiscreteColorKeyFrame(Colors.Red, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(nOneDuration * 2))));
                animation.KeyFrames.Add(new DiscreteColorKeyFrame(Color.FromArgb(255, 255 - 114, 0, 0), KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(nOneDuration * 3))));
                animation.KeyFrames.Add(new DiscreteColorKeyFrame(Colors.Red, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(nOneDuration * 3 + nOffDelay))));
                animation.RepeatBehavior = RepeatBehavior.Forever;

                flashBrush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            }
            else
            {
                // 同時閃動
                int nDuration = 320;

                // The colour fades from red to dark red over 320 ms, and AutoReverse fades it
                // back, for a 640 ms cycle that repeats.
                ColorAnimation animation = new ColorAnimation(Colors.Red, Color.FromArgb(255, 255 - 114, 0, 0), new Duration(TimeSpan.FromMilliseconds(nDuration)));

                animation.AutoReverse = true;

                animation.RepeatBehavior = RepeatBehavior.Forever;
                
                flashBrush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            }

            // 套用至 m_txtSelectedNo
            TextEffect m_effect = new TextEffect();

            m_effect.Foreground = flashBrush;
            m_effect.PositionStart = 0;
            // A count of Int32.MaxValue covers the whole text, whatever its length.
            m_effect.PositionCount = Int32.MaxValue;

            // A new collection replaces any earlier effect, so repeated calls never stack
            // animations.
            this.m_txtSelectedNo.TextEffects = new TextEffectCollection();
            this.m_txtSelectedNo.TextEffects.Add(m_effect);

        }

        /// <summary>
        /// 停止當前選中的記憶體閃爍。
        /// </summary>
        private void StopMemoryNoFlash()
        {
            // Clearing the effects returns the number to its normal foreground.
            this.m_txtSelectedNo.TextEffects.Clear();
        }

        #endregion
    }
    
    /// <summary>
    /// The binding source for the list's SelectedIndex. PropertyChanged fires on every set, even
    /// when the value is the same.
    /// </summary>
    public class MemorySelected : System.ComponentModel.INotifyPropertyChanged
    {
        private int m_nSelectedIndex;        // 0-base index

        public MemorySelected(int nSelectedIndex)
        {
            // The constructor goes through the setter, but nothing has subscribed yet, so no
            // notification reaches anyone.
            SelectedIndex = nSelectedIndex;
        }

        public int SelectedIndex
        {
            get { return m_nSelectedIndex; }

            set
            {
                m_nSelectedIndex = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedIndex"));
                }
            }
        }

        #region Notify members

        public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
