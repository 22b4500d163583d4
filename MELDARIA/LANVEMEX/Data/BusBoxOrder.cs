namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// バスブロック図順
    /// </summary>
    /// <remarks>数値の順にブロックが並んでいます</remarks>
    public enum BusBoxOrder
    {
        /// <summary>BUSディレイ</summary>
        BUS_DELAY = 0,

        /// <summary>Sub入力ミキサ</summary>
        BUS_SUBINMIX = 1,

        /// <summary>Feed Back Suppress</summary>
        BUS_FBS = 2,

        /// <summary>配線前メータ</summary>
        BUS_PFMETER = 3,

        /// <summary>スレーブバスフェーダー</summary>
        BUS_FADER = 4,

        /// <summary>配線後メータ</summary>
        BUS_AFMETER = 5
    }
}
