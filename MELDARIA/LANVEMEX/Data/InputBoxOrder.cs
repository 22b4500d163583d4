namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 入力ブロック図順
    /// </summary>
    /// <remarks>数値の順にブロックが並んでいます</remarks>
    public enum InputBoxOrder
    {
        /// <summary>モジュールにアサインされたCobraNetチャンネル（Out）</summary>
        IN_CONNECTOR = 0,

        /// <summary>トリム</summary>
        IN_TRIM = 1,

        /// <summary>フィルタ</summary>
        IN_FILTER = 2,

        /// <summary>C/L</summary>
        IN_COMP = 3,

        /// <summary>AutoMix</summary>
        IN_AUTOMIX = 4,

        /// <summary>入力レベルメーター</summary>
        IN_METER = 5,

        /// <summary>入力フェーダー</summary>
        IN_FADER = 6
    }
}
