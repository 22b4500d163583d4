/*
 * Two window managers over shared object collections. SubInFaderManager serves one sub-input fader
 * channel: it binds the object found for its channel both to a control panel wrapped in a
 * SubInFaderView and to a box button, and builds its box name from that object. DelayAllManager
 * serves every delay of one channel area, binding the area's whole delay array to a DelayAllView.
 * Each manager receives its collection from the caller and, on Detach, detaches it and drops the
 * reference, after which the query properties cannot be used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Ink;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.WPFHelper;
using MELDARIA.FaderCtrl.Logic;
using MELDARIA.FlowView;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// SubInFader Setting画面表示機能クラス
    /// </summary>
    public class SubInFaderManager : WindowManagerBase, IWindowManager, IBoxButtonWindowManager
    {
        #region メンバー変数

        /// <summary>
        /// フェーダObjコレクション
        /// </summary>
        private SubInFaderObjCollection m_lstSubInFaderObj;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nChannel">チャンネル番号</param>
        /// <param name="lstSubInFaderObj">Objectコレクション</param>
        public SubInFaderManager(int nChannel, SubInFaderObjCollection lstSubInFaderObj)
        {
            try
            {
                this.Channel = nChannel;
                // The collection is taken as given; a null here only fails later, when
                // SubInFaderObject is read.
                m_lstSubInFaderObj = lstSubInFaderObj;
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
        /// チャンネル
        /// </summary>
        public int Channel
        {
            get;
            private set;
        }

        /// <summary>
        /// SubInFaderObject取得
        /// </summary>
        public SubInFaderObj SubInFaderObject
        {
            get
            {
                // The object is looked up by channel alone on each read, so ViewLoaded and BoxName
                // see the collection's current object.
                return m_lstSubInFaderObj.QuerySubInFaderObj(Channel);
            }
        }

        /// <summary>
        /// ボックス表示用の名前
        /// </summary>
        public string BoxName
        {
            get
            {
                // Area and channel come from the found object rather than from this manager's
                // Channel, so the label shows whatever area and channel that object reports.
                return string.Format("SubInMix ({0} {1})", DataConst.GetChannelTypeString(SubInFaderObject.ChArea), SubInFaderObject.Channel);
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
                // Loaded fires on the panel or the box, so that element is what gets bound; errors
                // are logged and not rethrown.
                if(fe != null)
                {
                    MELDARIA.FaderCtrl.Logic.BindSubInFaderObject.Bind(this.SubInFaderObject, fe);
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
            // The null check makes a second Detach a no-op.
            if (m_lstSubInFaderObj != null)
            {
                m_lstSubInFaderObj.Detach();
                m_lstSubInFaderObj = null;
            }
        }

        /// <summary>
        /// Viewクラスの生成
        /// </summary>
        /// <returns>Viewクラス</returns>
        public System.Windows.Controls.UserControl CreateView()
        {
            MELDARIA.FlowView.SubInFaderCtrlPanel ctrl = new MELDARIA.FlowView.SubInFaderCtrlPanel();
            // The handlers go on the inner panel, not on the wrapper returned below, so binding
            // targets the panel.
            ctrl.Loaded += this.ViewLoaded;
            ctrl.Unloaded += this.ViewUnloaded;
            return new MELDARIA.FlowView.SubInFaderView(ctrl);
        }

        /// <summary>
        /// BoxUserControlクラスの生成
        /// </summary>
        /// <returns>BoxUserControlクラス</returns>
        public System.Windows.Controls.UserControl CreateBoxButton(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
        {
            // The box is bound to the same single object as the panel.
            MELDARIA.FlowView.SubInFaderBox view = new MELDARIA.FlowView.SubInFaderBox(nUnitID, cai, nOrder);
            view.Loaded += this.ViewLoaded;
            view.Unloaded += this.ViewUnloaded;
            return view;
        }

        #endregion
    }

    /// <summary>
    /// Delay全体管理用
    /// </summary>
    public class DelayAllManager : WindowManagerBase, IWindowManager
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
        /// <param name="lstDelayObj">Objectコレクション</param>
        public DelayAllManager(CHAREA nChArea, MELDARIA.DelayCtrl.Logic.DelayObjCollection lstDelayObj)
        {
            try
            {
                this.ChArea = nChArea;
                // As in the other managers, the collection is passed in and released by Detach.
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
        /// DelayObjecコレクション
        /// </summary>
        public MELDARIA.DelayCtrl.Logic.DelayObj[] DelayObjects
        {
            get
            {
                // Returns all delay objects of the area, queried on each read.
                return m_lstDelayObj.QueryDelayObj(this.ChArea);
            }
        }

        /// <summary>
        /// ボックス表示用の名前
        /// </summary>
        public string BoxName
        {
            get
            {
                // The name is "Delay All (" plus the area's channel type string and a closing
                // parenthesis.
                return string.Format("Delay All (" + DataConst.GetChannelTypeString(this.ChArea) + ")");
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
                // Any FrameworkElement is bound to the whole array; errors are logged only.
                if (fe != null)
                {
                    MELDARIA.DelayCtrl.Logic.BindDelayObject.Bind(this.DelayObjects, fe);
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
            // The null check makes a second Detach a no-op.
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
            MELDARIA.DelayCtrl.DelayAllView view = new MELDARIA.DelayCtrl.DelayAllView();
            // The view's Loaded event drives ViewLoaded, and Unloaded goes to the base class
            // handler.
            view.Loaded += this.ViewLoaded;
            view.Unloaded += this.ViewUnloaded;
            return view;
        }

        #endregion
    }
}
