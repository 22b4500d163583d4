/*
 * Turns the stored crossover combinations and stereo flags of a UnitConfigParam into editable row
 * collections, and turns the edited rows back into results. XoverCombCollection gets one row per
 * output channel. It makes each group's member rows match their head, then assigns a picture to
 * each row and enables and checks its five buttons. CalcCombination rewrites rows when a button is
 * chosen, then redraws and reapplies the button limits. GetResult merges the rows with the
 * previous XoverCombinationCollection to rebuild box types, offsets and filter counts.
 * StereoCfgCollection lists the channels of one area as StereoCfgInfo rows, and its GetResult
 * collects their IsStereo flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>XO コンビネーション情報のコレクションクラス</summary>
    public class XoverCombCollection : ObservableCollection<XoverCombInfo>
    {
        #region Constructor
        /// <summary>コンストラクタ</summary>
        public XoverCombCollection(UnitConfigParam ucp)
        {
            // The field must be set before Attach runs. Attach reads the output channel count
            // through it, and SetDisableButton reads filter counts and stereo flags through it.
            m_ucp = ucp;
            Clear();
            Attach(ucp);
        }
        #region Method...
        /// <summary>コレクションの情報を追加する初期化処理</summary>
        private void Attach(UnitConfigParam ucp)
        {
            // 8ch単位でXO処理を行なうので、ucp.XoverCombInfoの要素数ではなく、8ch単位の整数で収めた値を利用する
            int nChannel = m_ucp.GetChannelNum(CHAREA.Output);
            // The group logic below treats the rows that directly follow a head as its members, so
            // the order in which Values yields entries decides group membership.
            foreach (XoverCombination xc in ucp.XoverCombInfo.Values)
            {
                //無効なチャンネルは無視
                if (xc.Channel > nChannel)
                {
                    // Channels beyond the current output count get no row, so their combinations
                    // are absent from the grid and from GetResult.
                    continue;
                }
                Add(new XoverCombInfo(xc));
            }
            // 各チャンネルの段数をXO_COMBにあわせる
            for (int nRow = 0; nRow < Items.Count; nRow++)
            {
                XoverCombInfo xci = this[nRow];
                // A row with CombinationNum above 1 and offset 0 is taken as a group head. Its
                // CombinationNum is the number of consecutive rows in the group, itself included.
                if (xci.CombinationNum > 1 && xci.ChOffset == 0)
                {
                    for (int nSeg = 1; nSeg < xci.CombinationNum; nSeg++)
                    {
                        XoverCombInfo xcim = this[nRow + nSeg];
                        // Members that disagree with their head are rewritten. For example, a head
                        // of 3 at row 4 forces rows 5 and 6 to CombinationNum 3 with offsets 1 and
                        // 2. RepairXoverComb later finds such rows by comparing them with the
                        // stored entries.
                        if (xcim.CombinationNum != xci.CombinationNum)
                        {
                            xcim.CombinationNum = xci.CombinationNum;
                            xcim.ChOffset = nSeg;
                        }
                    }
                }
            }
            //Xover画像の描画
            LayoutImage();
            //コンビネーションボタンの有効化
            SetEnableButton();
            //コンビネーションボタンの不許可直し
            SetDisableButton();
        }
        /// <summary>XO COMB情報を修復する</summary>
        private Dictionary<Int32, bool> RepairXoverComb(XoverCombinationCollection xcOld)
        {
            // Maps each member row whose combination or offset differs from xcOld to true.
            // GetResult uses the presence of a key to keep such a row inside its existing group
            // instead of starting a new group there.
            Dictionary<Int32, bool> dicXORepair = new Dictionary<Int32, bool>();
            for (int nRow = 0; nRow < Items.Count; nRow++)
            {
                XoverCombInfo xci = this[nRow];
                if (xci.CombinationNum > 1 && xci.ChOffset == 0)
                {
                    for (int nSeg = 1; nSeg < xci.CombinationNum; nSeg++)
                    {
                        XoverCombInfo xcim = this[nRow + nSeg];
                        if (xcim.CombinationNum != xcOld[xcim.Channel].CombinationNum || xcim.ChOffset != xcOld[xcim.Channel].ChOffset)
                        {
                            // Middle members get one HPF and one LPF, and the last member gets one
                            // HPF and no LPF. For a head of 3 at row 0, row 1 gets 1/1 and row 2
                            // gets 1/0.
                            if (nSeg < xci.CombinationNum - 1)
                            {
                                xcim.HPFNum = 1;
                                xcim.LPFNum = 1;
                            }
                            else
                            {
                                xcim.HPFNum = 1;
                                xcim.LPFNum = 0;
                            }
                            dicXORepair[xcim.Channel] = true;
                        }
                    }
                }
            }
            return dicXORepair;
        }
        /// <summary>編集結果を取得する</summary>
        public XoverCombinationCollection GetResult(XoverCombinationCollection xcOld)
        {
            XoverCombinationCollection xcr = new XoverCombinationCollection();
            XoverCombination xc;
            // nSegCount counts the member rows still to come of a group started in this call.
            // While it is above zero, boxType and nXoverOffset carry over from the head's
            // iteration.
            int nSegCount = 0;
            bool usingTemplate;
            string strTemplateFilename;
            // This runs before the loop because it both marks the repaired channels and writes
            // their HPFNum/LPFNum, which the repaired branch below copies.
            Dictionary<Int32, bool> dicXORepair = RepairXoverComb(xcOld);

            BOXTYPE boxType = BOXTYPE.NONE;
            int nXoverOffset = 0;
            int nMaxhpfnum;
            int nMaxlpfnum;
            foreach (XoverCombInfo t_xci in (Items))
            {
                // By default the filter counts come from the stored entry for this channel;
                // unchanged rows keep them.
                nMaxhpfnum = xcOld[t_xci.Channel].HPFNum;
                nMaxlpfnum = xcOld[t_xci.Channel].LPFNum;
                if (nSegCount == 0)
                {
                    nXoverOffset = 0;
                    // Combination 0 means the channel is not used, so it gets no box and no
                    // filters.
                    if (t_xci.CombinationNum == 0)
                    {
                        boxType = BOXTYPE.NONE;
                        nMaxhpfnum = 0;
                        nMaxlpfnum = 0;
                    }
                    else if (t_xci.CombinationNum != xcOld[t_xci.Channel].CombinationNum || t_xci.ChOffset != xcOld[t_xci.Channel].ChOffset)
                    {
                        // A changed row that was not repaired heads a new or resized group and
                        // gets 0 HPF and 1 LPF. Its box type comes from its channel: channel 5
                        // gives (BOXTYPE)(5 - 1 + 38), value 42. With CombinationNum 3, the next
                        // two rows then become members.
                        if (!dicXORepair.ContainsKey(t_xci.Channel))
                        {
                            boxType = (BOXTYPE)(t_xci.Channel - 1 + 38);
                            nSegCount = t_xci.CombinationNum - 1;
                            nMaxhpfnum = 0;
                            nMaxlpfnum = 1;
                        }
                        else
                        {
                            // A repaired member of an unchanged group takes the box type stored
                            // for its head, at channel minus offset. For example, channel 7 with
                            // offset 2 reads the entry of channel 5.
                            boxType = xcOld[(t_xci.Channel - t_xci.ChOffset)].BoxType;
                            nXoverOffset = t_xci.ChOffset;
                            nMaxhpfnum = t_xci.HPFNum;
                            nMaxlpfnum = t_xci.LPFNum;
                        }
                    }
                    else
                    {
                        // An unchanged row keeps its stored box type and offset along with the
                        // default filter counts.
                        boxType = xcOld[t_xci.Channel].BoxType;
                        nXoverOffset = xcOld[t_xci.Channel].ChOffset;
                    }
                }
                else
                {
                    // For a member of a group started above, the offset advances one per row. The
                    // last member (offset CombinationNum - 1) gets 1/0 and the others get 1/1. For
                    // a new group of 3 at channel 5, channel 6 gets offset 1 and 1/1, and channel
                    // 7 gets offset 2 and 1/0.
                    nXoverOffset++;
                    nSegCount--;
                    if (nXoverOffset < t_xci.CombinationNum - 1)
                    {
                        nMaxhpfnum = 1;
                        nMaxlpfnum = 1;
                    }
                    else
                    {
                        nMaxhpfnum = 1;
                        nMaxlpfnum = 0;
                    }
                }
                // Template use and file name carry over from the stored entry. A channel with no
                // stored entry gets no template.
                if (xcOld.ContainsKey(t_xci.Channel))
                {
                    usingTemplate = xcOld[t_xci.Channel].UsingTemplate;
                    strTemplateFilename = xcOld[t_xci.Channel].TemplateFileName;
                }
                else
                {
                    usingTemplate = false;
                    strTemplateFilename = string.Empty;
                }
                xc = new XoverCombination(t_xci.Name, t_xci.Channel, boxType, t_xci.CombinationNum, nXoverOffset, nMaxhpfnum, nMaxlpfnum, usingTemplate, strTemplateFilename);
                xcr[t_xci.Channel] = xc;
            }
            return xcr;
        }
        /// <summary>HPF/LPF有効ボタンの初期化</summary>
        public void SetEnableButton()
        {
            // Button n stands for a group of n channels starting at this row, with 0 meaning
            // unused, and the checked button is the one equal to CombinationNum. Every button is
            // enabled first because SetDisableButton only ever disables.
            foreach (XoverCombInfo xci in Items)
            {
                for (int nCount = 0; nCount < 5; nCount++)
                {
                    xci.SetEnable(nCount, true);
                    xci.SetCheck(nCount, (xci.CombinationNum == nCount ? true : false));
                }
            }
        }
        /// <summary>HPF/LPFコンビネーションボタンの不許可直し</summary>
        public void SetDisableButton()
        {
            //未定義チャンネルを無効にする
            foreach (XoverCombInfo xci in Items)
            {
                // Each existing channel at offsets 0 to 3 that has fewer than 6 filters disables
                // every button whose group would reach it. For the row of channel 3, channel 4
                // (offset 1) with 4 filters disables buttons 2 to 4. At offset 0, only button 0 is
                // left.
                for (int nCount = 0; nCount < 4; nCount++)
                {
                    if (xci.Channel + nCount <= m_ucp.GetChannelNum(CHAREA.Output))
                    {
                        ChannelAreaInfo cai = ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Output, xci.Channel + nCount);
                        int nMaxFilterNum = m_ucp.FilterNums[cai];
                        //使われていないチャンネルのボタンを無効にする
                        if (nMaxFilterNum < 6)
                        {
                            for (int nType = nCount + 1; nType < 5; nType++)
                            {
                                xci.SetEnable(nType, false);
                            }
                        }
                    }
                }
            }

            //ここからは、ステレオアサインの時だけ行う
            List<int> lstStereoLinkedXOver = new List<int>();
            foreach (XoverCombInfo xci in this.Items)
            {
                // The same rule applies to stereo: a stereo-assigned channel at offset count
                // disables buttons count+1 to 4 on this row, so no new group can cover it.
                for (int count = 0; count < 4; count++)
                {
                    if (xci.Channel + count <= m_ucp.GetChannelNum(CHAREA.Output))
                    {
                        ChannelAreaInfo cai = ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Output, xci.Channel + count);
                        bool bStereoAssigned = m_ucp.StereoCfg[cai];
                        if (bStereoAssigned)
                        {
                            for (int type = count + 1; type < 5; type++)
                            {
                                xci.SetEnable(type, false);
                            }
                        }
                    }
                }

                //ステレオアサインされている場合
                if (xci.CombinationNum > 0 && xci.Channel == 1)
                {
                    // Only the group at channel 1 is checked for stereo members. Each stereo
                    // channel inside it adds 1 to the list, so 1 can appear more than once.
                    for (int nsegCount = 0; nsegCount < xci.CombinationNum; nsegCount++)
                    {
                        if (xci.Channel + nsegCount <= m_ucp.GetChannelNum(CHAREA.Output))
                        {

                            ChannelAreaInfo cai = ChannelAreaInfo.GetChannelAreaInfo(CHAREA.Output, xci.Channel + nsegCount);
                            bool bStereoAssigned = m_ucp.StereoCfg[cai];
                            if (bStereoAssigned)
                            {
                                lstStereoLinkedXOver.Add(xci.Channel);
                            }
                            
                        }
                    }
                }
            }

            //右側の余っているチャンネルは「使わない」しか選べない
            for (int nRemain = 1; nRemain < 4; nRemain++)
            {
                // Buttons whose group would run past the last row are disabled. The last row keeps
                // buttons 0 and 1, the second to last keeps 0 to 2, and the third to last loses
                // only button 4. The range check covers collections with fewer than three rows.
                for (int nRemain2 = 0; nRemain2 < 4 - nRemain; nRemain2++)
                {
                    if (this.Count - nRemain >= 0 && this.Count - nRemain < this.Items.Count)
                    {
                        this.Items[this.Count - nRemain].SetEnable(4 - nRemain2, false);
                    }
                }
            }
            //マルチウェイボタンの不許可直し
            for (int nRow = 0; nRow < this.Count; nRow++)
            {
                XoverCombInfo xci = this.Items[nRow];
                if (xci.CombinationNum > 1)
                {
                    // Members of an existing group lose all five buttons, so only the head can
                    // change the group.
                    for (int nSegCount = 1; nSegCount < xci.CombinationNum; nSegCount++)
                    {
                        for (int nxciCol = 0; nxciCol < 5; nxciCol++)
                        {
                            if (nRow + nSegCount >= this.Items.Count)
                            {
                                break;
                            }
                            this.Items[nRow + nSegCount].SetEnable(nxciCol, false);
                        }
                    }
                    // Skips the members so they are not read as heads. With CombinationNum 3 at
                    // row 4, the loop continues at row 7.
                    nRow += xci.CombinationNum - 1;
                }
            }

            //ステレオアサインされている場合は段数キーに影響しない
            foreach (int nStereoLinkedChannel in lstStereoLinkedXOver)
            {
                // Resets the group to 0 at row index channel minus one, which is row 0 for channel
                // 1. CalcCombination calls SetDisableButton again, but with the combination now 0
                // the list stays empty. A repeated entry finds the old and new values equal and
                // returns at once.
                int index = nStereoLinkedChannel - 1;
                CalcCombination(index, 0, this[index].CombinationNum);
            }
        }

        /// <summary>指定範囲の要素を列挙する</summary>
        private IEnumerable<XoverCombInfo> ItemEnumeration(int nStart, int nCount)
        {
            // Yields rows lazily, so edits the caller makes to earlier rows are visible to later
            // steps. An nCount of 0 or less yields nothing, which is the case for CombinationNum -
            // 1 on a single row. No range check is done here.
            int nIndex = nStart;
            while (nIndex < nStart + nCount)
            {
                yield return this.Items[nIndex];
                nIndex++;
            }
        }

        /// <summary>選択されたチャンネルのCombinationを変更する</summary>
        public void CalcCombination(int nChannelIndex, int nNewType, int nPreType)
        {
            // nChannelIndex is a row index, nNewType is the chosen button and nPreType is the
            // row's previous combination. Choosing the same button changes nothing and skips the
            // redraw.
            if (nPreType == nNewType)
            {
                return;
            }
            int nChCount, nCount;
            if (nPreType > nNewType)
            {
                // Shrinking walks the old extent: the first nNewType rows form the smaller group
                // and the rest drop to 0. With pre 4 and new 2 at row 0, rows 0 and 1 get 2 with
                // offsets 0 and 1, and rows 2 and 3 get 0. Buttons are re-enabled because
                // SetDisableButton only disables.
                nChCount = 0;
                foreach (XoverCombInfo xci in ItemEnumeration(nChannelIndex, nPreType))
                {
                    // The old button is unchecked before CombinationNum changes because its index
                    // is read from CombinationNum.
                    xci.SetCheck(xci.CombinationNum, false);
                    xci.CombinationNum = nChCount < nNewType ? nNewType : 0;
                    xci.ChOffset = xci.CombinationNum > 0 ? nChCount : 0;
                    xci.SetCheck(xci.CombinationNum, true);
                    for (nCount = 0; nCount < 5; nCount++)
                    {
                        xci.SetEnable(nCount, true);
                    }
                    nChCount++;
                }
            }
            if (nPreType < nNewType)
            {
                // Growing walks the new extent. Any row inside it that already carries a
                // combination has its following CombinationNum - 1 rows reset to 0 and re-enabled.
                // For example, when row 0 grows from 1 to 3 while row 2 heads a group of 2, row 3
                // is freed and rows 0 to 2 become a group of 3 with offsets 0 to 2.
                nChCount = 0;
                foreach (XoverCombInfo xci in ItemEnumeration(nChannelIndex, nNewType))
                {
                    if (xci.CombinationNum != 0)
                    {
                        foreach (XoverCombInfo xcim in ItemEnumeration(nChannelIndex + nChCount + 1, xci.CombinationNum - 1))
                        {
                            xcim.SetCheck(xcim.CombinationNum, false);
                            xcim.CombinationNum = 0;
                            xcim.ChOffset = 0;
                            xcim.SetCheck(xcim.CombinationNum, true);
                            for (nCount = 0; nCount < 5; nCount++)
                            {
                                xcim.SetEnable(nCount, true);
                            }
                        }
                    }
                    xci.SetCheck(xci.CombinationNum, false);
                    xci.CombinationNum = nNewType;
                    xci.ChOffset = xci.CombinationNum > 0 ? nChCount : 0;
                    xci.SetCheck(xci.CombinationNum, true);
                    nChCount++;
                }
            }
            //Xover画像の描画
            LayoutImage();
            //コンビネーションボタンの不許可直し
            SetDisableButton();
        }
        /// <summary>XO画像の割り付け</summary>
        private void LayoutImage()
        {
            // The first pass marks groups in a scratch array: the head keeps its count, middle
            // members get -1 and the last member gets -2. A group of 3 at row 4 gives 3, -1, -2,
            // and a group of 2 gives 2, -2.
            int[] aryCombiNum = new int[this.Count];
            for (int nRow = 0; nRow < this.Count; nRow++)
            {
                aryCombiNum[nRow] = Items[nRow].CombinationNum;
                if (aryCombiNum[nRow] > 1)
                {
                    for (int t_nCombi = 1; t_nCombi < aryCombiNum[nRow] - 1; t_nCombi++)
                    {
                        aryCombiNum[nRow + t_nCombi] = -1;
                    }
                    aryCombiNum[nRow + Items[nRow].CombinationNum - 1] = -2;
                    nRow += Items[nRow].CombinationNum - 1;
                }
            }

            for (int nRow = 0; nRow < this.Count; nRow++)
            {
                XoverCombInfo xci = this.Items[nRow];
                // The marker picks the picture by index into m_aryBmp: 1 is single, 2 to 4 is top,
                // -1 is middle, -2 is bottom, and anything else (such as 0) is none.
                switch (aryCombiNum[nRow])
                {
                    case 1:
                        xci.ImageSource = m_aryBmp[1];
                        break;
                    case -1:
                        xci.ImageSource = m_aryBmp[3];
                        break;
                    case -2:
                        xci.ImageSource = m_aryBmp[4];
                        break;
                    case 2:
                    case 3:
                    case 4:
                        xci.ImageSource = m_aryBmp[2];
                        break;
                    default:
                        xci.ImageSource = m_aryBmp[0];
                        break;
                }
            }
        }
        #endregion
        #endregion
        #region Defeeld..
        //---------------------------------------------------------
        // Setter / Getter
        //---------------------------------------------------------
        /// <summary>XO 描画 静的 BitmapSource</summary>
        private static readonly BitmapSource[] m_aryBmp = new BitmapSource[] {
            ImageHelper.ConvertToBitmapSource(Properties.Resources.None),
            ImageHelper.ConvertToBitmapSource(Properties.Resources.Single),
            ImageHelper.ConvertToBitmapSource(Properties.Resources.MultiwayTop),
            ImageHelper.ConvertToBitmapSource(Properties.Resources.MultiwayMid),
            ImageHelper.ConvertToBitmapSource(Properties.Resources.MultiwayBottom)
        };
        //---------------------------------------------------------
        // Defeeld
        //---------------------------------------------------------
        private UnitConfigParam m_ucp;
        #endregion

    }//End of class XoverCombCollection


    /// <summary>ステレオコンフィグ情報クラス</summary>
    public class StereoCfgInfo : System.ComponentModel.INotifyPropertyChanged
    {
        #region Constructor...
        /// <summary>コンストラクタ</summary>
        public StereoCfgInfo(ChannelInfo ci, bool bStereo)
        {
            // ChannelGroup, set below, holds the area from bit 16 up and the channel in the low
            // bits. Area 1 with channel 5 gives 65536 + 5 = 65541. Values stay distinct while
            // channels fit in 16 bits.
            ChannelInfo = ci;
            //ChannelGroup エリアとチャンネル番号からグループ値を作る
            ChannelGroup = ((int)ci.ChArea) << 16 | ci.Channel;
            // The name is copied once, so later changes to the ChannelInfo's Name are not
            // reflected here.
            Name = ci.Name;
            // This goes through the setter, but no handler can have subscribed yet, so the
            // notification reaches nobody.
            IsStereo = bStereo;
        }
        #endregion
        #region Property...
        /// <summary>ChannelInfo プロパティ</summary>
        public ChannelInfo ChannelInfo { get; private set; }
        /// <summary>ChannelGroup プロパティ</summary>
        public int ChannelGroup { get; private set; }
        /// <summary>Name プロパティ</summary>
        public string Name { get; private set; }
        /// <summary>IsStereo プロパティ</summary>
        public bool IsStereo
        {
            get { return m_bStereo; }
            set
            {
                // Every assignment raises PropertyChanged, even when the value is unchanged.
                // Writing the public m_bStereo field directly skips the notification.
                m_bStereo = value;
                NotifyPropertyChange("IsStereo");
            }
        }
        #endregion
        #region Method...
        /// <summary>プロパティの変更を通知する</summary>
        /// <param name="name">プロパティの名前</param>
        protected void NotifyPropertyChange(string name)
        {
            // プロパティ変更した
            if (PropertyChangedEvents != null)
            {
                PropertyChangedEvents(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        /// <summary>プロパティの値が変更された時のイベント</summary>
        public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // The handlers are kept in PropertyChangedEvents, which NotifyPropertyChange invokes.
            // Synchronized locks the instance while a handler is added or removed.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { PropertyChangedEvents += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { PropertyChangedEvents -= value; }
        }
        #endregion
        #region Defeeld...
        /// <summary>ステレオ情報 bool変数</summary>
        public bool m_bStereo;
        /// <summary>値変更時のイベント</summary>
        private System.ComponentModel.PropertyChangedEventHandler PropertyChangedEvents;
        #endregion
    }

    /// <summary>ステレオコンフィグ情報のコレクションクラス</summary>
    public class StereoCfgCollection : ObservableCollection<StereoCfgInfo>
    {
        /// <summary>
        /// This is the source of the channel lists and the initial stereo flags, and only Attach
        /// reads it.
        /// </summary>
        private UnitConfigParam m_ucp;
        /// <summary>情報をセットするInitialize</summary>
        public StereoCfgCollection(UnitConfigParam ucp, Int32 nArea) 
        {
            m_ucp = ucp;
            Clear();
            Attach(nArea);
        }

        /// <summary>
        /// nArea 0 takes Input and COBRAInput, 1 takes Output and COBRAOutput, and 2 takes buses.
        /// Any other value leaves the collection empty. Each row starts with the flag stored in
        /// StereoCfg for its channel.
        /// </summary>
        private void Attach(int nArea)
        {
            try
            {
                ChannelAreaInfo cai;
                // For area 2, the audio buses (the bus count) are listed first and the ext-in and
                // CobraNet buses follow from the sorted list below.
                if (nArea == 2)
                {
                    foreach (ChannelInfo ci in m_ucp.ChannelInfoEnumeration(CHAREA.AudioBus))
                    {
                        cai = ChannelAreaInfo.GetChannelAreaInfo(ci.ChArea, ci.Channel);
                        this.Add(new StereoCfgInfo(ci, m_ucp.StereoCfg[cai]));
                    }
                }
                {
                    // INPUT/OUTPUT/BUSはチャンネル情報を昇順表示からAssignを降順表示へ修正する
                    ChannelInfoList lst = new ChannelInfoList(m_ucp.ChannelInfo);
                    // The whole channel list is copied and ordered with SortByChannel(false)
                    // before filtering, so rows within an area follow that order. The braces
                    // around this block carry no condition, so it runs for every nArea.
                    lst.SortByChannel(false);
                    foreach (KeyValuePair<ChannelAttribute, ChannelInfo> item in lst)
                    {
                        ChannelInfo ci = item.Value;
                        cai = ChannelAreaInfo.GetChannelAreaInfo(ci.ChArea, ci.Channel);
                        if (nArea == 0)
                        {
                            switch (ci.ChArea)
                            {
                                case CHAREA.Input:
                                case CHAREA.COBRAInput:
                                    this.Add(new StereoCfgInfo(ci, m_ucp.StereoCfg[cai]));
                                    break;
                            }
                        }
                        else if (nArea == 1)
                        {
                            switch (ci.ChArea)
                            {
                                case CHAREA.Output:
                                case CHAREA.COBRAOutput:
                                    this.Add(new StereoCfgInfo(ci, m_ucp.StereoCfg[cai]));
                                    break;
                            }
                        }
                        else if (nArea == 2)
                        {
                            switch (ci.ChArea)
                            {
                                case CHAREA.ExtInBus:
                                case CHAREA.CobraBus:
                                    this.Add(new StereoCfgInfo(ci, m_ucp.StereoCfg[cai]));
                                    break;

                                default:
                                    break;
                            } 
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Errors are logged and rethrown, so construction fails instead of yielding a
                // partial list.
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        /// <summary>取得結果</summary>
        public  Dictionary<ChannelInfo, bool> GetResult()
        {
            // The result reflects the current IsStereo values, including edits. Rows whose
            // ChannelInfo keys compare equal leave the later row's flag.
            Dictionary<ChannelInfo, bool> r = new Dictionary<ChannelInfo, bool>();

            foreach (StereoCfgInfo sci in this)
            {
                r[sci.ChannelInfo] = sci.IsStereo;
            }
            return r;
        }
    }
}
