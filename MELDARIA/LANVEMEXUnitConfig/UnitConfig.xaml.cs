/*
 * First wizard page for adding a unit, where the user enters a name and picks either a processor
 * or a console with an unused ID. The constructor works out from the counts of existing processors
 * and consoles which choices are possible, and prefills the shared UnitConfigParam. OnSetActive
 * restores the stored choice into the controls. The radio handler then switches the parent sheet
 * between Next for a processor and Finish for a console. OnWizardNext or OnWizardFinish writes the
 * chosen name, type and ID back into the same UnitConfigParam.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.LANVEMEXUnitConfig.Properties;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// UnitConfig.xaml の相互作用ロジック
    /// </summary>
    public partial class UnitConfig : UserControl, IPropertyPage
    {
        #region Construct

        /// <summary>
        /// ユニット選択画面を開始する。
        /// </summary>
        /// <param name="ucp">起動シート。</param>
        /// <param name="arySPExists">現存しているプロセッサのユニットIDの配列</param>
        /// <param name="aryCExists">現存しているコンソールのコンソールIDの配列</param>
        public UnitConfig(UnitConfigParam ucp, UnitIDType[] arySPExists, ConsoleIDType[] aryCExists)
        {
            try
            {
                InitializeComponent();
                m_tbUnitName.Text = Properties.Resources.UNITNAME;
                m_tbUnitType.Text = Properties.Resources.UNITTYPE;
                m_tbProcessorID.Text = Properties.Resources.PROCESSORID;
                m_tbConsoleID.Text = Properties.Resources.CONSOLEID;
                m_arySPExists = arySPExists;
                m_aryCExists = aryCExists;

                // With 0 to 3 existing processors the processor option stays open and becomes the
                // default. With 4, the processor radio is disabled and the default flips to
                // console.
                if (arySPExists.Length < 4)
                {
                    // プロセッサを作成できる
                    ucp.IsProcessor = true;
                    // With no processor yet, the combo is filled with ID1 alone instead of going
                    // through FillUnitID.
                    if (arySPExists.Length < 1)
                    {
                        // 作成するのが最初のプロセッサならコンソールを作成できない
                        m_rdb2012C.IsEnabled = false;
                        m_cmbProcessorID.Items.Add(UnitIDType.ID1);
                        m_cmbProcessorID.SelectedIndex = 0;
                    }
                    else
                    {
                        // For a new unit the default is the first unused ID that FillUnitID
                        // listed. When editing, the stored UnitID is kept.
                        FillUnitID();
                        if (ucp.IsNewCreate) { ucp.UnitID = (UnitIDType)m_cmbProcessorID.Items[0]; }
                    }
                }
                else
                {	// SPは４つまでしか設定できない
                    ucp.IsProcessor = false;
                    m_rdb2008SP.IsEnabled = false;
                }

                // Consoles use the same limit of four. If both limits are reached, both radio
                // buttons end up disabled.
                if (aryCExists.Length < 4)
                {	// コンソールは４つまで
                    FillConsoleID();
                    if (ucp.IsNewCreate) { ucp.ConsoleID = (ConsoleIDType)m_cmbConsoleID.Items[0]; }
                }
                else
                {
                    m_rdb2012C.IsEnabled = false;
                }

                m_ucp = ucp;
                m_edtUnitName.LostFocus += new RoutedEventHandler(m_edtUnitName_LostFocus);
                m_edtUnitName.SelectAll();

                // Focus is set in Loaded because a WPF element can't take keyboard focus before it
                // is in the visual tree.
                this.Loaded += new RoutedEventHandler(UnitConfig_Loaded);
            }
            catch (Exception exp) { LoggingHelper.ErrorLog(exp); }
        }

        #endregion

        #region Control event

        private void UnitConfig_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                m_edtUnitName.Focus();
            }
            catch (Exception exp) { LoggingHelper.ErrorLog(exp); }
        }

        private void m_edtUnitName_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The as-cast means a focus loss raised from something other than a TextBox is
                // ignored.
                TextBox tb = e.OriginalSource as TextBox;
                if (tb != null) { tb.SelectAll(); }
            }
            catch (Exception exp) { LoggingHelper.ErrorLog(exp); }
        }

        private void m_rdbChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a nullable bool, and null counts as unchecked, which leads to the
                // console branch.
                if (m_rdb2008SP.IsChecked ?? false)
                {
                    // A processor needs further pages, so only Next is offered and the processor
                    // ID combo is enabled. The console branch does the reverse and ends the wizard
                    // at Finish. ParentSheet must already be set.
                    ParentSheet.EnableFinishButton(false);
                    ParentSheet.EnableNextButton(true);
                    m_tbProcessorID.IsEnabled = true;
                    m_cmbProcessorID.IsEnabled = true;
                    m_tbConsoleID.IsEnabled = false;
                    m_cmbConsoleID.IsEnabled = false;
                }
                else
                {
                    ParentSheet.EnableFinishButton(true);
                    ParentSheet.EnableNextButton(false);
                    m_tbProcessorID.IsEnabled = false;
                    m_cmbProcessorID.IsEnabled = false;
                    m_tbConsoleID.IsEnabled = true;
                    m_cmbConsoleID.IsEnabled = true;
                }
            }
            catch (Exception exp) { LoggingHelper.ErrorLog(exp); }
        }

        #endregion

        #region IPropertyPage メンバ

        /// <summary>
        /// 起動シート。
        /// </summary>
        public PropertySheet ParentSheet { get; set; }

        /// <summary>
        /// このページのタイトル。ユニットの設定。
        /// </summary>
        public string SheetTitle
        {
            get { return Properties.Resources.UNITCONFIG; }
        }

        /// <summary>
        /// ページがアクティブになったら呼ばれる。
        /// </summary>
        /// <returns>成功したら true 、失敗したら false 。</returns>
        public bool OnSetActive()
        {
            m_edtUnitName.Focus();
            // The stored ID must be one of the items filled in the constructor; otherwise the
            // combo shows no selection.
            if (m_ucp.IsProcessor)
            {
                m_cmbProcessorID.SelectedItem = m_ucp.UnitID;
                m_rdb2012C.IsChecked = false;
                m_rdb2008SP.IsChecked = true;
            }
            else
            {
                m_cmbConsoleID.SelectedItem = m_ucp.ConsoleID;
                m_rdb2008SP.IsChecked = false;
                m_rdb2012C.IsChecked = true;
            }
            return true;
        }

        /// <summary>
        /// ページがバックする場合に呼ばれる。
        /// </summary>
        /// <returns>成功したら true 、失敗したら false 。</returns>
        public bool OnWizardBack()
        {
            return true;
        }

        /// <summary>
        /// ページがネクストする場合に呼ばれる。
        /// </summary>
        /// <returns>成功したら true 、失敗したら false 。</returns>
        public bool OnWizardNext()
        {
            // Processor path: the selected ID is copied first, the Create methods then run on the
            // parameter in this order, and the name and processor flag are written last.
            m_ucp.UnitID = (UnitIDType)m_cmbProcessorID.SelectedItem;
            m_ucp.CreatePhysicalInfo();
            m_ucp.CreateChannelInfo();
            m_ucp.CreateMonitorCfg();
            m_ucp.CreateStereoCfg();
            m_ucp.CreateFilterNumInfo();
            m_ucp.CreateXoverCombInfo();

            m_ucp.UnitName = m_edtUnitName.Text;
            m_ucp.IsProcessor = true;

            return true;
        }

        /// <summary>
        /// ページでフィニッシュが押された場合に呼ばれる。
        /// </summary>
        /// <returns>成功したら true 、失敗したら false 。</returns>
        public bool OnWizardFinish()
        {
            // Console path: only the console ID, the name and the flag are set. None of the
            // processor path's Create methods run.
            m_ucp.ConsoleID = (ConsoleIDType)m_cmbConsoleID.SelectedItem;
            m_ucp.UnitName = m_edtUnitName.Text;
            m_ucp.IsProcessor = false;
            return true;
        }

        /// <summary>
        /// このページ選択時に、次のページへ進めるボタンを使えるようにするかどうかを
        /// 返す。
        /// </summary>
        /// <returns>次のページへ進める場合は true 、完了ボタンを使えるようにする
        /// 場合は false 。</returns>
        public bool IsPageEnabled()
        {
            // Always true, so Next starts out usable; m_rdbChecked narrows it once a radio is
            // checked.
            return true;
        }

        #endregion

        #region common function

        /// <summary>
        /// ユニットID（Sound Processor）をコンボボックスにセットする。
        /// </summary>
        private void FillUnitID()
        {
            // Clearing first keeps repeated calls from duplicating entries. Each enumerated ID is
            // kept unless it already exists, and the first one left is preselected. If none are
            // left, nothing is selected.
            m_cmbProcessorID.Items.Clear();
            foreach (UnitIDType uid in DataConst.UnitIDEnumeration())
            {
                if (!m_arySPExists.Contains(uid)) { m_cmbProcessorID.Items.Add(uid); }
            }
            if (m_cmbProcessorID.Items.Count > 0)
            {
                m_cmbProcessorID.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// コンソールIDをコンボボックスにセットする。
        /// </summary>
        private void FillConsoleID()
        {
            // Same filtering for console IDs against the existing console array. The first unused
            // console ID is preselected.
            m_cmbConsoleID.Items.Clear();
            foreach (ConsoleIDType cid in DataConst.ConsoleIDEnumeration())
            {
                if (!m_aryCExists.Contains(cid)) { m_cmbConsoleID.Items.Add(cid); }
            }
            if (m_cmbConsoleID.Items.Count > 0)
            {
                m_cmbConsoleID.SelectedIndex = 0;
            }
        }

        #endregion

        #region Member variables

        /// <summary>
        /// Sheet Parameter
        /// </summary>
        private UnitConfigParam m_ucp;
        private UnitIDType[] m_arySPExists;
        private ConsoleIDType[] m_aryCExists;

        #endregion
    }
}
