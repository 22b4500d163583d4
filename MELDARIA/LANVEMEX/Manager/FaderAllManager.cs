/*
 * Supplies the all-faders view for one channel area. It holds a shared fader object collection and
 * creates the panel together with its FaderAllView container. When the panel loads, it is bound to
 * the fader objects queried for that area. Detach releases the collection; after that,
 * FaderObjects and CreateView can no longer be used, since both read the collection.
 */
namespace MELDARIA.LANVEMEX.Manager {
    using System;

    using System.Windows;
    using System.Windows.Controls;

    using MELDARIA.WPFHelper;
    using MELDARIA.LANVEMEX.Data;
    using MELDARIA.LANVEMEX.Wnd;
    using MELDARIA.AudioModuleCtrl;
    using MELDARIA.FaderCtrl;
    using MELDARIA.FaderCtrl.Logic;

    public class FaderAllManager : WindowManagerBase, IWindowManager {
        #region Constructors

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nChArea">先頭</param>
        /// <param name="lstFaderObj">FaderObjCollection</param>
        public FaderAllManager(CHAREA nChArea, FaderObjCollection lstFaderObj) {
            try {
                ChArea = nChArea;
                m_lstFaderObj = lstFaderObj;
            } catch (Exception e) {
                LoggingHelper.ErrorLog(e);
                throw e;
            } finally {
            }
        }

        #endregion Constructors


        #region Properties

        /// <summary>
        /// ChAreaを取得する
        /// </summary>
        public CHAREA ChArea {
            get;
            private set;
        }

        /// <summary>
        /// アサインされているFaderObj
        /// (この値はクローンで取得する)
        /// </summary>
        public FaderObj[] FaderObjects {
            get {
                // Queries the collection again on every read rather than caching an array, so
                // CreateView's two reads are two separate queries.
                return m_lstFaderObj.QueryFaderObj(ChArea);
            }
        }

        /// <summary>
        /// このボックスの名前を取得する
        /// </summary>
        public string BoxName {
            get {
                // For an area whose type string is MIC, the name reads "Fader All (MIC)".
                return String.Format("Fader All (" + DataConst.GetChannelTypeString(ChArea) + ")");
            }
        }
        #endregion Properties

        #region Event Handler(View)

        /// <summary>
        /// 新しいデータソースとして、FaderPanelをSetする。<br/>
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        protected override void ViewLoaded(Object sender, RoutedEventArgs e) {
            try {
                // Only a loaded element that implements IBindFaderObjects is bound; other sources
                // are ignored, and errors are logged rather than thrown into the event.
                var panel = e.OriginalSource as IBindFaderObjects;
                if (panel != null) {
                    panel.BindObjects(this.FaderObjects);
                }
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            } finally {
            }
        }
        #endregion Event Handler(View)

        #region Public Method
        public void Detach() {
            if (m_lstFaderObj != null) {
                // Detaching the collection drops its event subscriptions, and nulling it makes a
                // second Detach do nothing.
                m_lstFaderObj.Detach(); //obsでイベントを削除
                m_lstFaderObj = null;
            }
        }

        public System.Windows.Controls.UserControl CreateView() {
            var panel = new FaderAllPanel(ChArea);
            // The handlers are attached before the view is returned, so binding happens when WPF
            // loads the panel.
            panel.Loaded += this.ViewLoaded;
            panel.Unloaded += this.ViewUnloaded;

            // The view's unit comes from the first fader object and falls back to ID1 when that
            // slot is null.
            UnitIDType id = UnitIDType.ID1;
            if (FaderObjects[0] != null) {
                id = FaderObjects[0].UnitID;
            }

            return new FaderAllView(id, ChArea, panel);
        }
        #endregion Public Method

        #region Private Member
        private FaderObjCollection m_lstFaderObj;
        #endregion Private Member
    }

}
