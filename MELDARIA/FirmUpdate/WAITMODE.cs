namespace MELDARIA.FirmUpdate
{
    /// <summary>
    /// In Reboot and Reconnect the manager keeps its resources across the dropped connection. Done
    /// is set only after the device answers the post-reboot update-mode query.
    /// </summary>
    public enum WAITMODE
    {
        /// <summary>
        /// アイドル
        /// </summary>
        Idle,
        /// <summary>
        /// 読み込みモード確認中
        /// </summary>
        QueryUpdateMode,
        /// <summary>
        /// データ転送完了通知中
        /// </summary>
        NotifySendData,
        /// <summary>
        /// ファームの確認状態を確認中
        /// </summary>
        QueryCheckStatus,
        /// <summary>
        /// ファームの確認状態の確認が完了
        /// </summary>
        CompleteCheckStatus,
        /// <summary>
        /// ファームの書込み状態を確認中
        /// </summary>
        QueryWriteStatus,
        /// <summary>
        /// Flashに書込み中
        /// </summary>
        WriteToFlash,
        /// <summary>
        /// リブート中
        /// </summary>
        Reboot,
        /// <summary>
        /// 再接続
        /// </summary>
        Reconnect,
        /// <summary>
        /// 完了
        /// </summary>
        Done
    }
}
