using System;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.ConsoleMonitor
{
    /// <summary>
    /// コンソールモニタのモジュール(フェーダー/ロータリーエンコーダー)
    /// </summary>
    public interface IConsoleModule
    {
        /// <summary>
        /// モジュール位置
        /// </summary>
        Int32 ModulePos { get; }

        /// <summary>
        /// 設定モード
        /// </summary>
        Boolean IsSettingMode { get; set; }

        /// <summary>
        /// モジュールに対しステータスやチャンネルデータオブジェクトを割り当てます。
        /// </summary>
        void BindConsoleFaderObj(ConsoleChInfo infoConsoleCh, ConsoleFaderStatusObj objFaderStatus);
    }
}
