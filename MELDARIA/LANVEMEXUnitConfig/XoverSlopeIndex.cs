namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// XoverSlopeInfo のチェックボックスのインデックス。
    /// スロープの4つ(0～3)は XoverSlopeInfo.N_MAXSLOPENUM のループで使われるので先頭に置く。
    /// </summary>
    public enum MIDICHECKBOX
    {
        HPF12,
        HPF24,
        LPF12,
        LPF24,
        Template,
    }

    /// <summary>
    /// XoverSlopeInfo の有効/無効フラグのインデックス(MIDICHECKBOX と同じ並びにテンプレートボタンを加えたもの)。
    /// </summary>
    public enum MIDIENABLE
    {
        HPF12,
        HPF24,
        LPF12,
        LPF24,
        Template,
        TemplateBtn,
    }
}
