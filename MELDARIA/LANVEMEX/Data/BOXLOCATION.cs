namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// InsertAudioBoxID に指定する値
    /// </summary>
    public enum BOXLOCATION
    {
        /// <summary>モジュールにアサインされたCobraNetチャンネル（Out）</summary>
        [LabeledEnum("Module")]
        IN_CONNECTOR = 0,

        /// <summary>トリム</summary>
        [LabeledEnum("Trim")]
        IN_TRIM = 1,

        /// <summary>フィルタ</summary>
        [LabeledEnum("Filter")]
        IN_FILTER = 2,

        /// <summary>C/L</summary>
        [LabeledEnum("C/L")]
        IN_COMP = 3,

        /// <summary>AutoMix</summary>
        [LabeledEnum("Automix")]
        IN_AUTOMIX = 4,

        /// <summary>入力フェーダー</summary>
        [LabeledEnum("Fader")]
        IN_FADER = 5,

        /// <summary>BUSディレイ</summary>
        [LabeledEnum("Delay")]
        BUS_DELAY = 6,

        /// <summary>Sub入力ミキサ</summary>
        [LabeledEnum("Sub In Mix")]
        BUS_SUBINMIX = 7,

        /// <summary>Feed Back Suppress</summary>
        [LabeledEnum("FBS")]
        BUS_FBS = 8,

        /// <summary>スレーブバスフェーダー</summary>
        [LabeledEnum("Fader")]
        BUS_FADER = 9,

        /// <summary>出力フェーダー</summary>
        [LabeledEnum("Fader")]
        OUT_FADER = 10,

        /// <summary>インプットクロスオーバー</summary>
        [LabeledEnum("Xover")]
        OUT_XOVER = 11,

        /// <summary>出力フィルタ</summary>
        [LabeledEnum("Filter")]
        OUT_FILTER = 12,

        /// <summary>コンプレッサ</summary>
        [LabeledEnum("Comp")]
        OUT_COMP = 13,

        /// <summary>サンプリング数指定ディレイ</summary>
        [LabeledEnum("Delay")]
        OUT_DELAY = 14,

        /// <summary>ミュートスイッチ</summary>
        [LabeledEnum("Mute")]
        OUT_MUTE = 15
    }
}
