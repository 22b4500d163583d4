/*
 * Shows a modal dialog for editing channel assignments on one console and fader layer at a time.
 * The constructor loads a repository, wraps it in an AllConsoleChAssignViewModel that becomes the
 * window's data context, and then checks the radio buttons for the starting ID and layer. Checking
 * a radio button raises its Checked handler, which stores the selection in the view model and
 * gives the data grid the view model for that console and layer. OK applies every console and
 * layer through the view model's Apply command; Cancel closes with a false result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.DataGridSetting
{
    /// <summary>
    /// ConsoleCHAssignSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class ConsoleChAssignWindow : Window
    {
        /// <summary>
        /// 状態によって動的に生成される詳細設定データテーブル
        /// </summary>
        private LANVEMEXDataGrid m_datagrid = null;

        /// <summary>
        /// 選択されたIDとレイヤーに応じたインスタンスを返す
        /// </summary>
        private AllConsoleChAssignViewModel _accaViewModel = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ConsoleChAssignWindow(ConsoleIDType nActiveID, FaderLayer nActiveLayer)
        {
            try
            {
                InitializeComponent();

                // ViewModelへデータを入れる
                ConsoleChAssignRepository ccRepository = new ConsoleChAssignRepository();
                // The view model must exist before any radio button is checked below, because the
                // Checked handlers it triggers read it.
                this._accaViewModel = new AllConsoleChAssignViewModel(ccRepository);

                // Binding時のデータ元とする
                base.DataContext = this._accaViewModel;

                // 現在の接続先IDとレイヤーを状態変数へ反映
                _accaViewModel.SelectedID = nActiveID;
                // Both selections are stored before the radio buttons are set, so whichever
                // handler runs first finds both values filled in.
                _accaViewModel.SelectedLayer = nActiveLayer;

                // ラジオボタンへ設定
                switch (nActiveID)
                {
                    // Setting IsChecked to true raises Checked, so the handlers create the grid
                    // and bind it here; an ID that matches no case leaves every button unchecked
                    // and the grid unbuilt.
                    case ConsoleIDType.ID1:
                        m_rbtnID1.IsChecked = true;
                        break;
                    case ConsoleIDType.ID2:
                        m_rbtnID2.IsChecked = true;
                        break;
                    case ConsoleIDType.ID3:
                        m_rbtnID3.IsChecked = true;
                        break;
                    case ConsoleIDType.ID4:
                        m_rbtnID4.IsChecked = true;
                        break;
                }

                switch (nActiveLayer)
                {
                    case FaderLayer.Layer1:
                        m_rbtnLayer1.IsChecked = true;
                        break;
                    case FaderLayer.Layer2:
                        m_rbtnLayer2.IsChecked = true;
                        break;
                    case FaderLayer.Layer3:
                        m_rbtnLayer3.IsChecked = true;
                        break;
                    case FaderLayer.Layer4:
                        m_rbtnLayer4.IsChecked = true;
                        break;
                }

                // Titles and button captions come from the shared resource strings rather than
                // from the XAML.
                this.Title = MELDARIA.LANVEMEX.Data.Properties.Resources.CH_CONSOLESETTING;
                m_lblAdvanced.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.AdvancedSetting;

                m_btnOk.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.OK;
                m_btnCancel.Content = MELDARIA.LANVEMEX.Data.Properties.Resources.CANCEL;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #region XAMLから

        private void rbtnIDSelect_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The radio button's Tag must hold a ConsoleIDType; if the cast fails, the error
                // is logged and the selection stays unchanged.
                RadioButton rbtn = e.OriginalSource as RadioButton;
                if (rbtn != null)
                {
                    this._accaViewModel.SelectedID = (ConsoleIDType)rbtn.Tag;
                    // The rectangle's colour follows the selected console ID.
                    m_rectID.Fill = ColorAttribute.GetAttribute(this._accaViewModel.SelectedID);
                    SetDataContext();
                    return;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        private void rbtnLayerSelect_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rbtn = e.OriginalSource as RadioButton;
                if (rbtn != null)
                {
                    // The Tag must hold a FaderLayer; the layer change does not update the
                    // rectangle's colour, only the grid's contents.
                    this._accaViewModel.SelectedLayer = (FaderLayer)rbtn.Tag;
                    SetDataContext();
                    return;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }

        }

        /// <summary>
        /// OKボタン押下時の反映処理
        /// </summary>
        private void m_btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // If the view model refuses Apply, the window still closes but DialogResult is not
                // set to true.
                if (Apply())
                {
                    this.DialogResult = true;
                }

                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
        /// 閉じるボタンへの対応
        /// </summary>
        private void m_btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;
                this.Close();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        #endregion XAMLから

        #region WPF用

        private void SetDataContext()
        {
            if (m_datagrid == null)
            {
                // The grid is created the first time a selection is made and is then reused for
                // every later switch.
                m_datagrid = new LANVEMEXDataGrid();
                m_grid.Children.Add(m_datagrid);
            }

            // 不要なパブリックメモリの消費を避ける為、再生成された場合にはそれまでのModelを解放する
            m_datagrid.DataContext = null;

            // The grid is bound to the view model for the current console and layer, so changing
            // either radio button swaps the whole table.
            m_datagrid.DataContext = this._accaViewModel.GetLayerConsoleChAssignViewModel(this._accaViewModel.SelectedID, this._accaViewModel.SelectedLayer);
        }

        # endregion WPF用


        #region 適用

        /// <summary>
        /// 適用の実行
        /// </summary>
        /// <returns></returns>
        private bool Apply()
        {
            // OK stores every console and layer through the view model's Apply command, which is
            // refused while any row has a validation error.
            if (!this._accaViewModel.Apply.CanExecute(null))
            {
                // A false result here stops the OK handler from setting DialogResult to true.
                return false;
            }
            this._accaViewModel.Apply.Execute(null);
            return true;
        }

        #endregion 適用
    }
}
