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
		    new RoutedCommand(CCFunction.MEMORY_RECALL.ToString(), typeof(FunctionTypeMenu)),        // メモリーリコール
		    new RoutedCommand(CCFunction.CHANNEL_ON.ToString(), typeof(FunctionTypeMenu)),           // チャンネルオン
		    new RoutedCommand(CCFunction.CHANNEL_ON_OFF.ToString(), typeof(FunctionTypeMenu)),       // チャンネルオンオフ
		    new RoutedCommand(CCFunction.MODULE_SWITCH.ToString(), typeof(FunctionTypeMenu)),        // モジュール切り替え
		    new RoutedCommand(CCFunction.LED_CONTROL.ToString(), typeof(FunctionTypeMenu)),          // ＬＥＤ制御
		    new RoutedCommand(CCFunction.BREAK.ToString(), typeof(FunctionTypeMenu)),                // （接点出力用）ブレーク
		    new RoutedCommand(CCFunction.MAKE.ToString(), typeof(FunctionTypeMenu)),                 // （接点出力用）メイク
		    new RoutedCommand(CCFunction.COM_MEMORY_RECALL.ToString(), typeof(FunctionTypeMenu)),
		    new RoutedCommand(CCFunction.COM_CHANNEL_ON_OFF.ToString(), typeof(FunctionTypeMenu)),
		    new RoutedCommand(CCFunction.COM_MODULE_SWITCH.ToString(), typeof(FunctionTypeMenu)),
		    new RoutedCommand(CCFunction.COM_LED_CONTROL.ToString(), typeof(FunctionTypeMenu)),
		    new RoutedCommand(CCFunction.THROUGH_OUT.ToString(), typeof(FunctionTypeMenu)),          // スルーアウト
		    new RoutedCommand(CCFunction.CONSOLE_SWITCH.ToString(), typeof(FunctionTypeMenu)),       // コンソール切替
		    new RoutedCommand(CCFunction.DISABLE.ToString(), typeof(FunctionTypeMenu)),              // 空き
		};

        // コマンドハンドラ
        protected override void cmdBind_Executed(object sender, ExecutedRoutedEventArgs e)
        {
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
            RoutedCommand cmd = null;
            // Matches by name; a function with no command in aryCommand gets null, and AddItem
            // then silently adds no item.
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
            if (cmd != null) {
                // コマンド割り当て・生成
                CommandBinding cb = new CommandBinding(cmd);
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
                    AddItem(Properties.Resources.Memory_A,           CCFunction.MEMORY_RECALL, false);

                    // ボリューム
                    AddItem(Properties.Resources.VolumeUpDown_A,     CCFunction.CHANNEL_ON, false);

                    // CH-OnOff
                    AddItem(Properties.Resources.ChannelOnOff_A,     CCFunction.CHANNEL_ON_OFF, false);

                    AddItem(Properties.Resources.ModuleSwitching_A,  CCFunction.MODULE_SWITCH, false);
                    AddItem(Properties.Resources.LEDControl_A,       CCFunction.LED_CONTROL, false);

                    // チャンネルオフのときは全項目を無効にする
                    if (m_nMasterIndex == (int)CCFunction.CHANNEL_OFF) {
                        foreach (MenuItem item in Items) {
                            item.IsEnabled = false;
                        }
                    }

                    // ラストなら
                    if (bLast) {
                        // Index 2 is the CHANNEL_ON entry, which holds only if all earlier AddItem
                        // calls found their commands. It is disabled on the last contact of a
                        // card.
                        MenuItem item = (MenuItem)Items[2];
                        item.IsEnabled = false;
                    }
                }
                // 出力
                else {
                    AddItem(Properties.Resources.Break_A,            CCFunction.BREAK, false);
                    AddItem(Properties.Resources.Make_A,             CCFunction.MAKE, false);
                    AddItem(Properties.Resources.Memory_A,           CCFunction.COM_MEMORY_RECALL, false);
                    AddItem(Properties.Resources.ChannelOnOff_A,     CCFunction.COM_CHANNEL_ON_OFF, false);
                    AddItem(Properties.Resources.ModuleSwitching_A,  CCFunction.COM_MODULE_SWITCH, false);
                    AddItem(Properties.Resources.LEDControl_A,       CCFunction.COM_LED_CONTROL, false);
                    AddItem(Properties.Resources.ThroughOut_A,       CCFunction.THROUGH_OUT, false);
                    AddItem(Properties.Resources.ConsoleSwitch_A,    CCFunction.CONSOLE_SWITCH, false);

                    // 今現在のUnit構成の中にコンソールがなければコンソールスイッチは無効にする
                    if (!DataStatic.IsExistSomeConsole()) {
                        // Index 7 is CONSOLE_SWITCH in the output list of eight.
                        MenuItem item = (MenuItem)Items[7];
                        item.IsEnabled = false;
                    }
                }
                #endregion

                #region Invalidate Function
                // ステレオ入力モジュールを使用していない時にはモジュール切替は無効にする
                if (!DataConfig.GetDB(nUnitID).IsUsingStereoInputModule()) {
                    // Index 4 is MODULE_SWITCH for inputs and COM_MODULE_SWITCH for outputs; both
                    // lists place module switching fifth.
                    MenuItem item = (MenuItem)Items[4];
                    item.IsEnabled = false;
                }
                #endregion
            }
            catch (Exception excep) {
                LoggingHelper.ErrorLog(excep);
                // Rethrowing after logging means the click handler logs this again and no menu
                // opens.
                throw excep;
            }
        }
        #endregion
    }
    #endregion

}            
