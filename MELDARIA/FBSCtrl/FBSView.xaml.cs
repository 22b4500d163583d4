/*
 * User control that shows one FBS channel either as the control m_ctrl declared in XAML or as a
 * table, switching between them. The constructor attaches the same channel data to both. The table
 * starts collapsed and outside the visual tree, and ChangeDispTable adds it to m_dpMain or removes
 * it. The choice is kept as the DisplayTable integer in the EQSettings section of a profile named
 * after the executable. On load the saved choice is applied, and the button flips it. Dispose
 * detaches both views.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.FBSCtrl.Logic;
using MELDARIA.WPFHelper;
using System.IO;

namespace MELDARIA.FBSCtrl {

    /// <summary>
    /// FBSView.xaml の相互作用ロジック
    /// </summary>
    public partial class FBSView : UserControl, IActiveEQObject, IDisposable {
        private const string SECTION_NAME = "EQSettings";
        private const string KEY_DISPLAY_TABLE = "DisplayTable";

        /// <summary>
        /// Table view created in code instead of XAML. It is placed in m_dpMain only while it is
        /// shown.
        /// </summary>
        private FBSTableCtrl m_table;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="eqChnlData">バインドするEQChnlObj</param>
        public FBSView(FBSChnlObj eqChnlData) {
            try {
                InitializeComponent();
                m_ctrl.Attach(eqChnlData);

                // 表コントロール
                m_table = new FBSTableCtrl();
                m_table.Visibility = Visibility.Collapsed;
                m_table.Attach(eqChnlData);
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// コントロールロード完了
        /// </summary>
        private void FBSCtrl_Loaded(object sender, RoutedEventArgs e) {
            try {
                // フロート表示用の横幅調整
                // サイズの調整を行う
                if (typeof(Viewbox).IsInstanceOfType(this.Parent)) {
                    // Inside a Viewbox (floating display) a fixed width lets the Viewbox scale the
                    // control; elsewhere NaN means automatic width.
                    m_ctrl.Width = 580;
                }
                else {
                    m_ctrl.Width = double.NaN;
                }

                string psySrvAppName = Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
                // A missing key gives 0, which is false; any nonzero stored value is true.
                bool isDispTable = Convert.ToBoolean(ProfileHelper.GetProfileInt(psySrvAppName, SECTION_NAME, KEY_DISPLAY_TABLE, 0));
                // ChangeDispTable toggles, so it is called only while the graph is showing. A
                // second Loaded with the table already shown therefore does not switch back.
                if (isDispTable && m_ctrl.Visibility == Visibility.Visible)
                    ChangeDispTable();
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #region ボタン押下

        /// <summary>
        /// 表示テーブル変更押下
        /// </summary>
        private void m_panel_DispTable(object sender, RoutedEventArgs e) {
            try {
                string psySrvAppName = Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
                bool isDispTable = Convert.ToBoolean(ProfileHelper.GetProfileInt(psySrvAppName, SECTION_NAME, KEY_DISPLAY_TABLE, 0));
                // The stored flag is inverted here, but ChangeDispTable flips the view from its
                // current visibility, not from this value.
                bool dispTable = !isDispTable;

                ProfileHelper.WriteProfileInt(psySrvAppName, SECTION_NAME, KEY_DISPLAY_TABLE, dispTable ? 1 : 0);

                ChangeDispTable();
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
        }

        #endregion

        #region 破棄

        /// <summary>
        /// オブジェクト破棄
        /// </summary>
        public void Dispose() {
            if (m_ctrl != null) {
                m_ctrl.Detach();
                m_ctrl = null;
            }
            if (m_table != null) {
                m_table.Detach();
                m_table = null;
            }
        }

        #endregion

        #region IActiveEQObject Member

        /// <summary>
        /// コントローラーへバインド
        /// </summary>
        /// <param name="eqObject">バインドするオブジェクト</param>
        public void BindActiveEQObject(ActiveEQObject eqObject) {
            // The table view, not m_ctrl, is the object bound to the active EQ object.
            eqObject.Bind(m_table);
        }

        #endregion

        #region Privateメンバ

        /// <summary>
        /// Each branch undoes the other, so the table is added to m_dpMain only when it is not
        /// already a child. For example, graph shown leads to table added and docked left; calling
        /// again removes it and shows the graph.
        /// </summary>
        private void ChangeDispTable() {
            if (m_ctrl.Visibility == Visibility.Visible) {
                m_ctrl.Visibility = Visibility.Collapsed;
                m_table.Visibility = Visibility.Visible;
                DockPanel.SetDock(m_table, Dock.Left);
                m_dpMain.Children.Add(m_table);
            } else {
                m_table.Visibility = Visibility.Collapsed;
                m_dpMain.Children.Remove(m_table);
                m_ctrl.Visibility = Visibility.Visible;
            }

            // Forces the panel to lay out again after a child is added or removed.
            this.InvalidateArrange();
        }

        #endregion
    }
}
