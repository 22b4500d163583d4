/*
 * Shows one channel's EQ settings as rows in a list and keeps the selected row in step with
 * ActivePoint. Attach wraps an EQChnlObj in an EQTableInfoCollection and makes it the list's item
 * source, and Detach undoes that. When a binding pushes a new ActivePoint in, the row holding that
 * point is selected. When the user picks a row, its EQPoint is written back to ActivePoint, so
 * selection flows both ways through the shared ActivePointProperty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// EQTableCtrl.xaml の相互作用ロジック
    /// </summary>
    public partial class EQTableCtrl : UserControl, IActiveEQObject
    {
        // =========================================================================================
        // メンバー変数
        // =========================================================================================
        EQTableInfoCollection m_collection;

        // =========================================================================================
        // コンストラクタ
        // =========================================================================================
        /// <summary>
        /// EQテーブルコントローラのコンストラクタです。
        /// </summary>
        public EQTableCtrl()
        {
            try
            {
                InitializeComponent();
                // TargetUpdated fires when a binding transfers a value into this control, so
                // outside changes of ActivePoint reach the row selection through
                // EQTableCtrl_TargetUpdated.
                this.TargetUpdated += new EventHandler<DataTransferEventArgs>(EQTableCtrl_TargetUpdated);
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
                // Construction errors are logged and then passed on, so the caller does not
                // receive a half-built control without notice.
                throw ex;
            }
        }

        #region IActiveEQObject メンバ

        /// <summary>
        /// Backed by the dependency property registered on ActiveEQObject, which lets this value
        /// take part in data binding.
        /// </summary>
        public EQPointObj ActivePoint
        {
            get { return GetValue(ActiveEQObject.ActivePointProperty) as EQPointObj; }
            set { SetValue(ActiveEQObject.ActivePointProperty, value); }
        }

        private void EQTableCtrl_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            try
            {
                // Only ActivePoint updates move the selection; transfers into any other bound
                // property are ignored.
                if (e.Property.Name == "ActivePoint")
                {
                    if (m_collection != null)
                    {
                        // 現在選択をしているみたいなので選択ポイントを変更する。
                        foreach (EQTableInfo eqTableInfo in m_collection)
                        {
                            // Rows are matched by reference and the first match wins; if no row
                            // holds the point, the current selection is left as it is.
                            if (eqTableInfo.EQPoint == ActivePoint)
                            {
                                m_lvEQTable.SelectedItem = eqTableInfo;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so a failed selection does not interrupt the
                // binding update that raised the event.
                WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        private void m_lvEQTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection adds no items, and ActivePoint then keeps its last value
            // rather than being reset.
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            // When several rows are added at once, only the first one is used.
            EQTableInfo item = e.AddedItems[0] as EQTableInfo;
            if (item != null)
            {
                ActivePoint = item.EQPoint;
            }
        }

        #endregion

        #region 公開メソッド
        /// <summary>
        /// EQTableCtrlにアタッチします。
        /// </summary>
        /// <param name="eqChnlData">
        /// <para>[in] EQ設定を保持しているクラスのインスタンス。</para>
        /// </param>
        public void Attach(EQChnlObj eqChnlData)
        {
            // Each call builds a new collection from the channel data and shows it in the list in
            // place of any previous one.
            m_collection = new EQTableInfoCollection(eqChnlData);
            this.m_lvEQTable.ItemsSource = m_collection;
        }

        /// <summary>
        /// アタッチを解除します。
        /// </summary>
        public void Detach()
        {
            if (m_collection != null)
            {
                // Unhooking first keeps the selection events raised while the list is emptied from
                // reaching the handler.
                m_lvEQTable.SelectionChanged -= new SelectionChangedEventHandler(m_lvEQTable_SelectionChanged);
                m_lvEQTable.ItemsSource = null;
                // The collection is told to release the channel data before the reference to it is
                // dropped.
                m_collection.Detach();
                m_collection = null;
            }
        }

        #endregion

        #region IActiveEQObject のメンバ

        /// <summary>
        /// Hands this control to ActiveEQObject so its ActivePoint can be tied to the shared value.
        /// </summary>
        public void BindActiveEQObject(ActiveEQObject eqObject)
        {
            eqObject.Bind(this);
        }

        #endregion
    }
}
