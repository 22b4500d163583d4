/*
 * Hosts the EQ editor for one channel: a graph (m_ctrl), an area-selection graph (m_selection) and
 * an EQTableCtrl that can be swapped in place of the graph panel. The constructor attaches all
 * three to the same EQChnlObj, but the table stays hidden and outside the visual tree until
 * ChangeDispTable docks it into m_dpMain. Whether the table is shown is stored as DisplayTable in
 * the EQSettings section of a profile named after the application. Loaded restores that choice and
 * the toggle handler flips it. Dispose detaches the three children, and BindActiveEQObject hands
 * on the table so its ActivePoint joins the shared selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.EQCtrl.Logic;
using System.IO;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// EQView.xaml の相互作用ロジック
    /// </summary>
    public partial class EQView : UserControl, IActiveEQObject, IDisposable
    {
        // =========================================================================================
        // メンバー変数
        // =========================================================================================
        /// <summary>
        /// EQ特性テーブル
        /// </summary>
        EQTableCtrl m_table;

        #region コンストラクタ
        /// <summary>
        /// EQコントローラのコンストラクタ
        /// </summary>
        /// <param name="eqChnlData">
        /// <para>[in] EQ設定を保持しているクラスのインスタンス。</para>
        /// </param>
        public EQView(EQChnlObj eqChnlData)
        {
            try
            {
                InitializeComponent();

                // グラフの初期化
                this.m_ctrl.Attach(eqChnlData);

                // エリア選択グラフに、EQ設定を保持しているクラスのインスタンス。を渡す
                this.m_selection.Attach(eqChnlData);

                // EQテーブルの設定
                this.m_table = new EQTableCtrl();
                // The table starts hidden, so the graph panel is what the view shows first.
                this.m_table.Visibility = Visibility.Collapsed;
                m_table.Attach(eqChnlData);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // Construction errors are logged and passed on, so a view that failed to attach is
                // not used.
                throw ex;
            }
        }
        #endregion

        // =========================================================================================
        // イベントハンドラ
        // =========================================================================================
        /// <summary>
        /// Loadイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EQCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Inside a Viewbox the panel gets a fixed width of 580, so the Viewbox scales a
                // constant layout; elsewhere NaN lets the layout size the panel automatically.
                if (typeof(Viewbox).IsInstanceOfType(this.Parent))
                {
                    this.m_dpEQCtrl.Width = 580;
                }
                else
                {
                    this.m_dpEQCtrl.Width = double.NaN;
                }

                // The profile name is the application path's file name without its extension, so a
                // path ending in Tool.exe gives Tool.
                string strtalkPath = Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
                #region dispalyEqTable
                // Any nonzero value means the table was last shown; 0 is passed as the default for
                // this read.
                bool dispalyEqTable = ProfileHelper.GetProfileInt(strtalkPath, "EQSettings", "DisplayTable", 0) != 0;
                if (dispalyEqTable)
                {
                    // ChangeDispTable toggles, so it is called only while the graph panel is
                    // visible; this stops a repeated Loaded event from swapping back to the graph
                    // or adding the table twice.
                    if (this.m_dpEQCtrl.Visibility == Visibility.Visible)
                    {
                        this.ChangeDispTable();
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #region EQテーブル

        /// <summary>
        /// パネルを切替えます。
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">イベント引数</param>
        private void m_panel_DispTable(object sender, RoutedEventArgs e)
        {
            try {
                //表示されている状態を保持する
                string strtalkPath = Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
                // The stored flag is inverted and written back before the panels are swapped, so 0
                // becomes 1 when the table is opened.
                bool dispalyEqTable = ProfileHelper.GetProfileInt(strtalkPath, "EQSettings", "DisplayTable", 0) != 0;
                bool display = !dispalyEqTable;
                ProfileHelper.WriteProfileInt(strtalkPath,"EQSettings", "DisplayTable", display ? 1 : 0);

                // 表示変更
                ChangeDispTable();
            } catch (Exception ex) {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region IDisposable メンバ

        /// <summary>
        /// このオブジェクトが保持しているリソースを解放します。
        /// </summary>
        public void Dispose()
        {
            // Each child is detached once and its field cleared, so a second Dispose call finds
            // only nulls and does nothing.
            if (m_ctrl != null)
            {
                m_ctrl.Detach();
                m_ctrl = null;
            }
            if (m_selection != null)
            {
                m_selection.Detach();
                m_selection = null;
            }
            if (m_table != null)
            {
                m_table.Detach();
                m_table = null;
            }
        }

        #endregion

        #region IActiveEQObject メンバ
        public void BindActiveEQObject(ActiveEQObject eqObject)
        {
            // The table is bound, not this view; the graph controls are not passed to
            // ActiveEQObject here.
            eqObject.Bind(m_table);
        }
        #endregion

        #region プライベート メソッド

        /// <summary>
        /// パネルを切替えます。
        /// </summary>
        private void ChangeDispTable()
        {
            // The current visibility of the graph panel decides the direction of the swap, not the
            // stored setting.
            if (m_dpEQCtrl.Visibility == Visibility.Visible)
            {
                // テーブルへ
                m_dpEQCtrl.Visibility = Visibility.Collapsed;

                m_table.Visibility = Visibility.Visible;
                DockPanel.SetDock(m_table, Dock.Left);

                // Adding the table puts it into the layout; an element can have only one parent,
                // so this branch must not run while the table is already in m_dpMain.
                m_dpMain.Children.Add(m_table);
            }
            else
            {
                // EQへ
                m_table.Visibility = Visibility.Collapsed;

                // Removing the table leaves it with no parent, so a later swap can add it again.
                m_dpMain.Children.Remove(m_table);
                m_dpEQCtrl.Visibility = Visibility.Visible;
            }
            // Requests a new arrange pass so the docked children are laid out for the swapped
            // content.
            this.InvalidateArrange();
        }

        #endregion
    }
}
