/*
 * Supplies the all-gates view, backed by a shared automix object collection. CreateView returns a
 * GateAllView with load and unload handlers attached. When that view loads, it is bound to the
 * automix objects queried from the collection. Detach releases the collection, after which
 * AutomixObjects can no longer be read.
 */
namespace MELDARIA.LANVEMEX.Manager {
    using System;

    using System.Windows;
    using System.Windows.Controls;

    using MELDARIA.WPFHelper;
    using MELDARIA.LANVEMEX.Data;
    using MELDARIA.LANVEMEX.Wnd;
    using MELDARIA.FaderCtrl.Logic;
    using MELDARIA.DynamicsCtrl;
    using MELDARIA.DynamicsCtrl.Logic;

    public class GateAllManager : WindowManagerBase, IWindowManager {
        #region Constructors

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="lstAutomixObj">AutomixObjCollection</param>
        public GateAllManager(AutomixObjCollection lstAutomixObj) {
            try {
                m_lstAutomixObj = lstAutomixObj;
            } catch (Exception e) {
                LoggingHelper.ErrorLog(e);
                throw e;
            } finally {
            }
        }

        #endregion Constructors


        #region Properties

        /// <summary>
        /// アサインされているAutomixObj
        /// (この値はクローンで取得する)
        /// </summary>
        public AutomixObj[] AutomixObjects {
            get {
                // Queried again on each read, with no channel-area argument, so every automix
                // object the collection returns is bound.
                return m_lstAutomixObj.QueryAutomixObj();
            }
        }

        /// <summary>
        /// このボックスの名前を取得する
        /// </summary>
        public string BoxName {
            get {
                // Fixed name; String.Format without placeholders returns the text unchanged.
                return String.Format("Gate All");
            }
        }
        #endregion Properties

        #region Event Handler(View)

        /// <summary>
        /// 新しいデータソースとして、Viewにオブジェクトをセットする。<br/>
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        protected override void ViewLoaded(Object sender, RoutedEventArgs e) {
            try {
                // Only a loaded element that implements IBindAutomixObjects is bound; other
                // sources are ignored, and errors are logged rather than thrown into the event.
                var panel = e.OriginalSource as IBindAutomixObjects;
                if (panel != null) {
                    panel.BindObjects(this.AutomixObjects);
                }
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            } finally {
            }
        }
        #endregion Event Handler(View)

        #region Public Method
        public void Detach() {
            if (m_lstAutomixObj != null) {
                // Detaching the collection drops its event subscriptions, and nulling it makes a
                // second Detach do nothing.
                m_lstAutomixObj.Detach(); //obsでイベントを削除
                m_lstAutomixObj = null;
            }
        }

        public System.Windows.Controls.UserControl CreateView() {
            // The GateAllView itself is the returned panel, so its own Loaded event triggers the
            // binding.
            var panel = new GateAllView();
            panel.Loaded += this.ViewLoaded;
            panel.Unloaded += this.ViewUnloaded;
            return panel;
        }
        #endregion Public Method

        #region Private Member
        private AutomixObjCollection m_lstAutomixObj;
        #endregion Private Member
    }

}
