/*
 * Models one pair of input connectors on an audio module card as a settings object over a row of
 * the audio module table, exposing phantom power, pad, line selection and input mode to data
 * binding. StartOffset picks the columns: 0 uses PHANTOM1/2 and PAD1/2, and any other value uses
 * PHANTOM3/4 and PAD3/4. StartOffset also picks the channel through ChannelAttribute. Setters
 * clamp their values, write through SetInt32Value, and raise property-change notifications that
 * include the matching Text properties. The three-argument SetInt32Value override copies a phantom
 * or pad write onto the partner column when the object is stereo. ClearData and Paste apply
 * card-specific resets and clipboard values.
 */
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.AudioModuleCtrl.Logic
{
    public class AudioModuleObj : ParamBaseObj
    {
        #region ==============================    For NetWork setting : AUDIOMODULESETTING    ==============================
        private const DataParam.TableName TableType = DataParam.TableName.DBAudioModule; 
        /// <summary>
        /// Indexed by the Sel936Mode value, so mode 0 shows "MIX ALL" and mode 1 shows "SELECT".
        /// </summary>
        private static readonly string[] tbSel936Mode = new string[] { "MIX ALL", "SELECT" };
        /// <summary>
        /// Indexed by pad value 0 to 3, the range the Pad setters clamp to. Indices 0 and 1 are
        /// line levels, and 2 and 3 are mic levels.
        /// </summary>
        private static readonly string[] tbPadType = new string[] { "LINE +4dB", "LINE -10dB", "MIC -36dB", "MIC -50dB" };
        public static readonly string TableName = DataParam.TableName.DBAudioModule.ToString();
        /// <summary>
        /// Pairs each phantom and pad column with its stereo partner in both directions, so a write
        /// to either side of a pair can be copied to the other. LINESEL and MODESEL have no
        /// partner.
        /// </summary>
        private static readonly Dictionary<string, string> m_dicLinkPartner;


        public AudioModuleObj(UnitIDType nUnitID, int nRID, int nStartOffset)
            : base(nUnitID, nRID)
        {
            // The collection passes 0 or 2. The Phantom and Pad accessors show which columns each
            // value selects.
            StartOffset = nStartOffset;
        }

        static AudioModuleObj()
        {
            m_dicLinkPartner = new Dictionary<string, string>();
            m_dicLinkPartner["PHANTOM1"] = "PHANTOM2";  //+48V/15V
            m_dicLinkPartner["PAD1"] = "PAD2";          //-36dB,-50dB
            m_dicLinkPartner["PHANTOM2"] = "PHANTOM1";  
            m_dicLinkPartner["PAD2"] = "PAD1";         
            m_dicLinkPartner["PHANTOM3"] = "PHANTOM4";
            m_dicLinkPartner["PAD3"] = "PAD4";
            m_dicLinkPartner["PHANTOM4"] = "PHANTOM3";
            m_dicLinkPartner["PAD4"] = "PAD3";
        }
        #endregion =============================================================================================

        public int StartOffset { get; private set; }

        public override CHAREA ChArea
        {
            get { return GetChArea(); }
        }

        public override int Channel
        {
            get { return GetChannel(); }
        }

        public PhysicalNo PhysicalNumber
        {
            get { return GetPhysicalNo(); }
        }

        #region =============     可加減速清單所需屬性     =============
        public virtual PhysicalNo GetPhysicalNo()
        {
            // Read from the row's PHYSICALNO column on every access, defaulting to 0.
            // PhysicalNumber, GetWhereObj and the channel lookup all depend on this value.
            return (PhysicalNo)GetInt32Value("PHYSICALNO", 0);
        }
        /// <summary>
        /// Looks up the card fitted at this object's physical number. An AM936 card is labelled
        /// +48V and any other type +15V. A physical number missing from the dictionary throws
        /// KeyNotFoundException.
        /// </summary>
        public string GetPhantomText(bool phantom)
        {
            Dictionary<PhysicalNo, LANVEMEXCard> dic = DataConfig.GetDB(UnitID).GetPhysicalInfo();
            var cardtype = dic[PhysicalNumber];
            switch (cardtype)
            {
                case LANVEMEXCard.AM936:
                    if (phantom == true) return "+48V On";
                    else return "+48V Off";
                default:
                    if (phantom == true) return "+15V On";
                    else return "+15V Off";
            }
        }
        #endregion ============================================

        #region ==============================    For NetWork setting : AUDIOMODULESETTING    ==============================
        #region ========== select level ==========
        public int LineSel
        {
            get { return GetInt32Value("LINESEL", 0); }
            set
            {
                // Clamped to 0..15 before storing, so setting 20 stores 15 and setting -3 stores
                // 0.
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > 15)
                {
                    value = 15;
                }
                SetInt32Value("LINESEL", value);
                NotifyPropertyChange("LineSel");
            }
        }
        #endregion

        #region ========== input mode ==========
        /// <summary>
        /// 誰是主(Master)? : 為了解決與總機連線時角色交換的問題
        /// </summary>
        public Sel936Mode ModeSel
        {
            get { return GetSelMode(); }
            set
            {
                  // Only a real mode change resets LineSel to the mode's default and raises
                  // notifications, so assigning the current mode does nothing. The LineSel
                  // assignment raises its own notification.
                  if(SetSelMode(value))
                  {
                      SetLineSelDefault();
                      NotifyPropertyChange("ModeSel");
                      NotifyPropertyChange("ModeSelText");
                  }
            }
        }

        public string ModeSelText { get { return tbSel936Mode[(int)ModeSel]; } }
        #endregion

        #region ========== phantom 5v ==========
        public bool Phantom1
        {
            get 
            {
                // Offset 0 reads PHANTOM1 and any other offset reads PHANTOM3. Any non-zero stored
                // value counts as on.
                if (StartOffset == 0)
                {
                    if (GetInt32Value("PHANTOM1", 0) != 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    if (GetInt32Value("PHANTOM3", 0) != 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            set
            {
                if (StartOffset == 0)
                {
                    SetInt32Value("PHANTOM1", value ? 1 : 0);
                }
                else
                {
                    SetInt32Value("PHANTOM3", value ? 1 : 0);
                }
                NotifyPropertyChange("Phantom1");
                NotifyPropertyChange("Phantom1Text");
            }
        }

        /// <summary>
        /// Recomputed on every read, so it depends on the card lookup in GetPhantomText succeeding.
        /// </summary>
        public string Phantom1Text { get { return GetPhantomText(Phantom1); } }

        public int Pad1
        {
            get 
            {
                if (StartOffset == 0)
                {
                    return GetInt32Value("PAD1", 0);
                }
                else
                {
                    return GetInt32Value("PAD3", 0);
                }
            }
            set
            {
                // Clamped to 0..3, the index range of tbPadType, so Pad1Text can index the table
                // with any value set here.
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > 3)
                {
                    value = 3;
                }

                if (StartOffset == 0)
                {
                    SetInt32Value("PAD1", value);
                }
                else
                {
                    SetInt32Value("PAD3", value);
                }

                // Pads 0 and 1 are line levels, so choosing one forces phantom power off. The pad
                // is stored first, and the Phantom1 setter then raises its own notifications.
                if ((value < 2) && Phantom1)
                {
                    Phantom1 = false;
                }
                NotifyPropertyChange("Pad1");
                NotifyPropertyChange("Pad1Text");
            }
        }

        public string Pad1Text { get { return tbPadType[Pad1]; } }
        #endregion

        #region ========== phantom 5v ==========
        /// <summary>
        /// Mirrors Phantom1 for the second connector of the pair: PHANTOM2 at offset 0 and PHANTOM4
        /// otherwise.
        /// </summary>
        public bool Phantom2
        {
            get 
            {
                if (StartOffset == 0)
                {
                    if (GetInt32Value("PHANTOM2", 0) != 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    if (GetInt32Value("PHANTOM4", 0) != 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            set
            {
                if (StartOffset == 0)
                {
                    SetInt32Value("PHANTOM2", value ? 1 : 0);
                }
                else
                {
                    SetInt32Value("PHANTOM4", value ? 1 : 0);
                }
                NotifyPropertyChange("Phantom2");
                NotifyPropertyChange("Phantom2Text");
            }
        }

        public string Phantom2Text { get { return GetPhantomText(Phantom2); } }

        public int Pad2
        {
            get
            {
                if (StartOffset == 0)
                {
                    return GetInt32Value("PAD2", 0);
                }
                else
                {
                    return GetInt32Value("PAD4", 0);
                }
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > 3)
                {
                    value = 3;
                }

                if (StartOffset == 0)
                {
                    SetInt32Value("PAD2", value);
                }
                else
                {
                    SetInt32Value("PAD4", value);
                }

                // Applies the same rule as Pad1, here to the PHANTOM2 or PHANTOM4 column.
                if ((value < 2) && Phantom2)   //限制開關與Pad設定
                {
                    Phantom2 = false;
                }
                NotifyPropertyChange("Pad2");
                NotifyPropertyChange("Pad2Text");
            }
        }

        public string Pad2Text { get { return tbPadType[Pad2]; } }
        #endregion

        #region =============     可加減速清單所需屬性     =============
        public MELDARIA.LANVEMEX.Data.NameBaseObj NameObj1
        {
            // The name comes from the channel area and channel that StartOffset maps to, and
            // NameObj2 uses the next channel number.
            get { return MELDARIA.LANVEMEX.Data.DataStatic.GetDB(UnitID).GetNameObj(MELDARIA.LANVEMEX.Data.ChannelAreaInfo.GetChannelAreaInfo(GetChArea(), GetChannel())); }
        }
        public MELDARIA.LANVEMEX.Data.NameBaseObj NameObj2
        {
            get { return MELDARIA.LANVEMEX.Data.DataStatic.GetDB(UnitID).GetNameObj(MELDARIA.LANVEMEX.Data.ChannelAreaInfo.GetChannelAreaInfo(GetChArea(), GetChannel() + 1)); }
        }

        public MELDARIA.LANVEMEX.Data.ModuleStatusObj ModuleStatus1
        {
            // Status indices 0 and 1 are passed as fixed values whatever the StartOffset.
            get { return DataDynamic.GetDB(UnitID).GetModuleStatusObj(PhysicalNumber, 0); }
        }
        public MELDARIA.LANVEMEX.Data.ModuleStatusObj ModuleStatus2
        {
            get { return DataDynamic.GetDB(UnitID).GetModuleStatusObj(PhysicalNumber, 1); }
        }

        public string ConnectorNoText1
        {
            // The connector number is StartOffset plus 1 for an odd channel or plus 2 for an even
            // one. For example, StartOffset 2 with channel 5 gives "<physical number> : 3" and
            // with channel 6 gives ": 4". ConnectorNoText2 adds one more.
            get { return string.Format("{0} : {1}", PhysicalNumber.ToString(), StartOffset + ((Channel % 2 == 1) ? 1 : 2)); }
        }
        public string ConnectorNoText2
        {
            get { return string.Format("{0} : {1}", PhysicalNumber.ToString(), StartOffset + 1 + ((Channel % 2 == 1) ? 1 : 2)); }
        }
        #endregion ============================================
        #endregion =============================================================================================

        protected override string GetTableName()
        {
            return TableName;
        }

        public override void OnNotifyDataChanged(object state)
        {
            #region ==============================    For NetWork setting : AUDIOMODULESETTING    ==============================
            // Called by the collection when a row with this RID is updated. It raises a change for
            // every setting property, whether or not the value changed, so bound views re-read
            // them all.
            NotifyPropertyChange("Phantom1");
            NotifyPropertyChange("Phantom1Text");
            NotifyPropertyChange("Pad1");
            NotifyPropertyChange("Pad1Text");
            NotifyPropertyChange("Phantom2");
            NotifyPropertyChange("Phantom2Text");
            NotifyPropertyChange("Pad2");
            NotifyPropertyChange("Pad2Text");
            NotifyPropertyChange("LineSel");
            NotifyPropertyChange("ModeSel");
            NotifyPropertyChange("ModeSelText");
            #endregion =============================================================================================
        }

        public override int GetGroupingNo()
        {
            return 0;
        }

        public override bool IsUsingStereo()
        {
            // Stereo state is checked for the channel that StartOffset maps to, so the two objects
            // of one row can differ.
            var channelInfo = this.GetChannelInfo(StartOffset);
            if(MELDARIA.LANVEMEX.Data.DataConfig.GetDB(UnitID).IsUsingStereo(channelInfo.ChArea, channelInfo.Channel))
            {
                return true;
            }
            return false;
        }

        public override Dictionary<string, object> GetWhereObj()
        {
            Dictionary<string, object> dicParam = new Dictionary<string, object>();
            // Rows are selected by physical number, not by RID.
            dicParam["PHYSICALNO"] = PhysicalNumber;
            return dicParam;
        }

        protected override CHAREA GetChArea()
        {
            ChannelInfo chInfo = GetChannelInfo(StartOffset);
            return chInfo.ChArea;
        }

        protected override int GetChannel()
        {
            ChannelInfo chInfo = GetChannelInfo(StartOffset);
            return chInfo.Channel;
        }

        protected override BOXTYPE GetBoxType()
        {
            return BOXTYPE.IN_CONNECTOR;
        }

        /// <summary>
        /// Always writes the named column first. Then, only if the object is stereo and the column
        /// has a partner in m_dicLinkPartner, it writes the same value to the partner; for example,
        /// PAD1 = 2 on a stereo object also sets PAD2 = 2.
        /// </summary>
        protected override void SetInt32Value(string sParam, int nValue, int nGroupingNo)
        {
            //1. 設定自己的值
            DataParam.GetDB(UnitID).SetInt32Value(GetTableName(),
                                    sParam,
                                    nValue,
                                    RID, true);

            //2. 設定連動的另一個訊號（Stereo）
            if (IsStereo && m_dicLinkPartner.ContainsKey(sParam))
            {
                DataParam.GetDB(UnitID).SetInt32Value(GetTableName(),
                            m_dicLinkPartner[sParam],
                            nValue,
                            RID, true);
            }
        }

        private ChannelInfo GetChannelInfo(int nOffset)
        {
            // The offset is halved to give a connector-pair index, so StartOffset 0 maps to pair 0
            // and StartOffset 2 to pair 1.
            return DataConfig.GetDB(UnitID).GetChannelInfo(MELDARIA.LANVEMEX.Data.ChannelAttribute.GetAttribute(PhysicalNumber, nOffset/2));

        }
        
        public Sel936Mode GetSelMode()
        {
             return (Sel936Mode)GetInt32Value("MODESEL", 0);
        }

        /// <summary>
        /// Writes only when the mode differs and reports whether it wrote, which lets ModeSel skip
        /// its notifications and the LineSel reset.
        /// </summary>
        public bool SetSelMode(Sel936Mode nValue)
        {
            if (GetSelMode() != nValue)
            {
                 SetInt32Value("MODESEL", (int)nValue);
                return true;
            }
            return false;
        }

        protected void SetLineSelDefault()
        {
            // Checks the stored mode, so it must run after SetSelMode has written the new one.
            if (GetSelMode() == 0) { LineSel = 15; }  //MIX ALL時, All channel ON
            else { LineSel = 1; }                     //SELECT  時, LINE1 ON
        }

        public void ClearData(MELDARIA.LANVEMEX.Data.LANVEMEXCard card, int nConnectorOffset)
        {

            // The mic and line cards clear the phantom and pad of one connector. Connector offsets
            // other than 0 and 1 are ignored. The D-937SP and D-936R reset the mode and its default
            // line selection.
            switch (card)
            {

                case MELDARIA.LANVEMEX.Data.LANVEMEXCard.D_2000_AD1:
                case MELDARIA.LANVEMEX.Data.LANVEMEXCard.D_921:
                case MELDARIA.LANVEMEX.Data.LANVEMEXCard.D_922:
                    {
                        // Offset 0 clears the first phantom/pad pair and offset 1 the second. The
                        // setters still follow StartOffset, so which columns change also depends
                        // on this object.
                        switch (nConnectorOffset)
                        {
                            case 0:
                                {
                                    Phantom1 = false;
                                    Pad1 = 0;
                                }
                                break;
                            case 1:
                                {
                                    Phantom2 = false;
                                    Pad2 = 0;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                case MELDARIA.LANVEMEX.Data.LANVEMEXCard.D_937SP:
                    {
                        {
                            // Calls SetSelMode directly instead of ModeSel, so no ModeSel
                            // notification is raised and LineSel is set explicitly rather than
                            // through SetLineSelDefault.
                            SetSelMode(Sel936Mode.SELECT);
                            LineSel = 1;
                        }
                        break;
                    }
                case MELDARIA.LANVEMEX.Data.LANVEMEXCard.D_936R:
                    {
                        {
                            SetSelMode(Sel936Mode.MIXALL);
                            LineSel = 15;
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Only D-937SP and D-936R cards take pasted values. Anything that is not a
        /// DBAudioModuleEnt, or any other card type, is ignored without an error.
        /// </summary>
        public void Paste(object objClipBoardData, MELDARIA.LANVEMEX.Data.LANVEMEXCard card)
        {
            DBAudioModuleEnt dbEntity = objClipBoardData as DBAudioModuleEnt;
            if (dbEntity != null)
            {
                switch (card)
                {
                    case MELDARIA.LANVEMEX.Data.LANVEMEXCard.D_937SP:
                    case MELDARIA.LANVEMEX.Data.LANVEMEXCard.D_936R:
                        #region ==============================    For NetWork setting : AUDIOMODULESETTING    ==============================
                        {
                            // Values are written straight through SetInt32Value, which skips the
                            // LineSel clamp and raises no property notifications. LINESEL and
                            // MODESEL have no link partners, so nothing is copied to a stereo
                            // partner.
                            SetInt32Value("LINESEL", (int)dbEntity.LINESEL);     //All CH 設定
                            SetInt32Value("MODESEL", (int)dbEntity.MODESEL);
                        }
                        break;
                    #endregion =============================================================================================

                    default:
                        break;
                }
            }
        }
    }
}
