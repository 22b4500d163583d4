/*
 * Builds the matrix panel for one unit, either input or output according to MatrixType, and keeps
 * the matrix control's event handlers in step with whether it is loaded. CreateView chooses the
 * panel, and CreateMatrixCtrlView creates the control only when the collection holds objects of
 * that type. It gives the control a status callback that reports whether the document is connected
 * or waiting, and hooks its load, unload and safe-group events. ViewLoaded binds once, while
 * ViewUnloaded and ViewReloaded pass the handlers back and forth on each unload and reload. Any
 * safe-group change marks the document modified.
 */
using System;

using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.MatrixCtrl;
using MELDARIA.MatrixCtrl.Logic;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.FlowView;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// このクラスは Matrix の Manager です。
    /// </summary>
    public class MatrixManager : MainViewManagerBase, IMainViewManager
    {
        //--------------------------------------------------------------------------------
        #region メンバ変数定義
        /// <summary>マトリックスオブジェクト</summary>
        private MatrixObjCollection m_lstMatrixObj = null;
        #endregion
        //--------------------------------------------------------------------------------
        #region コンストラクタ

        /// <summary>
        /// このクラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="nMatrixType">マトリックスタイプ</param>
        /// <param name="lstMatrixObj">マトリックスオブジェクトリスト</param>
        public MatrixManager(UnitIDType nUnitID, MATRIXTYPE nMatrixType, MatrixObjCollection lstMatrixObj)
        {
            try
            {
                // UnitID is private and is passed to the panels, to the matrix control and to each
                // tooltip's channel data.
                this.UnitID = nUnitID;
                this.MatrixType = nMatrixType;
                m_lstMatrixObj = lstMatrixObj;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);

                throw ex;
            }
        }

        #endregion
        
        //--------------------------------------------------------------------------------
        #region プロパティ定義

        /// <summary>
        /// ユニットIDを取得また設定します。
        /// </summary>
        private UnitIDType UnitID { get; set; }

        /// <summary>
        /// マトリックスタイプを取得また設定します。
        /// </summary>
        public MATRIXTYPE MatrixType { get; set; }

        public string BoxName
        {
            get
            {
                // The name is a fixed text and does not depend on the unit or the matrix type.
                return string.Format("Matrix");
            }
        }

        #endregion

        //--------------------------------------------------------------------------------

        /// <summary>
        /// View がロードされた時に発生するイベントのハンドラです。
        /// </summary>
        /// <param name="sender">イベントの発生元</param>
        /// <param name="e">イベント引数</param>
        protected void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded events that do not come from a FrameworkElement are ignored.
                var fw = e.OriginalSource as FrameworkElement;

                if (fw != null)
                {
                    // 1つのインスタンスにつき、1回だけ呼び出される処理。
                    var source = e.OriginalSource as UserControl;
                    // When the source is a UserControl, this handler removes itself, so the bind
                    // below runs once per control; any other source stays subscribed and binds
                    // again on every load.
                    if (source != null) { source.Loaded -= ViewLoaded; }
                	                	
                    // The whole collection is bound here, not only the objects of this manager's
                    // MatrixType.
                    MELDARIA.MatrixCtrl.Logic.BindMatrixObject.Bind(m_lstMatrixObj, fw);
                }
            }
            catch (Exception ex) { LoggingHelper.ErrorLog(ex); }
        }


        /// <summary>
        /// View のウィンドウが閉じられた時に発生するイベントのハンドラです。
        /// </summary>
        /// <param name="sender">イベントの発生元</param>
        /// <param name="e">イベント引数</param>
        protected void ViewUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a MatrixCtrl source releases its handlers. Each handler was added in
                // CreateMatrixCtrlView and is added again when the control is loaded again.
                var matrixCtrl = e.OriginalSource as MELDARIA.MatrixCtrl.MatrixCtrl;

                if (matrixCtrl != null)
                {
                    // Both handlers are removed together, so an unloaded control no longer marks
                    // the document modified until it is loaded again.
                    matrixCtrl.Unloaded -= ViewUnloaded;
                    matrixCtrl.ChangeSafeGroupChanged -= view_ChangeSafeGroupChanged;
                    // Removing ViewReloaded before adding it again keeps at most one subscription,
                    // even if this path runs more than once.
                    matrixCtrl.Loaded -= ViewReloaded;
                    matrixCtrl.Loaded += ViewReloaded;
                }
            }
            catch (Exception ex) { LoggingHelper.ErrorLog(ex); }
        }

        private void ViewReloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Here the sender is used, whereas ViewUnloaded checks OriginalSource.
                var matrixCtrl = sender as MELDARIA.MatrixCtrl.MatrixCtrl;
                if (matrixCtrl != null)
                {
                    // ViewReloaded is a one-shot handler: it restores the unload and safe-group
                    // handlers, and the next unload hands control back to ViewUnloaded.
                    matrixCtrl.Loaded -= ViewReloaded;
                    matrixCtrl.Unloaded += ViewUnloaded;
                    matrixCtrl.ChangeSafeGroupChanged += view_ChangeSafeGroupChanged;
                }
            }
            catch (Exception ex) { LoggingHelper.ErrorLog(ex); }
        }

        protected void view_ChangeSafeGroupChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                LANVEMEXDocument doc = LANVEMEXDocument.GetDocument();
                // If no document is returned, the change is not recorded anywhere.
                if (doc != null)
                {
                    doc.IsModified = true;
                }
            }
            catch (Exception ex) { LoggingHelper.ErrorLog(ex); }
        }

        /// <summary>
        /// オブジェクトの関連付けを解除します。
        /// </summary>
        public override void Detach()
        {
            if (m_lstMatrixObj != null)
            {
                m_lstMatrixObj.Detach();
                m_lstMatrixObj = null;
            }
        }

        /// <summary>
        /// Manager から View ( = ユーザインタフェース) を作成します。
        /// </summary>
        /// <returns>作成した View</returns>
        public override ContentControl CreateView()
        {
            // Any MatrixType other than Input or Output gives no view.
            switch (this.MatrixType)
            {
                case MATRIXTYPE.Input:
                    // CreateMatrixCtrlView may return null, and that value is handed to the panel
                    // as is.
                    return new InputMatrixPanel(this.UnitID
                        , CreateMatrixCtrlView()
                        , CreateChannelLabelToolTip);

                case MATRIXTYPE.Output:
                    return new OutputMatrixPanel(this.UnitID
                        , CreateMatrixCtrlView()
                        , CreateChannelLabelToolTip);

                default:
                    return null;
            }
        }

        /// <summary>
        /// MatrixCtrlの作成を行います。
        /// </summary>
        private MELDARIA.MatrixCtrl.MatrixCtrl CreateMatrixCtrlView()
        {
            var matrixObjList = m_lstMatrixObj.QueryMatrixObj(this.MatrixType);
            // When the collection holds no objects of this type, no control is created and null is
            // returned.
            if (matrixObjList.Count > 0)
            {
                // The callback reads the document each time the control calls it: it returns false
                // only when the document is neither connected nor waiting to connect, and true
                // otherwise.
                var status = (new Func<bool>(() => {
                    var doc = LANVEMEXDocument.GetDocument();
                    if (!doc.Connected && !doc.WaitConnecting) return false;                
                    return true;
                }));

                var matrixCtrl = new MELDARIA.MatrixCtrl.MatrixCtrl(this.UnitID, this.MatrixType, status);
                // All three handlers are attached before the control is returned, so its first
                // load and unload are already observed.
                matrixCtrl.Loaded += ViewLoaded;
                matrixCtrl.Unloaded += ViewUnloaded;
                matrixCtrl.ChangeSafeGroupChanged += view_ChangeSafeGroupChanged;
                
                return matrixCtrl;
            }

            return null;
        }

        /// <summary>
        /// ToolTipオブジェクトを作成します。
        /// </summary>
        private ToolTip CreateChannelLabelToolTip(CHAREA nChArea, int nCh)
        {
            var toolTip = new ToolTip();
            
            // The Black background is a local value, so it takes precedence over a Background
            // setter in the style applied below.
            toolTip.Background = System.Windows.Media.Brushes.Black;
            
            var mainWindow = Application.Current.MainWindow;
            if(mainWindow != null)
            { toolTip.Style =  mainWindow.FindResource("ChannelInformationToolTip") as Style; }

            // Each call builds new channel data and a new label, so the tooltip shows the channel
            // as it is at that moment.
            var chDataObj = new ChannelDataObj(this.UnitID, ChannelAreaInfo.GetChannelAreaInfo(nChArea, nCh));
            var chLabel = new ChannelLabel(chDataObj);
            toolTip.Content = chLabel;

            return toolTip;
        }
    }
}
