namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// ブロック図順
    /// </summary>
    /// <remarks>数値の順にブロックが並んでいます</remarks>
    public enum BOXORDERTYPE
    {
        /// <summary>なし</summary>
        NONE = 0,

        /// <summary>モジュールにアサインされたCobraNetチャンネル（Out）</summary>
        IN_CONNECTOR,

        /// <summary>トリム</summary>
        IN_TRIM,

        /// <summary>フィルタ</summary>
        IN_FILTER,

        /// <summary>C/L</summary>
        IN_COMP,

        /// <summary>AutoMix</summary>
        IN_AUTOMIX,

        /// <summary>入力レベルメータ</summary>
        IN_METER,

        /// <summary>入力フェーダー</summary>
        IN_FADER,

        /// <summary>BUSディレイ</summary>
        BUS_DELAY,

        /// <summary>Sub入力ミキサ</summary>
        BUS_SUBINMIX,

        /// <summary>Feed Back Suppress</summary>
        BUS_FBS,

        /// <summary>配線前メータ</summary>
        BUS_PFMETER,

        /// <summary>スレーブバスフェーダー</summary>
        BUS_FADER,

        /// <summary>配線後メータ</summary>
        BUS_AFMETER,

        /// <summary>出力フェーダー</summary>
        OUT_FADER,

        /// <summary>出力レベルメータ</summary>
        OUT_METER,

        /// <summary>インプットクロスオーバー</summary>
        OUT_XOVER,

        /// <summary>出力フィルタ</summary>
        OUT_FILTER,

        /// <summary>コンプレッサ</summary>
        OUT_COMP,

        /// <summary>サンプリング数指定ディレイ</summary>
        OUT_DELAY,

        /// <summary>ミュートスイッチ</summary>
        OUT_MUTE,

        /// <summary>トーンジェネレータ、OSCメーター</summary>
        TG_METER,
        // Members other files name; this version has no member of the same meaning.
        METER,
    }
}
