namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// Q值显示模式
    /// </summary>
    public enum QDispMode
    {
        /// <summary>
        /// Q值方式，带小数显示
        /// </summary>
        QValueDecimal = 0,

        /// <summary>
        /// 八度频带方式，以分数显示
        /// </summary>
        OctBandFraction = 1,

        /// <summary>
        /// 八度频带方式，以小数显示
        /// </summary>
        OctBandDecimal = 2
    }
}
