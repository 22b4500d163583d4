/*
 * Provides a context menu of contact functions for either an input or an output contact. Each item
 * is tied to a static RoutedCommand named after a CCFunction. When an item runs, the command name
 * is parsed back into the function's integer value, which is passed to the setter delegate held by
 * the base class. The constructor adds items in a fixed order, checks the current function, and
 * disables entries by their position in Items, depending on the last-contact flag, whether a
 * console exists and whether stereo input modules are in use.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

using MELDARIA.LANVEMEX.Data;

using MELDARIA.WPFHelper;
using System.Windows;

namespace MELDARIA.SettingWindow
{
    #region FunctionTypeMenu
    /// <summary>
    /// 機能割当画面の機能選択に関連するクラス
    /// </summary>
    public class FunctionTypeMenu : LANVEMEXContextMenu
    {
        //*** コマンドアイテムの順番は、enumCCFunction列挙体の順序にする ***
        static private RoutedCommand[] aryCommand =
	    {
            new RoutedCommand(CCFunction.None.ToString(), typeof(FunctionTypeMenu)),                 // 未接続
		    new RoutedCommand(CCFunction.IF_Memory.ToString(), typeof(FunctionTypeMenu)),        // メモリーリコール
		    new RoutedCommand(CCFunction.IF_VolumeUp.ToString(), typeof(FunctionTypeMenu)),           // チャンネルオン
		    new RoutedCommand(CCFunction.IF_ChannelOnOff.ToString(), typeof(FunctionTypeMenu)),       // チャンネルオンオフ
		    new RoutedCommand(CCFunction.IF_ModuleCtrl.ToString(), typeof(FunctionTypeMenu)),        // モジュール切り替え
		    new RoutedCommand(CCFunction.IF_LEDCtrl.ToString(), typeof(FunctionTypeMenu)),          // ＬＥＤ制御
		    new RoutedCommand(CCFunction.OF_Break.ToString(), typeof(FunctionTypeMenu)),                // （接点出力用）ブレーク
		    new RoutedCommand(CCFunction.OF_Make.ToString(), typeof(FunctionTypeMenu)),                 // （接点出力用）メイク
		    new RoutedCommand(CCFunction.OF_Memory.ToString(), typeof(FunctionTypeMenu)),
		    new RoutedCommand(CCFunction.OF_ChannelOnOff.ToString(), typeof(FunctionTypeMenu)),
		    new RoutedCommand(CCFunction.OF_ModuleCtrl.ToString(), typeof(FunctionTypeMenu)),
		    new RoutedCommand(CCFunction.OF_LEDCtrl.ToString(), typeof(FunctionTypeMenu)),
		    new RoutedCommand(CCFunction.OF_ThroughOut.ToString(), typeof(FunctionTypeMenu)),          // スルーアウト
		    new RoutedCommand(CCFunction.OF_ConsoleSwitch.ToString(), typeof(FunctionTypeMenu)),       // コンソール切替
		    new RoutedCommand(CCFunction.OF_ErrorStatus.ToString(), typeof(FunctionTypeMenu)),       // エラーステータス
		};

        // コマンドハンドラ
        protected override void cmdBind_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command name is CCFunction.ToString(), so Enum.Parse gets the enum back. For
            // example, command "OF_Make" passes (int)CCFunction.OF_Make to the delegate. A parse
            // failure is logged and nothing is set.
            try {
                // RoutedCommandを得る
                RoutedCommand cmd = e.Command as RoutedCommand;
                if (cmd != null) {
                    // インデックスを算出する
                    int nFunctionType = Convert.ToInt32(Enum.Parse(typeof(CCFunction), cmd.Name));
                    // デリゲートの引数に渡す
                    m_dlgSetData(nFunctionType);
                }
            }
            catch (Exception excep) {
                LoggingHelper.ErrorLog(excep);
            }
        }

        // 呼び出し機能現コマンドを検索する
        static private RoutedCommand SearchCommand(CCFunction nFunctionKind){
            // A linear search by name that returns null when no command exists for the function.
            // For example, IF_VolumeDown has no command in aryCommand, so AddItem never lists it.
            RoutedCommand cmd = null;
            foreach (var cm in aryCommand) {
                if (cm.Name == nFunctionKind.ToString()) {
                    cmd = cm;
                    break;
                }
            }
            return cmd;
        }

        // メニュー用・追加メソッド
        private void AddItem(string sHeader, CCFunction nFunctionKind, bool bSeparator)
        {
            // コマンドの検索
            RoutedCommand cmd = SearchCommand(nFunctionKind);
            // A missing command adds no item at all, which would move every later item down one
            // index.
            if (cmd != null) {
                // コマンド割り当て・生成
                CommandBinding cb = new CommandBinding(cmd);
                // Execution and CanExecute go to the base class handlers. The binding is added to
                // this menu's CommandBindings, so commands from its items are resolved here.
                cb.Executed += new ExecutedRoutedEventHandler(cmdBind_Executed);
                cb.CanExecute += new CanExecuteRoutedEventHandler(cmdBind_CanExecute);

                // メニューへアイテム追加
                MenuItem item = new MenuItem();
                item.Header = sHeader;
                item.Command = cmd;        // アイテムのコマンドをcm（リソースだけどね）に設定

                // メニューチェック付け
                // 初期化時に行うようにした。
                if (m_nMasterIndex == (int)nFunctionKind) 
                    item.IsChecked = true;
                // Checked items come from m_nMasterIndex, which the constructor sets to the
                // current function.
                Items.Add(item);

                // アイテム間セパレータ挿入
                if (bSeparator) {
                    Items.Add(new Separator());
                }

                // ビューとコマンドの実装を書いたメソッドを結びつける
                CommandBindings.Add(cb);
            }
        }

        #region コンストラクタ
        /// <summary>
        /// The current function is passed twice to the base constructor, as both the master index
        /// and the current index.
        /// </summary>
        public FunctionTypeMenu(CCFunction fkCurrent, Func<int, bool> dlgSetFunctionType, bool bOutput, bool bLast, UnitIDType nUnitID)
            : base((int)fkCurrent, (int)fkCurrent, dlgSetFunctionType)
        {
            try {
                #region AddItem
                // 入力
                if (!bOutput) {
                    // 未接続
                    AddItem(Properties.Resources.None_A,             CCFunction.None, false);

                    // メモリー
                    AddItem(Properties.Resources.Memory_A,           CCFunction.IF_Memory, false);

                    // ボリューム
                    AddItem(Properties.Resources.VolumeUpDown_A,     CCFunction.IF_VolumeUp, false);

                    // CH-OnOff
                    AddItem(Properties.Resources.ChannelOnOff_A,     CCFunction.IF_ChannelOnOff, false);

                    AddItem(Properties.Resources.ModuleSwitching_A,  CCFunction.IF_ModuleCtrl, false);
                    AddItem(Properties.Resources.LEDControl_A,       CCFunction.IF_LEDCtrl, false);

                    // チャンネルオフのときは全項目を無効にする
                    if (m_nMasterIndex == (int)CCFunction.IF_VolumeDown) {
                        // IF_VolumeDown has no entry of its own; when it is the current function,
                        // every entry is disabled. The cast in the loop holds only because every
                        // input AddItem passes bSeparator false, so Items contains no Separator.
                        foreach (MenuItem item in Items) {
                            item.IsEnabled = false;
                        }
                    }

                    // ラストなら
                    if (bLast) {
                        // Index 2 is the IF_VolumeUp entry, which holds only if all earlier AddItem
                        // calls found their commands. It is disabled on the last contact of a
                        // card.
                        MenuItem item = (MenuItem)Items[2];
                        item.IsEnabled = false;
                    }
                }
                // 出力
                else {
                    // The output list has no None entry and no separators, so indexes 0 to 7
                    // follow these calls in order.
                    AddItem(Properties.Resources.Break_A,            CCFunction.OF_Break, false);
                    AddItem(Properties.Resources.Make_A,             CCFunction.OF_Make, false);
                    AddItem(Properties.Resources.Memory_A,           CCFunction.OF_Memory, false);
                    AddItem(Properties.Resources.ChannelOnOff_A,     CCFunction.OF_ChannelOnOff, false);
                    AddItem(Properties.Resources.ModuleSwitching_A,  CCFunction.OF_ModuleCtrl, false);
                    AddItem(Properties.Resources.LEDControl_A,       CCFunction.OF_LEDCtrl, false);
                    AddItem(Properties.Resources.ThroughOut_A,       CCFunction.OF_ThroughOut, false);
                    AddItem(Properties.Resources.ConsoleSwitch_A,    CCFunction.OF_ConsoleSwitch, false);

                    // 今現在のUnit構成の中にコンソールがなければコンソールスイッチは無効にする
                    if (!DataStatic.IsExistSomeConsole()) {
                        // Index 7 is OF_ConsoleSwitch in the output list of eight.
                        MenuItem item = (MenuItem)Items[7];
                        item.IsEnabled = false;
                    }
                }
                #endregion

                #region Invalidate Function
                // ステレオ入力モジュールを使用していない時にはモジュール切替は無効にする
                if (!DataConfig.GetDB(nUnitID).IsUsingStereoInputModule()) {
                    // Index 4 is IF_ModuleCtrl for inputs and OF_ModuleCtrl for outputs; both
                    // lists place module switching fifth.
                    MenuItem item = (MenuItem)Items[4];
                    // Applies to both lists, since index 4 is module switching in each.
                    item.IsEnabled = false;
                }
                #endregion
            }
            catch (Exception excep) {
                LoggingHelper.ErrorLog(excep);
                // The exception is rethrown, so m_btn_Click's catch logs it a second time and
                // SetupButtonContextMenu is never reached.
                throw excep;
            }
        }
        #endregion
    }
    #endregion

}            
