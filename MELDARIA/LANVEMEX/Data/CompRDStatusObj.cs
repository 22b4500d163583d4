/*
 * Holds the live compressor/leveler meter readings for one channel and turns raw peak, RMS and
 * reduction values into bounded pre and post levels. Update looks up the channel's compressor
 * parameters in the parameter database to learn whether the box is on and what its gain is. It
 * then derives the displayed reduction and post levels from the new input and increments
 * CompStatus once if anything changed. Observers subscribe through PropertyChanged and are only
 * ever notified for CompStatus, so they must reread all level properties when it fires.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class CompRDStatusObj : INotifyPropertyChanged
    {
        #region 静的メンバ
        /// <summary>
        /// Name of the dynamic-data table, taken from the enum member's name.
        /// </summary>
        public static readonly string TableName = DataDynamic.TableName.DBStatusCompRD.ToString();

        public const int MAX_METER_THRESH = 20;

        /// <summary>
        /// Meter floor: every level starts here, and Update never stores a reduction or post level
        /// below it.
        /// </summary>
        public const int MIN_METER_THRESH = -50;

        public const int MAX_COMP_GAIN = 10;

        public const int MAX_LEVELER_GAIN = 20;
        #endregion 静的メンバ

        #region インスタンス変数
        /// <summary>
        /// PropertyChangedイベントのハンドラ
        /// </summary>
        PropertyChangedEventHandler m_propertyChanged = null;

        /// <summary>
        /// プリコンプレッサーのピークレベル
        /// </summary>
        private int m_nPrePeakLevel;

        /// <summary>
        /// ポストコンプレッサーのピークレベル
        /// </summary>
        private int m_nPostPeakLevel;

        /// <summary>
        /// プリコンプレッサーのRMSレベル
        /// </summary>
        private int m_nPreRMSLevel;

        /// <summary>
        /// ポストコンプレッサーのRMSレベル
        /// </summary>
        private int m_nPostRMSLevel;

        /// <summary>
        /// コンプレッサー・レベラーの抑圧量
        /// </summary>
        private int m_nReduction;
        #endregion インスタンス変数

        #region コンストラクタ
        /// <summary>
        /// Every meter starts at the floor and the reduction at zero, so a fresh object shows
        /// silence until the first Update; CompStatus starts at 0.
        /// </summary>
        public CompRDStatusObj(UnitIDType nUnitID, int nRID, ChannelAreaInfo cai)
        {
            try
            {
                this.UnitID = nUnitID;
                this.RID = nRID;
                this.ChannelAreaInfo = cai;
                this.m_nPrePeakLevel = MIN_METER_THRESH;
                this.m_nPostPeakLevel = MIN_METER_THRESH;
                this.m_nPreRMSLevel = MIN_METER_THRESH;
                this.m_nPostRMSLevel = MIN_METER_THRESH;
                this.m_nReduction = 0;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion コンストラクタ

        #region プロパティ
        protected UnitIDType UnitID
        {
            get;
            private set;
        }

        public int RID
        {
            get;
            private set;
        }

        public ChannelAreaInfo ChannelAreaInfo
        {
            get;
            private set;
        }

        public int PrePeakLevel
        {
            get
            {
                return m_nPrePeakLevel;
            }
        }

        public int PostPeakLevel
        {
            get
            {
                return m_nPostPeakLevel;
            }
        }

        public int PreRMSLevel
        {
            get
            {
                return m_nPreRMSLevel;
            }
        }

        public int PostRMSLevel
        {
            get
            {
                return m_nPostRMSLevel;
            }
        }

        public int Reduction
        {
            get
            {
                return m_nReduction;
            }
        }

        /// <summary>
        /// Change counter rather than a status value: Update increments it once per call that
        /// changes any level, and it is the only property announced through PropertyChanged.
        /// </summary>
        public UInt64 CompStatus
        {
            get;
            private set;
        }
        #endregion プロパティ

        #region インスタンスメソッド

        /// <summary>
        /// パラメーター更新
        /// </summary>
        /// <param name="nNewPeakLevel">コンプレッサー入力レベル</param>
        /// <param name="nNewRMSLevel">RMSレベル</param>
        /// <param name="nNewReduction">コンプレッサー抑圧量</param>
        public void Update(int nNewPeakLevel, int nNewRMSLevel, int nNewReduction)
        {
            // Restricts the compressor/leveler parameter query to this object's channel area and
            // channel.
            var dicWhere = new Dictionary<string, object>();
            dicWhere["CHAREA"] =
                this.ChannelAreaInfo.ChArea;
            dicWhere["CH"] =
                this.ChannelAreaInfo.Channel;

            // 制御パラメーター　コンプレッサー・レベラー
            var dicStatic = new Dictionary<string, object>();
            // Columns to read; the zero values only name the columns for the selection.
            dicStatic["C_GAIN"] = 0;
            dicStatic["BOXON"] = 0;

            var dsStatic = DataParam.GetDB(UnitID);
            // Without a parameter database for the unit nothing is updated and no notification is
            // raised.
            if (dsStatic == null) return;

            var dtbl = dsStatic.GetSelectedValues(
                DataParam.TableName.DBCompLeveler.ToString(), dicStatic, dicWhere);

            var bIsBoxOn = false;
            var nCompGain = 0;
            if (dtbl != null)
            {
                // Only the first row whose BOXON is nonzero supplies the gain; if there is none,
                // the box counts as off and the gain stays 0.
                string fltr = "BOXON <> 0";
                var drs = dtbl.Select(fltr);
                if (drs.Length > 0)
                {
                    bIsBoxOn = true; // ON
                    nCompGain = Convert.ToInt32(drs[0]["C_GAIN"]);
                }
            }

            bool bChanged = false;
            if (this.m_nPrePeakLevel != nNewPeakLevel)
            {
                this.m_nPrePeakLevel = nNewPeakLevel;
                bChanged = true;
            }

            if (this.m_nPreRMSLevel != nNewRMSLevel)
            {
                this.m_nPreRMSLevel = nNewRMSLevel;
                bChanged = true;
            }

            // Example with the box on, gain 6, peak -10 and reduction -15: the limit is -50 -
            // (-10) = -40, the peak -10 is at least -44 so the gain is subtracted giving -21, and
            // since -21 is above -40 it is kept.
            int nNewReductionValue = nNewReduction;
            if (bIsBoxOn)
            {
                // The limit is how far the peak can fall before reaching the floor; it is positive
                // only when the peak is already below -50, and then the limit check below is
                // skipped.
                var nReductionLimit = MIN_METER_THRESH - this.m_nPrePeakLevel;
                if (this.m_nPrePeakLevel >= MIN_METER_THRESH + nCompGain)
                {
                    nNewReductionValue -= nCompGain;
                }
                // For peak -10, reduction -45 and gain 0, the value -45 is raised to the limit
                // -40, so the reduction never takes the peak under the floor.
                if (nReductionLimit <= 0 && nNewReductionValue < nReductionLimit)
                {
                    nNewReductionValue = nReductionLimit;
                }
            }

            // 抑圧量の制限
            if (nNewReductionValue > 0)
            {
                // The stored reduction stays in the range -50 to 0: a positive value becomes 0 and
                // anything at or below the floor becomes -50.
                nNewReductionValue = 0;
            }
            else if (nNewReductionValue <= MIN_METER_THRESH)
            {
                nNewReductionValue = MIN_METER_THRESH;
            }

            if (this.m_nReduction != nNewReductionValue)
            {
                this.m_nReduction = nNewReductionValue;
                bChanged = true;
            }

            // Post levels are the new pre levels plus the reduction argument as passed in, floored
            // at -50; for peak -10 and reduction -15 the post peak is -25.
            if (this.m_nPrePeakLevel + nNewReduction < MIN_METER_THRESH)
            {
                nNewReductionValue = MIN_METER_THRESH;
            }
            else
            {
                nNewReductionValue = this.m_nPrePeakLevel + nNewReduction;
            }

            if (this.m_nPostPeakLevel != nNewReductionValue)
            {
                this.m_nPostPeakLevel = nNewReductionValue;
                bChanged = true;
            }

            // Same rule for RMS: a pre RMS of -20 with reduction -15 gives a post RMS of -35.
            if (this.m_nPreRMSLevel + nNewReduction < MIN_METER_THRESH)
            {
                nNewReductionValue = MIN_METER_THRESH;
            }
            else
            {
                nNewReductionValue = this.m_nPreRMSLevel + nNewReduction;
            }

            if (this.m_nPostRMSLevel != nNewReductionValue)
            {
                this.m_nPostRMSLevel = nNewReductionValue;
                bChanged = true;
            }

            // One increment and one notification cover all changes made by this call; a call with
            // identical inputs raises nothing.
            if (bChanged)
            {
                ++CompStatus;
                NotifyPropertyChange("CompStatus");
            }
        }

        /// <summary>
        /// PropertyChangedイベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Synchronized accessors lock on this instance, so concurrent subscribe and
            // unsubscribe calls do not lose handlers.
            [System.Runtime.CompilerServices.MethodImpl
                (System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.m_propertyChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl
                (System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.m_propertyChanged -= value;
            }
        }

        /// <summary>
        /// Raises the event with this object as sender; with no subscribers it does nothing.
        /// </summary>
        public void NotifyPropertyChange(string sPropertyName)
        {
            if (this.m_propertyChanged != null)
            {
                this.m_propertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }
        #endregion インスタンスメソッド
    }
}
