/*
 * Represents one VCA fader row, identified by unit, RID, channel area and channel. It exposes the
 * fader's gain and position as numbers and as formatted strings, read from the database on every
 * property get. Nothing is cached. The owning collection calls OnNotifyDataChanged when the row is
 * updated, which raises PropertyChanged for all four properties. For bus areas it also tells the
 * related input-level object to refresh.
 */
using System;
using System.ComponentModel;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 
    /// ■DBVcaFader.VcaFaderGainからデータ値を表現する文字列に変換
    /// ■DBVcaFader.VcaFaderPosからデータ値を表現する文字列に変換
    /// 
    /// </summary>
    [System.CLSCompliantAttribute(true)]
    public class VCAFaderStatusObj : INotifyPropertyChanged
    {
        public static readonly string TableName = DataDynamic.TableName.DBVcaFader.ToString();

        #region member
        protected UnitIDType UnitID { get; private set; }

        /// <summary>
        /// Key of this fader's row in the VCA fader table; every read below selects by it.
        /// </summary>
        public int RID { get; private set; }

        public CHAREA ChArea { get; private set; }

        public int Channel { get; private set; }

        /// <summary>
        /// VCAフェーダーゲイン
        /// </summary>
        public int VCAFaderGain
        {
            get
            {
                // Each get queries the database; no value is kept in the object.
                return GetVcaFaderGain();
            }
        }

        /// <summary>
        /// VCAフェーダーゲイン文字列表現
        /// </summary>
        public string VcaFaderGainString
        {
            get
            {
                return GetVcaFaderGainString();
            }
        }

        /// <summary>
        /// VCAフェーダー位置
        /// </summary>
        public int VCAFaderPos
        {
            get
            {
                return GetVcaFaderPos();
            }
        }

        /// <summary>
        /// VCAフェーダー位置文字列表現
        /// </summary>
        public string VcaFaderPosString
        {
            get
            {
                return GetVcaFaderPosString();
            }
        }
        #endregion member

        /// <summary>
        /// データベースからVCAフェーダー位置を生成
        /// </summary> 
        /// <param name="nUnitID">ユニットID</param>
        public VCAFaderStatusObj(UnitIDType nUnitID, int nRID, CHAREA nChArea, int nChannel)
        {
            try
            {
                UnitID = nUnitID;
                RID = nRID;
                ChArea = nChArea;
                Channel = nChannel;
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
                throw exp;
            }
        }

        #region private method
        /// <summary>
        ///  VCAフェーダーゲイン取得
        /// </summary>
        private int GetVcaFaderGain()
        {
            return GetParam("VCAFADER");
        }

        /// <summary>
        /// VCAゲイン文字列表現
        /// </summary>
        private string GetVcaFaderGainString()
        {
            int nData = GetVcaFaderGain();
            // Gain is stored in tenths, so -125 shows as "-12.5" and 60 as "6.0". The storage
            // minimum -2048 shows as "-∞" instead of "-204.8".
            if (nData == -2048)
            {// 格納最小値
                return "-∞";
            }

            // F1 formatting uses the current culture, so the decimal mark may be a comma.
            return string.Format("{0:F1}", Convert.ToDouble(nData) / 10.0);
        }

        /// <summary>
        ///  VCAフェーダー位置取得
        /// </summary>
        private int GetVcaFaderPos()
        {
            // Position is derived from the same VCAFADER column through VCAPositionTable, so gain
            // and position always come from one stored value.
            return VCAPositionTable.ToPos(GetParam("VCAFADER"));
        }

        /// <summary>
        /// VCAフェーダー位置文字列表現
        /// </summary>
        private string GetVcaFaderPosString()
        {
            // Position is also shown in tenths, for example 100 as "10.0"; there is no special
            // case for a minimum here.
            return string.Format("{0:F1}", Convert.ToDouble(GetVcaFaderPos()) / 10.0);
        }

        /// <summary>
        /// 指定名称のVCAパラメータ取得
        /// </summary>
        /// <param name="sParamName">指定名称</param>
        /// <returns>VCAパラメータ(10倍値)</returns>
        private int GetParam(string sParamName)
        {
            // Reads the named column of the row with this RID from the unit's VCA fader table.
            return DataDynamic.GetDB(UnitID).GetInt32Value(VCAFaderStatusObj.TableName, sParamName, 0, RID);
        }
        #endregion private method

        #region INotifyPropertyChanged 実装
        /// <summary>
        /// 更新通知ハンドラ
        /// </summary>
        private PropertyChangedEventHandler ev;

        /// <summary>
        /// 設定変更通知
        /// </summary>
        /// <param name="sPropertyName">プロパティ名</param>
        public void NotifyPropertyChange(string sPropertyName)
        {
            // Raised only when at least one handler is subscribed.
            if (ev != null)
            {// 利用者が通知を要求している
                ev(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        /// <summary>
        /// データベース通知
        /// </summary>
        /// <param name="state">状態</param>
        public void OnNotifyDataChanged(object state)
        {
            // All four properties depend on the one VCAFADER column, so all are announced on any
            // row update; state is not used.
            NotifyPropertyChange("VCAFaderGain");
            NotifyPropertyChange("VcaFaderGainString");
            NotifyPropertyChange("VCAFaderPos");
            NotifyPropertyChange("VcaFaderPosString");

            // 入力レベル生成
            switch (ChArea)
            {
                // Only these three areas affect an input level; other areas raise property changes
                // only.
                case CHAREA.AudioBus:
                case CHAREA.ExtInBus:
                case CHAREA.CobraBus:
                    // インプットに影響する場合は入力レベルを変化させる
                    LevelAreaInfo lai = LevelAreaInfo.GetLevelAreaInfo(
                                                    DataConst.GetRelationLevelArea(ChArea, true),
                                                    Channel);
                    // The level object is found from the related level area and this fader's
                    // channel number; if none exists, no level notification is sent.
                    LevelStatusObj lobj = DataDynamic.GetDB(UnitID).GetLevelStatusObj(lai);
                    if (lobj != null)
                    {
                        lobj.NotifyUpdatedLevel();
                    }
                    break;
            }
        }
 
        /// <summary>設定変更イベント</summary>
        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            // The Synchronized accessors lock on the instance while the handler list changes.
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized
            )]
            add
            {
                this.ev += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized
            )]
            remove
            {
                this.ev -= value;
            }
        }
        #endregion INotifyPropertyChanged 実装
    }
}
