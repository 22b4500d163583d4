/*
 * Orders the functions set together from an OutBox; members given the same order share one
 * underlying value, so the enum holds eight distinct values from 0 to 7.
 */
namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// OutBoxから引数で同時設定する機能のオーダー。
    /// </summary>
    public enum OutBoxOrder
    {
        OUT_FADER,
        OUT_METER,
        /// <summary>
        /// CMB_XOVER1 takes 2 implicitly and the other 31 crossover entries are pinned to 2, so all
        /// compare equal.
        /// </summary>
        CMB_XOVER1,
        CMB_XOVER2 = 2,
        CMB_XOVER3 = 2,
        CMB_XOVER4 = 2,
        CMB_XOVER5 = 2,
        CMB_XOVER6 = 2,
        CMB_XOVER7 = 2,
        CMB_XOVER8 = 2,
        CMB_XOVER9 = 2,
        CMB_XOVER10 = 2,
        CMB_XOVER11 = 2,
        CMB_XOVER12 = 2,
        CMB_XOVER13 = 2,
        CMB_XOVER14 = 2,
        CMB_XOVER15 = 2,
        CMB_XOVER16 = 2,
        CMB_XOVER17 = 2,
        CMB_XOVER18 = 2,
        CMB_XOVER19 = 2,
        CMB_XOVER20 = 2,
        CMB_XOVER21 = 2,
        CMB_XOVER22 = 2,
        CMB_XOVER23 = 2,
        CMB_XOVER24 = 2,
        CMB_XOVER25 = 2,
        CMB_XOVER26 = 2,
        CMB_XOVER27 = 2,
        CMB_XOVER28 = 2,
        CMB_XOVER29 = 2,
        CMB_XOVER30 = 2,
        CMB_XOVER31 = 2,
        CMB_XOVER32 = 2,
        /// <summary>
        /// Follows CMB_XOVER32 = 2, so it takes 3; the filter entries below are pinned to the same
        /// 3.
        /// </summary>
        NCM_FILTER,
        NCM_PREFILTER = 3,
        NCM_POSTFILTER = 3,
        CMB_FILTER = 3,
        CMB_PREFILTER = 3,
        CMB_POSTFILTER = 3,
        /// <summary>
        /// Counting resumes after 3: OUT_COMP 4, NCM_DELAY 5, OUT_MUTE 6, TG_METER 7.
        /// </summary>
        OUT_COMP,
        NCM_DELAY,
        OUT_MUTE,
        TG_METER,
    }
}
