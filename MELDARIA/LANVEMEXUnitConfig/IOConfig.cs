/*
 * Runs a wizard page that chooses the hardware for each module slot, the console input, the A and
 * B CobraNet input and output ports, and the audio bus count, and stores them in a shared
 * UnitConfigParam. OnSetActive creates one SlotChannel control per slot from m_ucp.PhysicalInfo,
 * sets the checkboxes from the stored cards and selects the stored bus count. While the page is
 * shown, each slot, CobraNet or console change calls CheckNextButton, which allows Next only when
 * the inputs and outputs chosen make a usable pair. OnSetInactive collects the choices with
 * GetResult, passes them to m_ucp.ModifyPhysicalInfo and removes the slot controls, so OnSetActive
 * and OnSetInactive must be called in pairs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEXUnitConfig.Properties;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// IOConfig.xaml の相互作用ロジック
    /// </summary>
    public partial class IOConfig : UserControl, IPropertyPage
    {
        /// <summary>
        /// Shared unit parameter: read in OnSetActive, written in OnSetInactive and each time the
        /// bus count selection changes.
        /// </summary>
        private UnitConfigParam m_ucp = null;

        /// <summary>
        /// Slot単位の構成ヘルパ
        /// </summary>
        private List<SlotChannel> m_lstSlotChannel = null;

        /// <summary>BUS番号列挙</summary>
        private ObservableCollection<int> m_lstBusNum = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IOConfig(UnitConfigParam ucp)
        {
            try
            {
                InitializeComponent();
                m_ucp = ucp;

                m_lstSlotChannel = new List<SlotChannel>();

                // Bus counts on offer: 4 to 24 in steps of 4.
                m_lstBusNum = new ObservableCollection<int>();
                m_lstBusNum.Add(4);
                m_lstBusNum.Add(8);
                m_lstBusNum.Add(12);
                m_lstBusNum.Add(16);
                m_lstBusNum.Add(20);
                m_lstBusNum.Add(24);

                Binding busnum_binding = new Binding();
                busnum_binding.Source = m_lstBusNum;
                this.m_cmbBusChNum.SetBinding(ComboBox.ItemsSourceProperty, busnum_binding);
                // Subscribed here once, so it stays attached for the life of the control, unlike
                // the slot handlers, which are attached and removed per activation.
                this.m_cmbBusChNum.SelectionChanged += new SelectionChangedEventHandler(m_cmbBusChNum_SelectionChanged);
                
                m_gbModule.Header = Properties.Resources.MODULESETTING;
                m_gbBus.Header = Properties.Resources.BUSSETTING;
                m_tbBusNum.Text = Properties.Resources.BUSNUMBER;
                m_gbCobraNet.Header = Properties.Resources.COBRANETSETTING;
                m_tbCobraA.Text = Properties.Resources.COBRA_A;
                m_chkCobraInA.Content = Properties.Resources.INPUT;
                m_chkCobraOutA.Content = Properties.Resources.OUTPUT;
                m_tbCobraB.Text = Properties.Resources.COBRA_B;
                m_chkCobraInB.Content = Properties.Resources.INPUT;
                m_chkCobraOutB.Content = Properties.Resources.OUTPUT;

                m_gbConsole.Header = Properties.Resources.CONSOLESETTING;
                m_chkConsoleIn.Content = Properties.Resources.USECONSOLEIN;

                m_txtMonitorInputAdvice.Text = Properties.Resources.MONITORINPUTADVICE;
                m_txtCobraAdvice.Text = Properties.Resources.COBRAADVICE;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #region IPropertyPage メンバ
        /// <summary>このプロパティページを保持するPropertySheet</summary>
        public PropertySheet ParentSheet { get; set; }
        /// <summary>プロパティページのタイトル</summary>
        public string SheetTitle
        {
            get
            {
                return Properties.Resources.IOSETTING;
            }
        }

        /// <summary>
        /// Every change handler logs its exception and does not rethrow it, so a failure is not
        /// passed on from the WPF event.
        /// </summary>
        private void sc_UsingSlotChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nextボタンの状態を更新する。
                CheckNextButton();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        private void m_chkCobraChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nextボタンの状態を更新する。
                CheckNextButton();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        private void m_chkConsoleIn_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nextボタンの状態を更新する。
                CheckNextButton();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        private void m_cmbBusChNum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The items are boxed ints; a null selection converts to 0.
                m_ucp.AudioBusNum = Convert.ToInt32(this.m_cmbBusChNum.SelectedItem);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #region プロパティページ処理
        /// <summary>捕捉したD2K物理設定を設定する。</summary>
        private Dictionary<PhysicalNo, LANVEMEXCard> GetResult()
        {
            Dictionary<PhysicalNo, LANVEMEXCard> pInfo = new Dictionary<PhysicalNo, LANVEMEXCard>();

            // Null entries are skipped; each remaining slot writes the card its control has
            // selected.
            foreach (SlotChannel sc in m_lstSlotChannel)
            {
                if (sc != null)
                {
                    pInfo[sc.SlotNo] = sc.GetCurSel();
                }
            }

            // Console input is stored as D_2012C when checked and Blank otherwise, the same
            // pairing OnSetActive uses when reading it back.
            pInfo[PhysicalNo.ConsoleIn] = m_chkConsoleIn.IsChecked == true ? LANVEMEXCard.D_2012C : LANVEMEXCard.Blank;

            pInfo[PhysicalNo.CobraRxA] = m_chkCobraInA.IsChecked == true ? LANVEMEXCard.CobraNetIn : LANVEMEXCard.Blank;
            pInfo[PhysicalNo.CobraRxB] = m_chkCobraInB.IsChecked == true ? LANVEMEXCard.CobraNetIn : LANVEMEXCard.Blank;
            pInfo[PhysicalNo.CobraTxA] = m_chkCobraOutA.IsChecked == true ? LANVEMEXCard.CobraNetOut : LANVEMEXCard.Blank;
            pInfo[PhysicalNo.CobraTxB] = m_chkCobraOutB.IsChecked == true ? LANVEMEXCard.CobraNetOut : LANVEMEXCard.Blank;

            // Every slot, the console input and all four network audio ports get an entry on every
            // call, so a cleared checkbox is written as LANVEMEXCard.Blank and overwrites an earlier
            // selection.
            return pInfo;
        }

        /// <summary>このページがアクティブに設定された時に呼ばれる。</summary>
        /// <returns>処理結果。</returns>
        public bool OnSetActive()
        {
            // Appends one control per slot; without an OnSetInactive in between, a second
            // activation would add a second set.
            foreach (PhysicalNo pNO in DataConst.SlotEnumeration())
            {
                SlotChannel sc = new SlotChannel(pNO, this.m_ucp.PhysicalInfo[pNO]);
                sc.Margin = new Thickness(5, 0, 0, 5);
                DockPanel.SetDock(sc, Dock.Top);
                sc.UsingSlotChecked += new RoutedEventHandler(sc_UsingSlotChecked);
                this.m_dpModule.Children.Add(sc);
                m_lstSlotChannel.Add(sc);
            }

            // Setting the checkboxes can raise their handlers, which call CheckNextButton, so
            // ParentSheet must be assigned before this method runs.
            if (m_ucp.PhysicalInfo[PhysicalNo.ConsoleIn] == LANVEMEXCard.D_2012C)
            {
                m_chkConsoleIn.IsChecked = true;
            }
            else
            {
                m_chkConsoleIn.IsChecked = false;
            }

            if (m_ucp.PhysicalInfo[PhysicalNo.CobraRxA] == LANVEMEXCard.CobraNetIn)
            {
                m_chkCobraInA.IsChecked = true;
            }
            else
            {
                m_chkCobraInA.IsChecked = false;
            }

            if (m_ucp.PhysicalInfo[PhysicalNo.CobraRxB] == LANVEMEXCard.CobraNetIn)
            {
                m_chkCobraInB.IsChecked = true;
            }
            else
            {
                m_chkCobraInB.IsChecked = false;
            }

            if (m_ucp.PhysicalInfo[PhysicalNo.CobraTxA] == LANVEMEXCard.CobraNetOut)
            {
                m_chkCobraOutA.IsChecked = true;
            }
            else
            {
                m_chkCobraOutA.IsChecked = false;
            }

            if (m_ucp.PhysicalInfo[PhysicalNo.CobraTxB] == LANVEMEXCard.CobraNetOut)
            {
                m_chkCobraOutB.IsChecked = true;
            }
            else
            {
                m_chkCobraOutB.IsChecked = false;
            }

            // Run once after all checkboxes are set, so the Next button matches the stored
            // configuration even if no handler fired.
            CheckNextButton();

            // The cast gives a boxed int that can equal one of the int items in m_lstBusNum; a
            // value other than 4 to 24 matches no item.
            m_cmbBusChNum.SelectedItem = (int)m_ucp.AudioBusNum;

            return true;
        }
        /// <summary>このページがノンアクティブに設定された時に呼ばれる。</summary>
        /// <returns>処理結果。</returns>
        public bool OnSetInactive()
        {
            // Saves the choices before the slot controls are removed, because GetResult reads from
            // those controls.
            m_ucp.ModifyPhysicalInfo(GetResult());

            foreach (SlotChannel sc in this.m_lstSlotChannel)
            {
                // Removing a new delegate instance works because delegates with the same target
                // and method compare equal.
                sc.UsingSlotChecked -= new RoutedEventHandler(sc_UsingSlotChecked);
            }
            // Clearing both the list and the panel lets the next OnSetActive rebuild the controls
            // without duplicates.
            this.m_lstSlotChannel.Clear();
            this.m_dpModule.Children.Clear();

            return true;
        }

        /// <summary>Backボタンが選択された事を通知する</summary>
        /// <returns>値がtrueの場合は、キャンセルして前のページに戻る。 falseの場合はそのまま移動する。</returns>
        public bool OnWizardBack()
        {
            return OnSetInactive();
        }

        /// <summary>Nextボタンが選択された事を通知する</summary>
        /// <returns>値がtrueの場合は、キャンセルして次のページに戻る falseの場合はそのまま移動する。</returns>
        public bool OnWizardNext()
        {
            return OnSetInactive();
        }
        /// <summary>ウィザードのFinishボタンが選択された事を通知する</summary>
        /// <returns>値がtrueの場合は、キャンセルして次のページに戻る falseの場合はそのまま移動する。</returns>
        public Boolean OnWizardFinish()
        {
            return OnSetInactive();
        }

        /// <summary>このページが表示される可能性があるかどうかの状態を返す</summary>
        /// <returns>この値がtrueの場合は表示される。falseの場合は表示されない。</returns>
        public bool IsPageEnabled()
        {
            // The page is always shown, unlike the CobraNet page, which depends on the channels of
            // the receive ports.
            return true;
        }
        #endregion
        #endregion

        /// <summary>ウィザードのNext/Closeボタンを有効、無効状態を更新する</summary>
        private void CheckNextButton()
        {
            bool bInputSelected = false;
            bool bOutputSelected = false;
            bool bIsCobraSelected = false;
            bool bIsCobraOut = false;

            // Because of the else-if, a slot with both input and output checked counts only as an
            // input.
            foreach (SlotChannel sc in m_lstSlotChannel)
            {

                if (sc.IsInputChecked)
                {
                    bInputSelected = true;
                }
                else if (sc.IsOutputChecked)
                {
                    bOutputSelected = true;
                }
            }

            // The console input counts as a local input; CobraNet inputs are tracked separately in
            // bIsCobraSelected.
            if (m_chkConsoleIn.IsChecked == true)
            {
                bInputSelected = true;
            }
            if (m_chkCobraInA.IsChecked == true)
            {
                bIsCobraSelected = true;
            }
            if (m_chkCobraInB.IsChecked == true)
            {
                bIsCobraSelected = true;
            }
            if (m_chkCobraOutA.IsChecked == true)
            {
                bIsCobraOut = true;
            }
            if (m_chkCobraOutB.IsChecked == true)
            {
                bIsCobraOut = true;
            }

            // Example: console input plus CobraNet output A gives true; CobraNet input A plus
            // output A with no slot or console selected gives false, since the CobraNet ports
            // alone never enable Next.
            bool bNext = false;

            // 入出力が選択された場合。
            if (bInputSelected)
            {
                // 出力又はCobraNet出力が選択されている場合
                if (bOutputSelected || bIsCobraOut)
                {
                    bNext = true;
                }
            }
            // 出力が選択された場合。
            if (bOutputSelected )
            {
                // 入力又はCobraNet入力が選択されている場合
                if (bInputSelected || bIsCobraSelected)
                {
                    // A local output paired with a local or CobraNet input also allows Next.
                    bNext = true;
                }
            }

            // Requires ParentSheet to be set; it is read on every call, including calls from the
            // checkbox handlers.
            ParentSheet.EnableNextButton(bNext);
        }
    }
}
