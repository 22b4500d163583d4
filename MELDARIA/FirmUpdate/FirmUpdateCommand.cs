namespace MELDARIA.FirmUpdate
{
    /// <summary>
    /// Each value is sent as two hex digits after the direction character, so values must stay
    /// within 0x00–0xFF.
    /// </summary>
    public enum FirmUpdateCommand
    {
        /// <summary>
        /// ライフチェック
        /// </summary>
        QueryAlive = 0x00,
        /// <summary>
        /// 読み込みモード確認
        /// </summary>
        QueryUpdateMode = 0x10,
        /// <summary>
        /// データ転送完了通知
        /// </summary>
        NotifySendData = 0x20, 
        /// <summary>
        /// ファームの確認状態の確認
        /// </summary>
        QueryCheckStatus = 0x30,
        /// <summary>
        /// ファームの書込み状態の確認
        /// </summary>
        QueryWriteStatus = 0x40
    }
}
