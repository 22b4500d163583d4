namespace MELDARIA.DBConvert
{
    /// <summary>
    /// The rest of DBSetuper: the handle of the conversion job.
    /// </summary>
    public partial class DBSetuper
    {
        /// <summary>
        /// Handle of the open conversion job, 0 when none is open; DBDo_Free resets it.
        /// </summary>
        private int m_pDo;
    }
}
