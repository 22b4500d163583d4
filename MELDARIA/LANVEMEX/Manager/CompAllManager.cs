/*
 * Adapts a shared collection of comp leveler objects to a COMP ALL view for one channel area.
 * CreateView builds the view and wires its Loaded event to ViewLoaded, which binds every object
 * the collection returns for ChArea to the loaded element; the Unloaded handler comes from
 * WindowManagerBase. Detach releases the collection, after which CompLevelerObjects can no longer
 * be read.
 */
using System;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using System.Windows;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// COMP ALL Setting画面表示機能クラス
    /// </summary>
    public class CompAllManager : WindowManagerBase, IWindowManager
    {
        #region メンバー変数

        /// <summary>
        /// CompLevelerObjコレクション
        /// </summary>
        private MELDARIA.DynamicsCtrl.Logic.CompLevelerObjCollection m_lstCompLevelerObj;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nChArea">ChArea</param>
        /// <param name="lstCompLevelerObj">Objectコレクション</param>
        public CompAllManager(CHAREA nChArea, MELDARIA.DynamicsCtrl.Logic.CompLevelerObjCollection lstCompLevelerObj)
        {
            // Any exception while storing the arguments is logged and then rethrown to the caller.
            try
            {
                this.ChArea = nChArea;
                // The collection is supplied by the caller rather than built here, yet Detach
                // detaches it and drops the reference.
                m_lstCompLevelerObj = lstCompLevelerObj;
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
        /// CompLevelerObjecコレクション
        /// </summary>
        public MELDARIA.DynamicsCtrl.Logic.CompLevelerObj[] CompLevelerObjects
        {
            get
            {
                // The query runs on each read, so the result reflects the collection at that
                // moment; it needs the field to be non-null, which holds only until Detach.
                return m_lstCompLevelerObj.QueryCompLevelerObj(this.ChArea);
            }
        }

        /// <summary>
        /// ボックス表示用の名前
        /// </summary>
        public string BoxName
        {
            get
            {
                return string.Format("Comp All");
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
                // Loaded is raised on the view itself, so this is the view; anything that is not a
                // FrameworkElement is left unbound, and failures are logged and swallowed so the
                // view still loads.
                FrameworkElement fe = e.OriginalSource as FrameworkElement;
                if (fe != null)
                {
                    MELDARIA.DynamicsCtrl.Logic.BindCompLevelerObject.Bind(this.CompLevelerObjects, fe);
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
            if (m_lstCompLevelerObj != null)
            {
                m_lstCompLevelerObj.Detach();
                m_lstCompLevelerObj = null;
            }
        }

        /// <summary>
        /// Viewクラスの生成
        /// </summary>
        /// <returns>Viewクラス</returns>
        public System.Windows.Controls.UserControl CreateView()
        {
            MELDARIA.DynamicsCtrl.CompAllView view = new MELDARIA.DynamicsCtrl.CompAllView();
            view.Loaded += this.ViewLoaded;
            view.Unloaded += this.ViewUnloaded;
            return view;
        }

        #endregion
    }
}
