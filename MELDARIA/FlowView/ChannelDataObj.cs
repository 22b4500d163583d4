/*
 * Wraps a unit ID and a channel area reference and derives display values from them. Most
 * properties are recomputed on each read from the unit's configuration database (DataConfig) or
 * static database (DataStatic). Nothing is cached, so the results follow later database changes.
 * SetSafeGroup writes the safe group back to the static data and covers both channels of a stereo
 * pair.
 */
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.FlowView {
	/// <summary>
	/// チャンネルデータを保持するためのオブジェクト
	/// </summary>
	public class ChannelDataObj {
		public ChannelDataObj(UnitIDType nUnitID, ChannelAreaInfo cai)
        {
			try {
				UnitID = nUnitID;
				ChAreaInfo = cai;
			}
			catch (System.Exception e) {
				WPFHelper.LoggingHelper.ErrorLog(e);
				throw e;
			}
		}

		public UnitIDType UnitID {
			get;
			private set;
		}

		public ChannelAreaInfo ChAreaInfo {
			get;
			private set;
		}
	
		public CHAREA ChArea {
			get { return ChAreaInfo.ChArea; }
		}

		public string ChAreaText {
			get { return DataConst.GetChannelTypeString(ChArea); }
		}

		public int Channel {
			get { return ChAreaInfo.Channel; }
		}

		public PhysicalNo PhysicalNo {
			get { return DataConfig.GetDB(UnitID).GetSlotNo(ChArea, Channel); }
		}

		public string PhysicalNoText {
			get {
				if (PhysicalNo == PhysicalNo.NoAssign) { return ""; }
				// The suffix is OffsetNo * 2 plus 1 for an odd channel or 2 for an even one; for
				// example, OffsetNo 3 gives 7 on channel 5 and 8 on channel 6.
				return string.Format("{0}:{1}", PhysicalNo.ToString(), OffsetNo * 2 + (Channel % 2 == 1 ? 1 : 2));
			}
		}

		/// <summary>
		/// カード種別
		/// </summary>
		public LANVEMEXCard LANVEMEXCard {
			get {
				var dic = DataConfig.GetDB(UnitID).GetPhysicalInfo();
				// An unassigned slot reports Blank without indexing the dictionary; otherwise the
				// physical slot is looked up as a key.
				if (PhysicalNo == PhysicalNo.NoAssign) { return LANVEMEXCard.Blank; }
				return dic[PhysicalNo];
			}
		}

		public string LANVEMEXCardText {
			get {
				if (LANVEMEXCard == LANVEMEXCard.Blank) { return ""; }
				return CardAttribute.GetAttribute(LANVEMEXCard).Name;
			}
		}

		public int OffsetNo {
			get { return DataConfig.GetDB(UnitID).GetChannelAttribute(ChAreaInfo).OffsetNo; }
		}

		public bool IsStereo {
			get { return DataConfig.GetDB(UnitID).IsUsingStereo(ChArea, Channel); }
		}

		private StereoLink Stereo {
			get {
				if (IsStereo == false) { return StereoLink.MONO; }
				return StereoLink.STEREO;
			}
		}

		public string StereoText {
			get { return Stereo.ToString(); }
		}

		public NameBaseObj NameObj {
			get { return DataStatic.GetDB(UnitID).GetNameObj(ChAreaInfo); }
		}

		public ChangeSafeGroupChBaseObj SafeGroupObj {
			get { return DataStatic.GetDB(UnitID).GetChangeSafeGroupChBaseObj(ChAreaInfo); }
		}

        /// <summary>
        /// データをコピーしてインスタンスを生成する
        /// </summary>
        /// <returns></returns>
		public ChannelDataObj Clone() {
			// Produces a new wrapper over the same unit and channel area, so its derived values
			// come from the same databases.
			return new ChannelDataObj(UnitID, ChAreaInfo);
		}

        /// <summary>
        /// 静的データのセーフグループを変更
        /// </summary>
        /// <param name="nGroup"></param>
		public void SetSafeGroup(ChangeSafeGroup nGroup) {
			SafeGroupObj.SafeGroup = nGroup;
			SafeGroupObj.NotifyUpdatedSafeGroup();
			// Keeps a stereo pair in step: the paired channel number from DataConst, in the same
			// area, gets the same group and its own notification.
			if (IsStereo) {
				int chSub = DataConst.GetStereoPairChannelNo(Channel);
				var ch = ChannelAreaInfo.GetChannelAreaInfo(ChArea, chSub);
				var objSub = DataStatic.GetDB(UnitID).GetChangeSafeGroupChBaseObj(ch);
				objSub.SafeGroup = nGroup;
				objSub.NotifyUpdatedSafeGroup();
			}
		}
	}
}
