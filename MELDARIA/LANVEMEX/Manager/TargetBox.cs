/*
 * Identifies a box by unit, channel area, channel and order, and derives display facts from those
 * four values. The stored values are set once in the constructor. The other properties are
 * recomputed on every read through lookup helpers and the unit's configuration, so they follow
 * changes in that configuration. Equality compares the four stored values, and cloning copies
 * them.
 */
namespace MELDARIA.LANVEMEX.Manager {
    using System;
    using System.Linq;
    using MELDARIA.WPFHelper;
    using MELDARIA.LANVEMEX.Data;

    /// <summary>
    /// TargetBoxを探すための情報を記録します。
    /// </summary>
    public class TargetBox : ICloneable {
        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// Box.Contentに登録する。
        /// </summary>
        /// <param name="nUnitID">D2KのUnit ID</param>
        /// <param name="nChArea">チャンネル領域</param>
        /// <param name="nChannnel">チャンネル</param>
        /// <param name="nOrder">オーダー</param>
        public TargetBox(UnitIDType nUnitID, CHAREA nChArea, int nChannnel, int nOrder) {
            try {
                UnitID = nUnitID;
                ChArea = nChArea;
                Channel = nChannnel;
                Order = nOrder;
            } catch (Exception e) {
                LoggingHelper.ErrorLog(e);
                throw e;
            } finally {
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// 対応するUnitID を取得する
        /// </summary>
        public UnitIDType UnitID {
            get;
            private set;
        }

        /// <summary>
        /// ch_area を取得する
        /// </summary>
        public CHAREA ChArea {
            get;
            private set;
        }

        /// <summary>
        /// ch を取得する
        /// </summary>
        public int Channel {
            get;
            private set;
        }

        /// <summary>
        /// CH_AREAに対応したChannelAreaInfoの取得
        /// </summary>
        public ChannelAreaInfo ChAreaInfo {
            get {
                // Looked up from ChArea and Channel on each read, not cached.
                return ChannelAreaInfo.GetChannelAreaInfo(ChArea, Channel);
            }
        }

        /// <summary>
        /// order を取得する
        /// </summary>
        public int Order {
            get;
            private set;
        }

        /// <summary>
        /// boxOrderType を取得する
        /// </summary>
        public BOXORDERTYPE BoxOrderType {
            get {
                return TargetBoxSearchManager.GetBoxOrderType(ChArea, Order);
            }
        }

        /// <summary>
        /// 対応TargePointがメータ位置かどうかを取得する
        /// </summary>
        public Boolean IsMeter {
            get {
                return TargetBoxSearchManager.IsMeter(ChArea, Order);
            }
        }

        /// <summary>
        /// 偶数ch (2,4,6...)かどうかを取得する
        /// </summary>
        public Boolean IsEven {
            get {
                // Channel 4 gives 4 % 2 = 0 and so returns true; channel 3 returns false. Channel
                // 0 also counts as even.
                if (Channel % 2 != 0) {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Stereoデータかどうか
        /// </summary>
        public Boolean IsStereo {
            get {
                // Reads the unit's configuration each time, so the result follows later changes to
                // the stereo setting.
                if (DataConfig.GetDB(UnitID).IsUsingStereo(ChArea, Channel)) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// FlowPanelの種類を取得する
        /// </summary>
        public FlowPanelType FlowPanelType {
            get {
                // The matrix-out meter position is the only case that overrides the area's own
                // panel type; any other order in MATRIX_OUT, and every other area, uses
                // GetFlowPanelType.
                if ((ChArea == CHAREA.MATRIX_OUT) && (Order == (int)BOXORDERTYPE.METER)) {
                    return FlowPanelType.Meter;
                } else {
                    return DataConst.GetFlowPanelType(ChArea);
                }
            }
        }  
        #endregion Properties

        #region Public Method

        public object Clone() {
            // MemberwiseClone copies the four stored values; the computed properties need no
            // copying.
            return this.MemberwiseClone();
        }

        public bool Equals(TargetBox box) {
            // This is an overload taking TargetBox, not an override of Object.Equals, and
            // GetHashCode is unchanged, so Object.Equals calls and hash-based collections still
            // compare references. A null box gives false.
            if ((box != null) && (this.UnitID == box.UnitID) && (this.ChArea == box.ChArea)
                && (this.Channel == box.Channel) && (this.Order == box.Order)) {
                return true;
            }
            return false;
        }
        #endregion Public Method
    }

}
