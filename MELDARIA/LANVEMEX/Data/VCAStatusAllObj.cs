/*
 * Gives one channel area's combined VCA state: whether every fader in the area is at position 100,
 * plus a brush that shows this. Both properties are computed on each get through the unit's
 * DataDynamic. The VCA fader collection calls OnNotifyDataChanged after any fader row of this area
 * is updated, which raises PropertyChanged for both.
 */
using System;
using System.ComponentModel;

using MELDARIA.WPFHelper;
using System.Windows.Media;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 
    /// ■VCA全体確認出力信号
    /// 
    /// </summary>
    [System.CLSCompliantAttribute(true)]
    public class VCAStatusAllObj : INotifyPropertyChanged
    {
        #region member
        protected UnitIDType UnitID { get; private set; }

        public CHAREA ChArea { get; private set; }

        /// <summary>
        /// VCA全体確認出力信号
        /// </summary>
        public bool IsAllVCAMax
        {
            get
            {
                // The check is delegated to the unit's DataDynamic with position 100 and runs
                // again on every read of this property or of the brush.
                return DataDynamic.GetDB(UnitID).IsFaderPosTrueForAll(ChArea, 100);
            }
        }

        /// <summary>
        /// VCA全体確認出力ブラシ
        /// </summary>
        public Brush AllVCAMaxBrush
        {
            get
            {
                // Transparent when every fader is at 100 and yellow otherwise, so the highlight
                // appears as soon as one fader is off that position.
                return IsAllVCAMax ? Brushes.Transparent : Brushes.Yellow;
            }
        }
        #endregion member

        /// <summary>
        /// データベースからVCAフェーダー位置を生成
        /// </summary> 
        /// <param name="nUnitID">ユニットID</param>
        public VCAStatusAllObj(UnitIDType nUnitID, CHAREA nChArea)
        {
            try
            {
                UnitID = nUnitID;
                ChArea = nChArea;
            }
            catch (Exception exp)
            {
                LoggingHelper.ErrorLog(exp);
                throw exp;
            }
        }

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
            // The brush depends on IsAllVCAMax, so both are announced together; state is not used.
            NotifyPropertyChange("IsAllVCAMax");
            NotifyPropertyChange("AllVCAMaxBrush");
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
