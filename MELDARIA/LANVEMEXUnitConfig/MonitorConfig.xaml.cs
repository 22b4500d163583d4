/*
 * Drives the monitor-source page of the unit configuration sheet. Each time the page is activated
 * it rebuilds the input and output monitor lists from the shared UnitConfigParam, seeds their
 * selection IDs and binds them to the two list views. A radio-button click marks the page dirty
 * and swaps selections so that no two rows in the same list keep the same source. Leaving by Back,
 * Next or Finish writes both lists back to UnitConfigParam, and only if something changed.
 * OnSetActive must run before any click is handled, because the swap logic reads the collections
 * and dictionaries it fills.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows;


using System.Windows.Markup;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using System.Windows.Controls;
using MELDARIA.LANVEMEXUnitConfig.Properties;

#endregion

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// Interaction logic for MonitorConfig.xaml
    /// </summary>
	public partial class MonitorConfig : System.Windows.Controls.UserControl, IPropertyPage
	{
        /// <summary>
        /// Configuration read when the page is activated and by IsPageEnabled, and updated when the
        /// page is left with pending changes.
        /// </summary>
        private UnitConfigParam m_ucp;

        /// <summary>
        /// Bound input and output rows; they are recreated from m_ucp on every OnSetActive, so they
        /// always start from the stored configuration.
        /// </summary>
        private MonitorCfgCollection m_mccInput;
        private MonitorCfgCollection m_mccOutput;

        /// <summary>
        /// Set by any radio-button check and cleared on commit; while it is false, leaving the page
        /// writes nothing back.
        /// </summary>
        private bool m_bChanged = false;

        //Monitor通道编辑中禁止选择重复监听源
        private Dictionary<int, int> m_dicInputSelectedID = new Dictionary<int,int>();
        /// <summary>
        /// Maps ChannelGroup to the SelectedID that row last held, one dictionary per list;
        /// CheckSameSelection reads it to give a displaced row the clicking row's previous source.
        /// </summary>
        private Dictionary<int, int> m_dicOutputSelectedID = new Dictionary<int,int>();

        #region Constructor / Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorConfig(UnitConfigParam ucp)
		{
            try
            {
                // InitializeComponent
                this.InitializeComponent();
                m_ucp = ucp;

                this.ChannelInfo = new ChannelInfoCollection();

                this.m_tbInputMonitor.Text = Properties.Resources.INPUTMONITORSETTING;
                this.m_tbOutputMonitor.Text = Properties.Resources.OUTPUTMONITORSETTING;
                this.m_tbOutputComment.Text = Properties.Resources.OUTPUTMONITORCOMMENT;
            }
            catch (Exception exc)
            {
                LoggingHelper.ErrorLog(exc);
                // The failure is logged before being passed on to the caller.
                throw exc;
            }
        }

        #endregion

        #region IPropertyPage Members

        /// <summary>
        /// Parent Sheet
        /// </summary>
        public PropertySheet ParentSheet
        {
            get; set;
        }

        /// <summary>
        /// Title of Page
        /// </summary>
        public string SheetTitle
        {
            get { return Properties.Resources.MONITORSETTING; }
        }

        #endregion

        #region Public Property
        /// <summary>
        /// ChannelInfo
        /// </summary>
        public ChannelInfoCollection ChannelInfo
        {
            get;
            private set;
        }

        #endregion


        #region Event Controllers

        /// <summary>
        /// Monitor Radio-Button onChecked事件处理程序
        /// 
        /// <para>对每个Radio-Button无法进行绑定，绑定数据源设定失败后，RB选择项不会回读。</para>
        /// <para>采用时间进行处理，外面刷新数据源</para>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_rdbChecked(object sender, RoutedEventArgs e)
        {
            m_bChanged = true;

            // OriginalSource is the clicked radio button, whose DataContext is the row's
            // MonitorCfgInfo; anything else makes CheckSameSelection return without change.
            FrameworkElement fwkElement = e.OriginalSource as FrameworkElement;
            if (fwkElement != null)
            { this.CheckSameSelection(fwkElement); }
        }

        private void CheckSameSelection(FrameworkElement fwkElement)
        {
            //根据本次选择 修正更改的Data数据 本次选择ID与上回ID相等
            MonitorCfgInfo mci = fwkElement.DataContext as MonitorCfgInfo;
            if (mci == null)
            { return; }

            MonitorCfgCollection mcc = null;
            Dictionary<int, int> dic = null;
            // Bit 0x8000 of ChannelGroup separates output rows (set) from input rows (clear),
            // which chooses the list and dictionary that are checked.
            if ((mci.ChannelGroup & 0x00008000) == 0)
            {
                mcc = this.m_mccInput;
                dic = this.m_dicInputSelectedID;
            }
            else
            {
                mcc = this.m_mccOutput;
                dic = this.m_dicOutputSelectedID;
            }

            // A SelectedID of 0 or below is never treated as a clash, so several rows may share
            // it.
            if (mci.SelectedID > 0)
            {
                MonitorCfgInfo mci_check = null;
                foreach (MonitorCfgInfo mci_tmp in mcc)
                {
                    // Only the first other row holding the same source is swapped; the reference
                    // comparison skips the clicked row itself.
                    if (mci_tmp != mci && mci_tmp.SelectedID == mci.SelectedID)
                    {
                        mci_check = mci_tmp;
                        break;
                    }
                }

                if (mci_check != null)
                {
                    // The row that held this source takes the clicked row's previous source.
                    // Example: A held 2 and B held 3; clicking 3 on A gives B 2 and records A=3,
                    // B=2. The lookup expects OnSetActive to have recorded A's group, otherwise it
                    // throws KeyNotFoundException.
                    mci_check.SelectedID = dic[mci.ChannelGroup];
                    dic[mci_check.ChannelGroup] = mci_check.SelectedID;
                }
            }

            dic[mci.ChannelGroup] = mci.SelectedID;
        }

        public bool OnSetActive()
        {
            this.m_mccInput = new MonitorCfgCollection(m_ucp, false);
            this.m_mccOutput = new MonitorCfgCollection(m_ucp, true);

            // Every input row is given a running number that starts at 1. The number skips past a
            // row's own MyselfID when that row had no selection (SelectedID 0). Example: a first
            // row with MyselfID 1 and SelectedID 0 gets 2, and the next row starts from 3.
            int nSelectedIDTemp = 1;

            //以1为起始ID搜索不会造成Duplicate，不会造成下一个Group进行下一轮ID的期货搜索。
            //Input系set中
            foreach (MonitorCfgInfo mci in this.m_mccInput)
            {
                if (mci.SelectedID == 0 && (nSelectedIDTemp == mci.MyselfID))
                {
                    nSelectedIDTemp++;
                }
                mci.SelectedID = nSelectedIDTemp;
                nSelectedIDTemp++ ;//MonitorCfgCollection始终保证list中第一个存在Selection，所以不存在遇到ID==0的情况。
            }

            //给字典赋值
            foreach (MonitorCfgInfo mci in this.m_mccInput)
            { this.m_dicInputSelectedID[mci.ChannelGroup] = mci.SelectedID; }

            // Output rows keep the SelectedID their collection gave them; only the dictionary is
            // seeded.
            foreach (MonitorCfgInfo mci in this.m_mccOutput)
            { this.m_dicOutputSelectedID[mci.ChannelGroup] = mci.SelectedID; }

            this.m_lvMonitorInput.ItemsSource = this.m_mccInput;
            this.m_lvMonitorOutput.ItemsSource = this.m_mccOutput;

            return true;
        }

        /// <summary>
        /// 切换Page的Activity
        /// </summary>
        /// <returns></returns>
        private bool OnSetInactive()
        {
            // The flag is cleared before the write, so a later Back or Next with no new clicks
            // does not write again.
            if (m_bChanged)
            {
                m_bChanged = false;

                m_ucp.ModifyMonitorCfg(this.m_mccInput.GetResult(), this.m_mccOutput.GetResult());
            }
            
            return true;
        }

        /// <summary>
        /// 向前推进Page
        /// </summary>
        /// <returns></returns>
        public bool OnWizardBack()
        {
            return OnSetInactive();
        }

        /// <summary>
        /// 向后推进Page
        /// </summary>
        /// <returns></returns>
        public bool OnWizardNext()
        {
            return OnSetInactive();
        }

        /// <summary>
        /// 完成Page
        /// </summary>
        /// <returns></returns>
        public bool OnWizardFinish()
        {
            return OnSetInactive();
        }


        /// <summary>
        /// The page is enabled only if m_ucp has at least one channel in the Output area; an empty
        /// ChannelInfo map disables it.
        /// </summary>
        public bool IsPageEnabled()
        {
            //存在Output
            foreach (ChannelInfo ci in m_ucp.ChannelInfo.Values)
            {
                if (ci.ChArea == CHAREA.Output)
                { return true; }
            }

            return false;
        }
        #endregion
    }
}
