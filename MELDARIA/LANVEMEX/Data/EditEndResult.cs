namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 編集終了結果
    /// </summary>
    public enum EditEndResult
    {
        /// <summary>保存して終了</summary>
        Store,

        /// <summary>変更を破棄して終了する</summary>
        Trash,

        /// <summary>特に考慮しない</summary>
        Nocare,

        /// <summary>操作取り消し、終了しない</summary>
        Cancel
    }

}
