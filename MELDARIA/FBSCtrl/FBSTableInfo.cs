/*
 * Wraps one FBS data point as a row for a table view, exposing its mode, frequency, gain and Q
 * text plus an external point number for data binding. The constructor subscribes to the point's
 * PropertyChanged and relays each change under the same property name, so a bound column refreshes
 * when the point's property of the same name changes. Detach must be called to drop that
 * subscription; the text properties need EQPoint and should not be read afterwards.
 */
using System;
using System.ComponentModel;
using MELDARIA.FBSCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.FBSCtrl {

    /// <summary>
    /// テーブルビューデータ情報
    /// </summary>
    public class FBSTableInfo : INotifyPropertyChanged {
        /// <summary>
        /// External point number given at construction; it never changes, so PointNoText is never
        /// raised as changed.
        /// </summary>
        private int m_nPointNo;

        /// <summary>
        /// FBSTableInfoオブジェクトを生成します。
        /// </summary>
        /// <param name="nPointNo">外部ポイント番号</param>
        /// <param name="eqPoint">データポイントオブジェクト</param>
        public FBSTableInfo(int nPointNo, FBSPointObj eqPoint) {
            try {
                m_nPointNo = nPointNo;
                EQPoint = eqPoint;

                // This subscription makes the point hold a reference to this row until Detach
                // removes it. A null eqPoint fails here, and the exception is logged and rethrown.
                EQPoint.PropertyChanged += EQPoint_PropertyChanged;
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// EQポイントオブジェクトを取得
        /// </summary>
        public FBSPointObj EQPoint { get; private set; }

        #region バインド用

        /// <summary>
        /// ポイント番号テキスト
        /// </summary>
        public string PointNoText {
            get { return m_nPointNo.ToString(); }
        }

        /// <summary>
        /// モードテキストプロパティ
        /// </summary>
        public string ModeText {
            get { return EQPoint.ModeText; }
        }

        /// <summary>
        /// Freqテキストプロパティ
        /// </summary>
        public string FreqText {
            get { return EQPoint.FreqText; }
        }

        /// <summary>
        /// Gainテキストプロパティ
        /// </summary>
        public string GainText {
            get { return EQPoint.GainText; }
        }

        /// <summary>
        /// Qテキストプロパティ
        /// </summary>
        public string QText {
            get { return EQPoint.QText; }
        }

        #endregion

        /// <summary>
        /// ポイント情報が変化した事通知
        /// </summary>
        private void EQPoint_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // The name is passed through unchanged, so only row properties that share a name with
            // the point's property (for example ModeText) are refreshed.
            NotifyPropertyChange(e.PropertyName);
        }

        #region Detach

        /// <summary>
        /// バインドしている情報を開放
        /// </summary>
        public void Detach() {
            if (EQPoint != null) {
                EQPoint.PropertyChanged -= EQPoint_PropertyChanged;
                // Clearing the reference makes a second Detach call do nothing.
                EQPoint = null;
            }
        }

        #endregion

        #region INotifyPropertyChanged メンバ

        /// <summary>
        /// プロパティ変更通知ハンドラ
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティ変更通知
        /// </summary>
        /// <param name="name">プロパティ名</param>
        protected void NotifyPropertyChange(string name) {
            // The event is null when nothing is subscribed, so raising it without this check would
            // throw.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
