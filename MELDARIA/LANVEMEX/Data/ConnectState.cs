namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 接続ステータス
    /// </summary>
    public enum ConnectState
    {
        /// <summary>オフライン</summary>
        Offline = 0,

        /// <summary>オンライン</summary>
        Online = 1,

        /// <summary>エラー</summary>
        Error = 2,

        /// <summary>その他</summary>
        Other = 3
    }
}
