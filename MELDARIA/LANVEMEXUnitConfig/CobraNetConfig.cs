/*
 * Runs a wizard page where each CobraNet-related channel is given one of five channel areas
 * (CobraNet input, sub-input, bus, output or unconnected) and writes the changes back to the
 * shared UnitConfigParam. OnSetActive builds the row collection m_cac from m_ucp and records each
 * such channel's current area in m_dicCAInfo. While the page is shown, the radio-button handlers
 * set m_bChanged and apply one rule: sub-input and bus can be chosen only when more than one input
 * exists. When the page is left, OnSetInactive compares m_cac.GetResult() with that snapshot,
 * reassigns the changed channels, compacts each area and recalculates the unit's channel counts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEXUnitConfig.Properties;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// CobraNetConfig.xaml の相互作用ロジック
    /// </summary>
    public partial class CobraNetConfig : UserControl, IPropertyPage
    {
        /// <summary>ユニット構造情報</summary>
        private UnitConfigParam m_ucp = null;

        /// <summary>CobraNet入力ｻﾌﾞ情報</summary>
        CobraNetAssignCollection m_cac = null;

        /// <summary>変更が行なわれたか</summary>
        private bool m_bChanged = false;

        /// <summary>ページ表示時のチャンネル領域</summary>
        private Dictionary<ChannelAttribute, CHAREA> m_dicCAInfo = new Dictionary<ChannelAttribute, CHAREA>();

        /// <summary>コンストラクタ</summary>
        public CobraNetConfig(UnitConfigParam ucp)
        {
            try
            {
                InitializeComponent();

                // Only the reference is kept here; m_cac and m_dicCAInfo are built in OnSetActive,
                // so they match m_ucp each time the page is shown.
                m_ucp = ucp;

                m_tbCobraNetUse.Text = Properties.Resources.COBRANETCHANNELUSE;
            }
            catch (Exception ex)
            {
                // The exception is logged and then thrown again, so a failed construction still
                // reaches the caller.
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
                return Properties.Resources.COBRANETCHANNELUSE;
            }
        }

        #region ListView Binding
        /// <summary>
        /// Marks the page as changed, then re-enables sub-input and bus choices if the inputs now
        /// number more than one.
        /// </summary>
        private void m_rdbInChecked(object sender, RoutedEventArgs e)
        {
            m_bChanged = true;
            ValidateCobraSubInAndBus();
        }
        /// <summary>
        /// Marks the page as changed, then applies the rule that sub-input and bus need at least
        /// two inputs.
        /// </summary>
        private void m_rdbOtherChecked(object sender, RoutedEventArgs e)
        {
            m_bChanged = true;
            InvalidateCobraSubInAndBus();
        }

        /// <summary>
        /// Counts the rows whose input choice is selected; an empty collection gives 0.
        /// </summary>
        private int GetCobraInCount(CobraNetAssignCollection lstCobraNetAssign)
        {
            int nCount = 0;
            foreach (CobraNetAssignInfo info in lstCobraNetAssign)
            {
                if (info.IsInSelected)
                {
                    nCount++;
                }
            }
            return nCount;
        }

        private void ValidateCobraSubInAndBus()
        {
            Int32 nInCount = m_ucp.TempAudioInputNum;
            Int32 nCobraInCount = GetCobraInCount(m_cac);

            // Example: TempAudioInputNum 1 plus one CobraNet input row gives 2, so every row is
            // enabled; a total of exactly 1 leaves the enabled flags as they are.
            if ((nInCount + nCobraInCount) > 1)
            {
                foreach (CobraNetAssignInfo info in m_cac)
                {
                    if (info.IsSubInEnabled == false)
                    {
                        info.IsSubInEnabled = true;
                    }
                    if (info.IsBusEnabled == false)
                    {
                        info.IsBusEnabled = true;
                    }
                }
            }
        }
        private void InvalidateCobraSubInAndBus()
        {
            Int32 nInCount = m_ucp.TempAudioInputNum;
            Int32 nCobraInCount = GetCobraInCount(m_cac);

            // A total of 1 or less leaves too few inputs for sub-input or bus routing, so these
            // choices are withdrawn.
            if ((nInCount + nCobraInCount) <= 1)
            {
                // With no input at all, one row is switched back to input so that at least one
                // input exists.
                if ((nInCount + nCobraInCount) <= 0)
                {
                    List<CobraNetAssignInfo> lstInfo = new List<CobraNetAssignInfo>();

                    foreach (CobraNetAssignInfo info in m_cac)
                    {
                        if ((info.IsSubInSelected == true) ||
                            (info.IsBusSelected == true))
                        {
                            lstInfo.Add(info);
                        }
                    }

                    // Only the last row that has sub-input or bus selected is converted; if no row
                    // has either selected, nothing changes and m_bChanged is not set.
                    if (lstInfo.Count >= 1)
                    {
                        lstInfo[lstInfo.Count - 1].IsSubInSelected = false;
                        lstInfo[lstInfo.Count - 1].IsBusSelected = false;
                        lstInfo[lstInfo.Count - 1].IsInSelected = true;

                        m_bChanged = true;
                    }
                }

                // Runs for totals of 0 and 1, including the row converted just above, so an input
                // row cannot be moved to sub-input or bus.
                foreach (CobraNetAssignInfo info in m_cac)
                {
                    if (info.IsInSelected == true)
                    {
                        info.IsSubInEnabled = false;
                        info.IsBusEnabled = false;
                    }
                }
            }

        }
        #endregion

        /// <summary>このページがアクティブに設定された時に呼ばれる。</summary>
        /// <returns>処理結果。</returns>
        public bool OnSetActive()
        {
            // Rebuilt on every activation, so selections that were never applied are dropped.
            m_cac = new CobraNetAssignCollection(m_ucp);
            m_lvConfig.ItemsSource = m_cac;

            // The snapshot is cleared before it is filled, so channels whose area has since moved
            // outside the five CobraNet areas leave no stale entry.
            m_dicCAInfo.Clear();

            // Same five areas that ChAreaEnumeration yields; channels in any other area are
            // neither snapshotted nor touched on apply.
            Predicate<ChannelInfo> predicate = (ChannelInfo ci) =>
            {
                switch (ci.ChArea)
                {
                    case CHAREA.COBRAInput:    // 0x03 CobraNet入力
                    case CHAREA.CobraSubIn:
                    case CHAREA.CobraBus:
                    case CHAREA.COBRAOutput:   // 0x05 CobraNet出力
                    case CHAREA.None:         // 0x07 未接続
                        return true;
                    default:
                        return false;
                }
            };

            foreach (KeyValuePair<ChannelAttribute, ChannelInfo> pair in m_ucp.ChannelInfo.ChannelAttributeInfoEnumeration(predicate))
            {
                m_dicCAInfo[pair.Key] = pair.Value.ChArea;
            }

            // Enforces the input rule on the freshly loaded rows, which can already set m_bChanged
            // before the user acts.
            InvalidateCobraSubInAndBus();

            return true;
        }
        /// <summary>変化していないチャンネルをリストに追加する</summary>
        private void SetNotChangedChannels(Dictionary<ChannelAttribute, CHAREA> dicCAInfo, CHAREA nChArea, Action<ChannelInfo> dlgAddChannelInfo)
        {
            ChannelInfo ci;

            // Every key of dicCAInfo must also be in m_dicCAInfo, since the indexer throws for a
            // missing key.
            foreach (ChannelAttribute ca in dicCAInfo.Keys)
            {
                if (m_dicCAInfo[ca] == dicCAInfo[ca])
                {
                    ci = ((Dictionary<ChannelAttribute, ChannelInfo>)m_ucp.ChannelInfo)[ca];

                    // Channels with a number of 0 or less, including ones reset to -1, are not
                    // carried over as unchanged.
                    if (ci.ChArea == nChArea && ci.Channel > 0)
                    {
                        dlgAddChannelInfo(ci);
                    }
                }
            }
        }
        /// <summary>入力選択情報を適用する</summary>
        private void ApplyInputChAreas(Dictionary<ChannelAttribute, CHAREA> dicCAInfo)
        {
            // Holds one compaction per area from ChAreaEnumeration; no other area has an entry.
            Dictionary<CHAREA, ChannelCompaction> dicChannelCompaction = new Dictionary<CHAREA, ChannelCompaction>();
            ChannelCompaction ch;

            foreach (CHAREA nChArea in ChAreaEnumeration())
            {
                ch = new ChannelCompaction(nChArea);

                // Unchanged channels go into each area's compaction first, ahead of the changed
                // channels added in the next loop.
                SetNotChangedChannels(dicCAInfo, nChArea, ch.AddChannelInfo);

                // アサインリストに残す対象のデータをリスト化する。
                dicChannelCompaction[nChArea] = ch;
            }

            ChannelInfo ci;
            // A changed channel moves to its new area with channel number -1 and ChannelNum 2, and
            // is appended to that area's compaction.
            Action<CHAREA, ChannelInfo> dlgChNoInit = (CHAREA nChArea, ChannelInfo ci_) =>
                {
                    ci_.SetChArea(nChArea);
                    ci_.SetChannel(-1);
                    ci_.ChannelNum = 2;

                    dicChannelCompaction[nChArea].AddChannelInfo(ci_);
                };

            foreach (ChannelAttribute ca in dicCAInfo.Keys)
            {
                if (m_dicCAInfo[ca] != dicCAInfo[ca])
                {
                    // The snapshot is updated at once, so a later apply counts this channel as
                    // unchanged.
                    m_dicCAInfo[ca] = dicCAInfo[ca];

                    ci = ((Dictionary<ChannelAttribute, ChannelInfo>)m_ucp.ChannelInfo)[ca];

                    switch (dicCAInfo[ca])
                    {
                        case CHAREA.COBRAInput:    // 0x03 CobraNet入力
                        case CHAREA.CobraSubIn:
                        case CHAREA.CobraBus:
                            break;
                        case CHAREA.COBRAOutput:   // 0x05 CobraNet出力
                            break;
                        case CHAREA.None:         // 0x07 未接続
                            break;
                        // Any other area has no compaction, so the channel is skipped rather than
                        // passed to dlgChNoInit.
                        default:
                            continue;
                    }

                    dlgChNoInit(dicCAInfo[ca], ci);
                }
            }

            // Compaction runs only after every area has received both its unchanged and its
            // changed channels.
            foreach (CHAREA nChArea in ChAreaEnumeration())
            {
                dicChannelCompaction[nChArea].DoCompaction();
            }
        }

        /// <summary>このページがノンアクティブに設定された時に呼ばれる。</summary>
        /// <returns>処理結果。</returns>
        private bool OnSetInactive()
        {
            if (m_bChanged)
            {
                // The flag is cleared before applying, so a second leave with no new edits does
                // not apply the same result again.
                m_bChanged = false;

                ApplyInputChAreas(m_cac.GetResult());
            }

            // The channel counts are recalculated on every leave, whether or not anything was
            // applied.
            m_ucp.RecalcInputChannelNum();
            m_ucp.RecalcOutputChannelNum();
            return true;
        }

        /// <summary>Backボタンが選択された事を通知する</summary>
        /// <returns>値がtrueの場合は、キャンセルして前のページに戻る。 falseの場合はそのまま移動する。</returns>
        public bool OnWizardBack()
        {
            // Back, Next and Finish all apply the page through OnSetInactive, which always returns
            // true.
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
        public bool OnWizardFinish()
        {
            // Finish calls OnSetInactive, so changes made on this page are applied when the
            // wizard is finished here.
            return OnSetInactive();
        }

        /// <summary>このページが表示される可能性があるかどうかの状態を返す</summary>
        /// <returns>この値がtrueの場合は表示される。falseの場合は表示されない。</returns>
        public bool IsPageEnabled()
        {
            // CobraNet入力 I/Oスタッフカード装着状態
            foreach (ChannelAttribute ca in ((Dictionary<ChannelAttribute, ChannelInfo>)m_ucp.ChannelInfo).Keys)
            {
                // Only channels on the two CobraNet receive ports decide whether the page is
                // shown.
                if (ca.PhysicalNo == PhysicalNo.CobraRxA ||
                    ca.PhysicalNo == PhysicalNo.CobraRxB)
                {
                    ChannelInfo ci = ((Dictionary<ChannelAttribute, ChannelInfo>)m_ucp.ChannelInfo)[ca];

                    switch (ci.ChArea)
                    {
                        case CHAREA.COBRAInput:    // 0x03 CobraNet入力
                        case CHAREA.CobraSubIn:
                        case CHAREA.CobraBus:
                        case CHAREA.COBRAOutput:   // 0x05 CobraNet出力
                        case CHAREA.None:         // 0x07 未接続
                            return true;
                    }
                }
            }

            // With no such channel in one of the five areas, including an empty channel table, the
            // page is hidden.
            return false;
        }
        #endregion

        /// <summary>ChAreaを返す</summary>
        static IEnumerable<CHAREA> ChAreaEnumeration()
        {
            // This order sets the order in which ApplyInputChAreas builds and then compacts the
            // areas.
            yield return CHAREA.COBRAInput;    // 0x03 CobraNet入力
            yield return CHAREA.CobraSubIn;
            yield return CHAREA.CobraBus;
            yield return CHAREA.COBRAOutput;   // 0x05 CobraNet出力
            yield return CHAREA.None;         // 0x07 未接続
        }
    }
}
