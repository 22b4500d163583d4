/*
 * A property-sheet page for assigning a filter count to each input and output channel, while
 * showing how many filters remain on two DSPs. OnSetActive copies the counts from the shared
 * UnitConfigParam into a local dictionary, builds one FilterAssign control per channel and
 * computes both remainders. When a control's selection changes, the handler updates the
 * dictionary, recomputes the remainders, re-checks every control against its DSP's remainder and
 * copies the value to the stereo partner control. Back, Next and Finish all call OnSetInactive,
 * which writes the counts back only if something changed and then discards the controls, so each
 * activation builds a fresh set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// FilterConfig.xaml の相互作用ロジック
    /// </summary>
    public partial class FilterConfig : UserControl, IPropertyPage
    {
        /// <summary>
        /// Controls are kept in creation order, with Channel followed by Channel + 1 for each
        /// entry, so the two channels of a pair are adjacent nodes; the stereo partner lookup
        /// relies on this.
        /// </summary>
        private LinkedList<FilterAssign>    m_lstFilterAssign = new LinkedList<FilterAssign>();
        /// <summary>
        /// The shared unit configuration: this page reads ChannelInfo, FilterNums and StereoCfg
        /// from it and writes back through ModifyFilterNumInfo.
        /// </summary>
        private UnitConfigParam             m_ucp;
        /// <summary>
        /// Set only when a selection differs from the stored count, and cleared when the counts are
        /// written back.
        /// </summary>
        private bool                        m_bChanged;

        #region プロパティ

        /// <summary>
        /// プロパティシート取得・設定
        /// </summary>
        public PropertySheet ParentSheet
        {
            get;
            set;
        }

        /// <summary>シートタイトル取得</summary>
        public string SheetTitle
        {
            get { return Properties.Resources.FILTERNUMSETTING; }
        }

        /// <summary>
        /// フィルタ数情報
        /// </summary>
        private Dictionary<ChannelAreaInfo,int>     FilterNums
        {
            // Local working copy of the per-channel counts; edits stay here until OnSetInactive
            // commits them.
            get;
            set;
        }

        /// <summary>
        /// DSP0使用可能フィルタ数
        /// </summary>
        private int     DSP0RemainFilterNum
        {
            get;
            set;
        }

        /// <summary>
        /// DSP1使用可能フィルタ数
        /// </summary>
        private int     DSP1RemainFilterNum
        {
            get;
            set;
        }
        #endregion

        public FilterConfig(UnitConfigParam ucp)
        {
            try
            {
                InitializeComponent();
                m_ucp   = ucp;
                // Entries are added in OnSetActive; reading a key that was never added throws
                // KeyNotFoundException.
                FilterNums  = new Dictionary<ChannelAreaInfo, int>();

                m_gbRestPoint.Header    = Properties.Resources.REMAINFILTERNUM;
                m_tbDSP1.Text           = Properties.Resources.DSP1;
                m_tbPoint1.Text         = Properties.Resources.FILTERPOINT;
                m_tbDSP2.Text           = Properties.Resources.DSP2;
                m_tbPoint2.Text         = Properties.Resources.FILTERPOINT;
                m_tbInputPointSel.Text   = Properties.Resources.INPUTFILTERPOINTSEL;
                m_tbOutputPointSel.Text  = Properties.Resources.OUTPUTFILTERPOINTSEL;
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        // フィルタ割り当てSelectedChanged
        private void fa_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Events whose original source is not a FilterAssign are ignored.
                FilterAssign    fa  = e.OriginalSource as FilterAssign;
                if(fa == null)
                    return;

                ChannelAreaInfo caInfo  = ChannelAreaInfo.GetChannelAreaInfo(fa.ChArea, fa.Channel);

                // Only a real difference marks the page dirty, so assigning a control the value it
                // already stores leaves m_bChanged unset.
                if(FilterNums[caInfo] != fa.Selection)
                {
                    FilterNums[caInfo]  = fa.Selection;
                    m_bChanged          = true;
                }

                // Both remainders are recomputed from the whole dictionary, not adjusted by the
                // difference.
                DSP0RemainFilterNum     = UnitConfigParam.CalcDSP0FilterNum(m_ucp.ChannelInfo, FilterNums);
                DSP1RemainFilterNum     = UnitConfigParam.CalcDSP1FilterNum(m_ucp.ChannelInfo, FilterNums);
                m_lblRemain1.Text           = DSP0RemainFilterNum.ToString();
                m_lblRemain2.Text           = DSP1RemainFilterNum.ToString();

                // Every control is re-checked, because a change on one channel alters the
                // remainder shared by all channels on the same DSP.
                CheckRemains();

                // ステレオ！
                if(m_ucp.StereoCfg[caInfo])
                {
                    LinkedListNode<FilterAssign>    lln;
                    // By this rule, channel 3 is paired with the next node (channel 4), and
                    // channel 4 with the previous node (channel 3).
                    if( (caInfo.Channel & 1) == 1 )
                    {
                        // 奇数=>lower
                        lln = m_lstFilterAssign.Find(fa);
                        if(lln != null)
                            lln = lln.Next; // upper
                    }
                    else
                    {
                        // 偶数=>upper
                        lln = m_lstFilterAssign.Find(fa);
                        if(lln != null)
                            lln = lln.Previous; // lower
                    }
                    if( lln != null )
                    {
                        // If assigning Selection raises SelectionChanged, this handler runs again
                        // for the partner, and this check then stops the loop because the original
                        // already holds the value.
                        if( lln.Value.Selection != fa.Selection )
                        {
                            // 無駄な再計算を防ぐためにここだけ同じ値の場合はスルー
                            lln.Value.Selection = fa.Selection;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        // フィルタ割り当てマスター生成
        private void CreateFilterAssign(CHAREA nChArea, int nChannel, PhysicalNo nPhysicalNo)
        {
            try
            {
                FilterAssign    fa  = new FilterAssign(nChArea, nChannel, nPhysicalNo);
                // Appending here means the order of calls in OnSetActive fixes the list order.
                m_lstFilterAssign.AddLast(fa);
                fa.SelectionChanged += new RoutedEventHandler(fa_SelectionChanged);

                // TableRow相当のクラス(FilterAssign)を作りたかった・・・
                fa.Margin   = new Thickness(10, 3, 5, 2);
                DockPanel.SetDock(fa, Dock.Top);
                if(nChArea == CHAREA.Input)
                    m_dpInputs.Children.Add(fa);
                else if(nChArea == CHAREA.Output)
                    m_dpOutputs.Children.Add(fa);

                ChannelAreaInfo ca     = ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel);
                // The handler is already attached, and the value equals the stored count, so this
                // assignment does not mark the page changed. The key must exist in FilterNums; a
                // missing key throws, and the exception is logged and rethrown.
                fa.Selection    = FilterNums[ca];
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        // ページ遷移開始
        public bool OnSetActive()
        {
            // Stored counts are copied fresh on each activation, so edits made in an earlier visit
            // that were not committed are discarded.
            foreach(ChannelAreaInfo ca in ChannelAreaInfo.ChannelAreaInfoEnumeration(CHAREA.Input))
            {
                FilterNums[ca]  = m_ucp.FilterNums[ca];
            }
            foreach(ChannelAreaInfo ca in ChannelAreaInfo.ChannelAreaInfoEnumeration(CHAREA.Output))
            {
                FilterNums[ca]  = m_ucp.FilterNums[ca];
            }

            // フィルタ割り当てコントロールを生成
            ChannelInfoList    chinfolist = new ChannelInfoList(m_ucp.ChannelInfo);
            // Sorting fixes both the on-screen order and the list order used for the stereo
            // partner lookup.
            chinfolist.SortByChannel(false);
            foreach(System.Collections.Generic.KeyValuePair<ChannelAttribute, ChannelInfo> kvp in chinfolist)
            {
                if(kvp.Value.ChArea == CHAREA.Input || kvp.Value.ChArea == CHAREA.Output)
                {
                    CreateFilterAssign(kvp.Value.ChArea, kvp.Value.Channel    , kvp.Key.PhysicalNo);
                    // Each entry yields two controls; for example, an entry with channel 5 gives
                    // channels 5 and 6.
                    CreateFilterAssign(kvp.Value.ChArea, kvp.Value.Channel + 1, kvp.Key.PhysicalNo);
                }
            }

            DSP0RemainFilterNum = UnitConfigParam.CalcDSP0FilterNum(m_ucp.ChannelInfo, FilterNums);
            DSP1RemainFilterNum = UnitConfigParam.CalcDSP1FilterNum(m_ucp.ChannelInfo, FilterNums);

            CheckRemains();

            // This page always accepts activation.
            return true;
        }

        // ページ遷移終了(OnSetActiveの鏡)
        private bool OnSetInactive()
        {
            // 新たに割り当てを行ったときだけ通知
            if (m_bChanged)
            {
                // Cleared before the write-back, so a later exit without edits skips
                // ModifyFilterNumInfo.
                m_bChanged = false;
                m_ucp.ModifyFilterNumInfo(FilterNums);
            }

            // Controls and handlers are dropped on every exit because OnSetActive creates a new
            // set; without this, the panels and the list would collect duplicates.
            m_dpInputs.Children.Clear();
            m_dpOutputs.Children.Clear();
            foreach(FilterAssign fa in m_lstFilterAssign)
            {
                // A new delegate for the same method and target removes the existing subscription,
                // because delegates compare equal by target and method.
                fa.SelectionChanged -= new RoutedEventHandler(fa_SelectionChanged);
            }
            m_lstFilterAssign.Clear();
            return true;
        }

        // 戻るボタン
        public bool OnWizardBack()
        {
            // Going back disables the sheet's Finish button before the page is left.
            ParentSheet.EnableFinishButton(false);
            return OnSetInactive();
        }

        // 次のボタン
        public bool OnWizardNext()
        {
            return OnSetInactive();
        }

        // 完了ボタン
        public bool OnWizardFinish()
        {
            // The result of OnSetInactive is ignored, so Finish is never refused.
            OnSetInactive();
            return true;
        }

        public bool IsPageEnabled()
        {
            return true;
        }

        private void CheckRemains()
        {
            foreach(FilterAssign fa in m_lstFilterAssign)
            {
                ChannelAreaInfo    ca = ChannelAreaInfo.GetChannelAreaInfo(fa.ChArea, fa.Channel);
                // Because && binds before ||, ConsoleIn qualifies on its own. Slots 1–4 and
                // ConsoleIn are checked against the DSP0 remainder, slots 5–8 against DSP1, and
                // any other physical number is not checked.
                if( fa.PhysicalNo >= PhysicalNo.Slot1 && fa.PhysicalNo <= PhysicalNo.Slot4 ||
                    fa.PhysicalNo == PhysicalNo.ConsoleIn)
                {
                    fa.CheckRemain(DSP0RemainFilterNum, m_ucp.StereoCfg[ca]);
                }
                else if( fa.PhysicalNo >= PhysicalNo.Slot5 && fa.PhysicalNo <= PhysicalNo.Slot8)
                {
                    fa.CheckRemain(DSP1RemainFilterNum, m_ucp.StereoCfg[ca]);
                }
            }
        }
    }
}
