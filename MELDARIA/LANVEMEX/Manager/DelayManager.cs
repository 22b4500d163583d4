/*
 * Backs the delay setting of one channel in a channel area, both as a box button in the flow view
 * and as a delay view. The delay collection is shared and passed in; DelayObject picks the one
 * object for ChArea and Channel. ViewLoaded chooses what to bind by the type of the loaded
 * element: a view implementing IBindDelayObjects gets every delay of the area with this channel
 * marked active, while any other element gets just this channel's object.
 */
using System;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.DelayCtrl.Logic;
using MELDARIA.WPFHelper;
using System.Windows;
using MELDARIA.FlowView;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// Delay Channel Setting画面表示機能クラス
    /// </summary>
    public class DelayManager : WindowManagerBase, IWindowManager, IBoxButtonWindowManager
    {
        #region メンバー変数

        /// <summary>
        /// DelayObjコレクション
        /// </summary>
        private MELDARIA.DelayCtrl.Logic.DelayObjCollection m_lstDelayObj;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nChArea">ChArea</param>
        /// <param name="nChannel">チャンネル</param>
        /// <param name="lstDelayObj">Objectコレクション</param>
        public DelayManager(CHAREA nChArea, int nChannel, MELDARIA.DelayCtrl.Logic.DelayObjCollection lstDelayObj)
        {
            try
            {
                this.ChArea = nChArea;
                this.Channel = nChannel;
                // The collection comes from the caller, but Detach detaches it and clears the
                // field.
                m_lstDelayObj = lstDelayObj;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// ChArea
        /// </summary>
        public CHAREA ChArea
        {
            get;
            private set;
        }

        /// <summary>
        /// チャンネル
        /// </summary>
        public int Channel
        {
            get;
            private set;
        }

        /// <summary>
        /// DelayObject取得
        /// </summary>
        public MELDARIA.DelayCtrl.Logic.DelayObj DelayObject
        {
            get
            {
                // Looked up on each read; CreateBoxButton reads it for the box type, so an object
                // must exist for this area and channel when the box is built.
                return m_lstDelayObj.QueryDelayObj(this.ChArea, this.Channel);
            }
        }

        /// <summary>
        /// ボックス表示用の名前
        /// </summary>
        public string BoxName
        {
            get
            {
                return string.Format("Delay");
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// View Loaded時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                FrameworkElement fe = e.OriginalSource as FrameworkElement;
                // This branch also casts the element to IActivatePanel, so a view implementing
                // IBindDelayObjects must implement both; a failed cast lands in the catch below
                // and is only logged.
                if (fe is IBindDelayObjects)
                {
                    // The view holds a panel for each delay of the area, the box's channel active.
                    ((IActivatePanel)fe).ActiveCAI = ChannelAreaInfo.GetChannelAreaInfo(this.ChArea, this.Channel);
                    // The whole area's array is bound, not DelayObject, so the view can show every
                    // channel of the area.
                    MELDARIA.DelayCtrl.Logic.BindDelayObject.Bind(m_lstDelayObj.QueryDelayObj(this.ChArea), fe);
                }
                else if (fe != null)
                {
                    // Other elements, such as the box built by CreateBoxButton, receive only this
                    // channel's object.
                    MELDARIA.DelayCtrl.Logic.BindDelayObject.Bind(this.DelayObject, fe);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// WindowVisible定義クラスのDetachされた
        /// </summary>
        public void Detach()
        {
            if (m_lstDelayObj != null)
            {
                m_lstDelayObj.Detach();
                m_lstDelayObj = null;
            }
        }

        /// <summary>
        /// Viewクラスの生成
        /// </summary>
        /// <returns>Viewクラス</returns>
        public System.Windows.Controls.UserControl CreateView()
        {
            // Unlike CreateBoxButton, no Loaded or Unloaded handler is attached to this view here.
            return new MELDARIA.DelayCtrl.DelayAllView();
        }

        /// <summary>
        /// BoxUserControlクラスの生成
        /// </summary>
        /// <returns>BoxUserControlクラス</returns>
        public System.Windows.Controls.UserControl CreateBoxButton(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
        {
            // The box type comes from this channel's delay object; the unit, channel area info and
            // order are passed straight through.
            MELDARIA.FlowView.DelayBox view = new MELDARIA.FlowView.DelayBox(nUnitID, this.DelayObject.BoxType, cai, nOrder);
            view.Loaded += this.ViewLoaded;
            view.Unloaded += this.ViewUnloaded;
            return view;
        }

        #endregion
    }
}
