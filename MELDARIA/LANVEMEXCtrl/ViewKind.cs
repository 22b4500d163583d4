namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// 画面種別。ViewSettings の保存キーにも名称が使われる。
    /// </summary>
    public enum ViewKind
    {
        /// <summary>メインウィンドウ</summary>
        LANVEMEX,
        /// <summary>コンテンツビュー</summary>
        Contents,
        /// <summary>ユニットパネル</summary>
        Unit,
        /// <summary>メモリパネル</summary>
        Memory,
        /// <summary>モニタパネル</summary>
        Monitor,
        /// <summary>All Mute ビュー</summary>
        AllMuteView,
        /// <summary>コンソールレベルモニタ</summary>
        ConsoleLevelMonitor,
        /// <summary>ルーティングモニタビュー</summary>
        RoutingMonitorView,
        /// <summary>ボリュームアラーム</summary>
        VolumeAlarm,
    }
}
