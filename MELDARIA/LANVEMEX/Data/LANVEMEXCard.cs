namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 定義する LANVEMEX カード
    /// </summary>
    public enum CardType
    {
        /// <summary>無効</summary>
        None,

        /// <summary>オーディオ入力</summary>
        AudioIn,

        /// <summary>オーディオ出力</summary>
        AudioOut,

        /// <summary>コントロール</summary>
        Control,

        /// <summary>ボリューム</summary>
        Volume,

        /// <summary>CobraNet入力</summary>
        CobraNetIn,

        /// <summary>CobraNet出力</summary>
        CobraNetOut,
        // Members other files name; this version has no member of the same meaning.
        EMIF,
        EMIF_2,
        EMIF_OPM,
        EMIF_OPM_2,
    }

    /// <summary>
    /// DBスロット定義と一致が必要なデバイス指定
    /// </summary>
    public enum LANVEMEXCard
    {
        /// <summary>未選択（スロット非実装）</summary>
        [LabeledEnum("Blank")]
        Blank = 0,

        /// <summary>入力ポート（DAC付き4chx2）</summary>
        [LabeledEnum("D-2000AD1")]
        D_2000_AD1 = 1,

        /// <summary>チャンネル修正（入力）</summary>
        [LabeledEnum("D-921")]
        D_921 = 2,

        /// <summary>マイクロフォンゲイン</summary>
        [LabeledEnum("D-922")]
        D_922 = 3,

        /// <summary>Automix（総合ゲイン可変）</summary>
        [LabeledEnum("D-923AE")]
        D_923AE = 4,

        /// <summary>コンタクト</summary>
        [LabeledEnum("D-936R")]
        D_936R = 5,

        /// <summary>パワーサプライ</summary>
        [LabeledEnum("D-937SP")]
        D_937SP = 6,

        /// <summary>出力ポート（セレクタ付切替）</summary>
        [LabeledEnum("D-2000DA1")]
        D_2000_DA1 = 7,

        /// <summary>チャンネル修正（出力）</summary>
        [LabeledEnum("D-971")]
        D_971 = 8,

        /// <summary>総合ゲイン（可変）</summary>
        [LabeledEnum("D-972AE")]
        D_972AE = 9,

        /// <summary>パワーサプライ</summary>
        [LabeledEnum("D-961SP")]
        D_961SP = 10,

        /// <summary>4系統音声VU計</summary>
        [LabeledEnum("D-981")]
        D_981 = 11,

        /// <summary>LED</summary>
        [LabeledEnum("D-983")]
        D_983 = 12,

        /// <summary>コントロール</summary>
        [LabeledEnum("D-984VC")]
        D_984VC = 13,

        /// <summary>CobraNet</summary>
        [LabeledEnum("D-2012C")]
        D_2012C = 14,

        /// <summary>CobraNet入力ポート</summary>
        [LabeledEnum("CobraNetIn")]
        CobraNetIn = 15,

        /// <summary>CobraNet出力ポート</summary>
        [LabeledEnum("CobraNetOut")]
        CobraNetOut = 16,
        // Members other files name; this version has no member of the same meaning.
        AM936,
        CFL48,
        CFX96,
    }
}
