namespace MELDARIA.FirmUpdate
{
    /// <summary>
    /// INPROGRESS is the first value and the starting code. The manager overwrites it once, with
    /// the first failure or with SUCCESS.
    /// </summary>
    public enum ERRORCODE
    {
        /// <summary>
        /// 処理中
        /// </summary>
        INPROGRESS,
        /// <summary>
        /// 成功
        /// </summary>
        SUCCESS,
        /// <summary>
        /// 接続エラー
        /// </summary>
        CONNECTERROR,
        /// <summary>
        /// 無応答
        /// </summary>
        NOREPLY,
        /// <summary>
        /// 不正応答
        /// </summary>
        BADREPLY ,
        /// <summary>
        /// 接続リセット
        /// </summary>
        CONNECTRESET,
        /// <summary>
        /// FTPエラー
        /// </summary>
        FTPERROR,
        /// <summary>
        /// FireWallから拒絶された
        /// </summary>
        FIREWALLERROR,
        CHECKERROR,
        WRITEERROR,
        REBOOTERROR,
        RECONFIRMERROR
    }
}
