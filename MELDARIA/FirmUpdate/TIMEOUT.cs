namespace MELDARIA.FirmUpdate
{
    /// <summary>
    /// Keys for the timers registered in the manager constructor; each key has exactly one handler.
    /// </summary>
    public enum TIMEOUT
    {
        /// <summary>
        /// 再接続
        /// </summary>
        RECONNECT,
        /// <summary>
        /// 受信
        /// </summary>
        RECEIVE,
        /// <summary>
        /// 要求
        /// </summary>
        REQUEST,
        /// <summary>
        /// 起動
        /// </summary>
        REBOOT,
        /// <summary>
        /// 再確認
        /// </summary>
        RECONFIRM
    }
}
