using System;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// CobraNet ブロックの系統選択設定
    /// </summary>
    [FlagsAttribute]
    public enum LINE_SELECT
    {
        /// <summary>なし</summary>
        NON = 0x00,

        /// <summary>系統１</summary>
        CH1 = 0x01,

        /// <summary>系統２</summary>
        CH2 = 0x02,

        /// <summary>系統３</summary>
        CH3 = 0x04,


        /// <summary>系統４</summary>
        CH4 = 0x08
    }
}
