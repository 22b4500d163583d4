/*
 * Models one matrix row of crosspoints. MatrixObj is one record of the matrix table, keyed by
 * channel area, bus area, channel and bus offset, and its MATRIXINFO integer packs four
 * crosspoints, one byte each. Each MatrixSubObj is a bindable view of one byte chosen by its
 * Location. It decodes gain and on/off from the parent, and writes changes back through the
 * parent's MatrixInfo setter, which stores the value to the database and refreshes a cache. For a
 * stereo row, MatrixObj's SetInt32Value also writes the paired bytes into the partner channel's
 * row, and SetSafeGroup mirrors safe-group choices the same way. OnNotifyDataChanged marks the
 * cache stale and makes every sub-object re-announce its values.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.MatrixCtrl.Logic
{
    /// <summary>
    /// Holds no crosspoint data of its own: area, channel, offset, enable state and the packed byte
    /// are read from Parent on every access, so its values follow the parent's cached MatrixInfo.
    /// </summary>
    public class MatrixSubObj : INotifyPropertyChanged
    {
        public MatrixSubObj(MatrixObj objParent, int nLocation, UnitIDType nUnitID)
        {
            Parent = objParent;
            Location = nLocation;
            UnitID = nUnitID;
            Numerical = false;
        }

        public MatrixObj Parent { get; set; }

        public CHAREA ChArea
        {
            get
            {
                return Parent.ChArea;
            }
        }

        public int Channel
        {
            get
            {
                return Parent.Channel;
            }
        }

        public CHAREA BusArea
        {
            get
            {
                return Parent.BusArea;
            }
        }

        public int Offset
        {
            get
            {
                return Parent.Offset;
            }
        }

        /// <summary>
        /// Index of this crosspoint's byte within the parent's MatrixInfo; byte 0 is the most
        /// significant, so each access shifts by (3 - Location) * 8 bits.
        /// </summary>
        public int Location { get; private set; }

        public bool IsEnabled
        {
            get
            {
                return Parent.IsEnabled;
            }
        }

        /// <summary>
        /// Each byte keeps the on/off flag in bit 7 and the attenuation as a positive magnitude in
        /// bits 0 to 6; the getter negates that magnitude, so a byte of 0x94 reads as gain -20.
        /// </summary>
        public int Gain
        {
            get
            {
                int nMatrixInfo = Parent.MatrixInfo;
                int nMidData = (nMatrixInfo >> ((3 - Location) * 8)) & 0x000000ff;
                return -(nMidData & 0x0000007F);
            }
            set
            {
                int nMatrixInfo = Parent.MatrixInfo;
                int nOnOff = (nMatrixInfo >> ((3 - Location) * 8)) & 0x00000080;
                int nGain = value;
                // The value is clamped to -70..0, then negated and masked to seven bits, and the
                // existing on/off bit is kept. Example: Location 1, value -20, crosspoint on gives
                // 0x80 | 0x14 = 0x94 placed at bits 16 to 23.
                if (nGain<-70)
                    nGain = -70;
                else if (nGain>0)
                    nGain = 0;

                nGain = (-nGain) & 0x0000007F;

                // Clearing this location's byte before OR-ing in the new one leaves the other
                // three crosspoints untouched.
                nMatrixInfo &= ~(0x000000ff << ((3 - Location) * 8));
                nMatrixInfo |= ((nOnOff | nGain) << ((3 - Location) * 8));
                // Assigning the whole integer through the parent stores it to the database,
                // including any stereo mirroring, and refreshes the parent's cache.
                Parent.MatrixInfo = nMatrixInfo;

                NotifyPropertyChange("Gain");
                NotifyPropertyChange("GainText");
            }
        }

        public string GainText
        {
            get
            {
                // -70 is the lowest gain the setter allows and is shown as minus infinity instead
                // of a number.
                if (Gain == -70)
                    return "-∞";

                return Gain.ToString();
            }
        }

        public bool IsMatrixOn
        {
            get
            {
                int nMatrixInfo = Parent.MatrixInfo;
                int nOnOff = (nMatrixInfo >> ((3 - Location) * 8)) & 0x00000080;
                if (nOnOff == 0)
                    return false;
                return true;
            }
            set
            {
                int nMatrixInfo = Parent.MatrixInfo;
                // Keeps this byte's gain bits and replaces only bit 7.
                int nGain = (nMatrixInfo >> ((3 - Location) * 8)) & 0x0000007f;
                int nOnOff = value ? 0x00000080 : 0x00000000;

                nMatrixInfo &= ~(0x000000ff << ((3 - Location) * 8));
                nMatrixInfo |= ((nOnOff | nGain) << ((3 - Location) * 8));
                Parent.MatrixInfo = nMatrixInfo;

                NotifyPropertyChange("IsMatrixOn");
                // After the on/off write the data layer is told that routing changed; the Gain
                // setter makes no such call.
                DataParam.RoutingChange();
            }
        }

        public int LocalRow
        {
            get
            {
                // Zero-based row within this channel area, from the one-based channel number.
                return Channel - 1;
            }
        }

        public int LocalCol
        {
            get
            {
                // Zero-based bus column: each MatrixObj covers four buses starting at Offset * 4,
                // so Offset 2 with Location 3 gives column 11.
                return Offset * 4 + Location + 1 - 1;
            }
        }

        public int Row
        {
            get
            {
                // In the combined grid, CobraNet input rows follow the input rows and CobraNet
                // output rows follow the output rows.
                int nAddVal = 0;
                if (ChArea == CHAREA.COBRAInput)
                    nAddVal = DataConfig.GetDB(UnitID).GetChannelNum(CHAREA.Input);
                else if (ChArea == CHAREA.COBRAOutput)
                    nAddVal = DataConfig.GetDB(UnitID).GetChannelNum(CHAREA.Output);
                return nAddVal + LocalRow;
            }
        }

        public int Col
        {
            get
            {
                int nAddVal = 0;
                // Bus columns are laid out as audio bus, then Ext.In bus, then CobraNet bus. With 8
                // audio and 4 Ext.In buses, CobraNet bus LocalCol 2 becomes Col 14.
                if (BusArea == CHAREA.ExtInBus || BusArea == CHAREA.CobraBus)
                {
                    nAddVal = DataConfig.GetDB(UnitID).GetChannelNum(CHAREA.AudioBus);
                    if (BusArea == CHAREA.CobraBus)
                        nAddVal += DataConfig.GetDB(UnitID).GetChannelNum(CHAREA.ExtInBus);
                }
                return nAddVal + LocalCol;
            }
        }

        private bool numerical;
        public bool Numerical
        {
            get
            {
                return numerical;
            }
            set
            {
                numerical = value;
                NotifyPropertyChange("Numerical");
            }
        }

        public string ToolTipText
        {
            get
            {
                // Input and CobraNet input rows name the channel first; other rows name the bus
                // first. The bus number is shown one-based.
                string sFormat = "{2} {3} , {0} {1}";
                if (ChArea == CHAREA.Input || ChArea == CHAREA.COBRAInput)
                    sFormat = "{0} {1} , {2} {3}";

                return
                    string.Format(
                        sFormat,
                        DataConst.GetChannelTypeString(ChArea),
                        Channel.ToString(),
                        DataConst.GetChannelTypeString(BusArea),
                        (LocalCol + 1).ToString());
            }
        }

        #region INotifyPropertyChanged 成員

        /// <summary>
        /// Backing delegate for PropertyChanged; the add and remove accessors are synchronized on
        /// this instance.
        /// </summary>
        private event PropertyChangedEventHandler PropertyChangedHandler;

        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                PropertyChangedHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                PropertyChangedHandler -= value;
            }
        }

        /// <summary>
        /// Public so the parent MatrixObj can raise notifications for its sub-objects after its
        /// data is reloaded.
        /// </summary>
        public void NotifyPropertyChange(string sPropertyName)
        {
            if (PropertyChangedHandler != null)
            {
                PropertyChangedHandler(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        #endregion

        public UnitIDType UnitID { get; private set; }
        /// <summary>
        /// True only when the parent row is stereo and the data configuration reports this bus
        /// column, by its one-based number, as stereo.
        /// </summary>
        private bool IsStereoStereo
        {
            get
            {
                if (!Parent.IsStereo)
                    return false;
                if (!DataConfig.GetDB(UnitID).IsUsingStereo(BusArea, LocalCol + 1))
                    return false;

                return true;
            }
        }
        /// <summary>
        /// In a stereo-by-stereo block, cells whose one-based row and column have the same parity
        /// are the paired items. Example: channel 3 at LocalCol 0 gives 3 and 1, both odd, so the
        /// cell is a pair item.
        /// </summary>
        public bool IsStereoItemPair
        {
            get
            {
                if (IsStereoStereo)
                {
                    if ((LocalRow + 1) % 2 == (LocalCol + 1) % 2)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Cross-parity cells of a stereo-by-stereo block are disabled; every cell outside such a
        /// block stays enabled.
        /// </summary>
        public bool IsStereoItemEnabled
        {
            get
            {
                if (IsStereoStereo)
                {
                    if ((LocalRow + 1) % 2 != (LocalCol + 1) % 2)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public NameBaseObj BusNameObj
        {
            get
            {
                // The bus name is looked up by bus area and one-based bus number, Offset * 4 +
                // Location + 1.
                return DataStatic.GetDB(UnitID).GetNameObj(ChannelAreaInfo.GetChannelAreaInfo(BusArea, this.Offset * 4 + Location + 1));
            }
        }

        private bool safegroupvisible;
        public bool IsSafeGroupVisible
        {
            get
            {
                return safegroupvisible;
            }
            set
            {
                safegroupvisible = value;
                NotifyPropertyChange("IsSafeGroupVisible");
            }
        }

        public ChangeSafeGroupMatrixBaseObj SafeGroupObj
        {
            get
            {
                // Looked up in the static data on every access, by this crosspoint's area, bus
                // area, channel, offset and location.
                return DataStatic.GetDB(UnitID)
                    .GetChangeSafeGroupMatrixBaseObj(
                        ChArea, BusArea, Channel, Offset, Location);
            }
        }

        /// <summary>
        /// Sets and announces the safe group for this crosspoint, then, for a paired cell of a
        /// stereo row, applies it to the partner channel's crosspoint at the adjacent location.
        /// </summary>
        public void SetSafeGroup(ChangeSafeGroup nSafeGroup)
        {
            SafeGroupObj.SafeGroup = nSafeGroup;
            SafeGroupObj.NotifyUpdatedSafeGroup();

            if (Parent.IsStereo && IsStereoItemPair)
                Parent.SetStereoPairValue(nSafeGroup, Location);
        }
    }

    /// <summary>
    /// ChArea and Channel come from the overridden GetChArea and GetChannel, which return the
    /// values given to the constructor.
    /// </summary>
    public class MatrixObj : ParamBaseObj
    {
        private const DataParam.TableName TableType = DataParam.TableName.DBMatrix;
        public static readonly string TableName = TableType.ToString();
        private MatrixSubObj[] m_arySub;

        public MatrixObj(UnitIDType nUnitID, int nRID, CHAREA nChArea, CHAREA nBusArea, int nChannel, int nOffset, bool bEnabled)
            : base(nUnitID, nRID)
        {
            m_nChArea = nChArea;
            BusArea = nBusArea;
            m_nChannel = nChannel;
            Offset = nOffset;
            IsEnabled = bEnabled;

            // One sub-object per location from the matrix location enumeration; GetSubObject
            // indexes this array directly by position.
            List<MatrixSubObj> lstSub=new List<MatrixSubObj>();
            foreach (int nLocation in DBMatrix.MatrixLocationEnumeration())
            {
                lstSub.Add(new MatrixSubObj(this, nLocation, UnitID));
            }
            m_arySub = lstSub.ToArray();
        }

        public CHAREA BusArea { get; private set; }
        public int Offset { get; private set; }
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Starts true so the first read loads MATRIXINFO from the database; later reads use the
        /// cache until OnNotifyDataChanged sets the flag again.
        /// </summary>
        private bool m_bFlashMatrixInfo = true;
        private int m_nMatrixInfo;
        public int MatrixInfo
        {
            get
            {
                if (m_bFlashMatrixInfo)
                {
                    m_bFlashMatrixInfo = false;
                    m_nMatrixInfo = GetInt32Value("MATRIXINFO", 0);
                }
                return m_nMatrixInfo;
            }
            set
            {
                // Writes first, through the overridden SetInt32Value that also handles stereo
                // mirroring, then updates the cache.
                SetInt32Value("MATRIXINFO", value);
                m_nMatrixInfo = value;
            }
        }

        protected override BOXTYPE GetBoxType()
        {
            // Input-side areas map to a fixed box type; output-side areas also depend on the bus
            // area.
            switch (ChArea)
            {
                case CHAREA.Input:
                    return BOXTYPE.IMTX_INPUT_AUDIOBUS;
                case CHAREA.COBRAInput:
                    return BOXTYPE.IMTX_COBRAINPUT_AUDIOBUS;
                case CHAREA.Output:
                    switch (BusArea)
                    {
                        case CHAREA.AudioBus:
                            return BOXTYPE.OMTX_OUTPUT_AUDIOBUS;
                        case CHAREA.ExtInBus:
                            return BOXTYPE.OMTX_OUTPUT_EXTINBUS;
                        case CHAREA.CobraBus:
                            return BOXTYPE.OMTX_OUTPUT_COBRABUS;
                    }
                    break;
                case CHAREA.COBRAOutput:
                    switch (BusArea)
                    {
                        case CHAREA.AudioBus:
                            return BOXTYPE.OMTX_COBRAOUTPUT_AUDIOBUS;
                        case CHAREA.ExtInBus:
                            return BOXTYPE.OMTX_COBRAOUTPUT_EXTINBUS;
                    }
                    break;
            }
            // Area and bus combinations not listed here, such as CobraNet output with CobraNet
            // bus, get no box type.
            return BOXTYPE.NONE;
        }
        protected override string GetTableName()
        {
            return TableName;
        }
        protected override CHAREA GetChArea()
        {
            return m_nChArea;
        }
        protected override int GetChannel()
        {
            return m_nChannel;
        }

        /// <summary>
        /// Marking the cache stale makes the next MatrixInfo read reload from the database; that
        /// read happens when bindings re-query the Gain, GainText and IsMatrixOn values announced
        /// here.
        /// </summary>
        public override void OnNotifyDataChanged(object state)
        {
            m_bFlashMatrixInfo = true;
            foreach (MatrixSubObj obj in m_arySub)
            {
                obj.NotifyPropertyChange("Gain");
                obj.NotifyPropertyChange("GainText");
                obj.NotifyPropertyChange("IsMatrixOn");
            }
        }

        protected override void SetInt32Value(string sParam, int nValue)
        {
            // Writes this row by RID first. For a stereo row, an odd channel pairs with the next
            // channel and uses positions 0 and 2; an even channel pairs with the previous one and
            // uses positions 1 and 3.
            DataParam.GetDB(UnitID).SetInt32Value(GetTableName(), sParam, nValue, RID, true);
            if (IsStereo)
            {
                int nSrcPos = 0, nTargetPos = 0, nTargetCh = 0;
                if ((Channel & 1) == 1)
                {
                    nSrcPos = 0;
                    nTargetPos = nSrcPos + 2;
                    nTargetCh = Channel + 1;
                }
                else
                {
                    nSrcPos = 1;
                    nTargetPos = nSrcPos + 2;
                    nTargetCh = Channel - 1;
                }

                MatrixSubObj subSrc = GetSubObject(nSrcPos);
                MatrixSubObj subTarget = GetSubObject(nTargetPos);
                // The partner row is read, changed and written back only when one of the two
                // checked positions is a paired cell.
                if (subSrc.IsStereoItemPair || subTarget.IsStereoItemPair)
                {
                    // The where clause is this row's keys with CH switched to the partner channel,
                    // so the read and the write both address the partner record.
                    Dictionary<string, object> wheres = GetWhereObj();
                    if (wheres.ContainsKey("CH"))
                        wheres["CH"] = nTargetCh;
                    int[] aryMatrixInfo = DataParam.GetDB(UnitID).GetInt32Value(GetTableName(), "MATRIXINFO", wheres);
                    // The first returned value is taken as the partner's MATRIXINFO.
                    int nTargetMatrixInfo = aryMatrixInfo[0];
                    // Example: for channel 3, position 0 is copied to the partner's position 1 and
                    // position 2 to position 3, while the partner's other bytes keep their values.
                    if (subSrc.IsStereoItemPair)
                        nTargetMatrixInfo = OverWriteTargetMatrixInfo(nTargetMatrixInfo, nSrcPos);
                    if (subTarget.IsStereoItemPair)
                        nTargetMatrixInfo = OverWriteTargetMatrixInfo(nTargetMatrixInfo, nTargetPos);
                    DataParam.GetDB(UnitID).SetInt32Value(GetTableName(), sParam, nTargetMatrixInfo, wheres, true);
                }
            }
        }

        /// <summary>
        /// Rebuilds one byte of the partner's MATRIXINFO from the gain and on/off that the
        /// sub-object at nSrcPos reports, placing it at the adjacent position: even positions move
        /// up one, odd ones down one.
        /// </summary>
        private int OverWriteTargetMatrixInfo(int nTargetMatrixInfo, int nSrcPos)
        {
            int nTargetPos;
            if (nSrcPos % 2 == 0) nTargetPos = nSrcPos + 1;
            else nTargetPos = nSrcPos - 1;
            MatrixSubObj subSrc = GetSubObject(nSrcPos);
            int nGain = (-subSrc.Gain) & 0x0000007F;
            int nOnOff = (subSrc.IsMatrixOn) ? 0x00000080 : 0x00000000;

            nTargetMatrixInfo &= ~(0x000000ff << ((3 - nTargetPos) * 8));
            nTargetMatrixInfo |= ((nOnOff | nGain) << ((3 - nTargetPos) * 8));

            return nTargetMatrixInfo;
        }

        /// <summary>
        /// Mirrors a safe-group choice onto the partner channel's crosspoint at the adjacent
        /// location; nothing happens for a mono row.
        /// </summary>
        public void SetStereoPairValue(ChangeSafeGroup nSafeGroup, int nSrcPos)
        {
            if (IsStereo)
            {
                int nTargetCh = GetStereoPairTargetChannel(Channel);
                int nTargetPos = GetStereoPairTargetPos(nSrcPos);
                ChangeSafeGroupMatrixBaseObj obj = DataStatic.GetDB(UnitID).GetChangeSafeGroupMatrixBaseObj(ChArea, BusArea, nTargetCh, Offset, nTargetPos);
                obj.SafeGroup = nSafeGroup;
                obj.NotifyUpdatedSafeGroup();
            }
        }

        /// <summary>
        /// Odd channels pair with the next channel and even ones with the previous; the parity is
        /// taken from this row's Channel.
        /// </summary>
        private int GetStereoPairTargetChannel(int nSrcChannel)
        {
            int nTargetCh;
            if ((Channel & 1) == 1)
            {
                nTargetCh = nSrcChannel + 1;
            }
            else
            {
                nTargetCh = nSrcChannel - 1;
            }
            return nTargetCh;
        }

        /// <summary>
        /// Positions pair as 0 with 1 and 2 with 3.
        /// </summary>
        private int GetStereoPairTargetPos(int nSrcPos)
        {
            int nTargetPos;
            if (nSrcPos % 2 == 0) nTargetPos = nSrcPos + 1;
            else nTargetPos = nSrcPos - 1;
            return nTargetPos;
        }

        /// <summary>
        /// Key columns of this record; SetInt32Value replaces CH to reach the stereo partner.
        /// </summary>
        public override Dictionary<string, object> GetWhereObj()
        {
            Dictionary<string, object> wheres = new Dictionary<string, object>();
            wheres["CHAREA"] = ChArea;
            wheres["BUSAREA"] = BusArea;
            wheres["CH"] = Channel;
            wheres["OFFSET"] = Offset;
            return wheres;
        }

        /// <summary>
        /// nPos must be a valid index into the sub-object array.
        /// </summary>
        public MatrixSubObj GetSubObject(int nPos)
        {
            return m_arySub[nPos];
        }
    }

}
