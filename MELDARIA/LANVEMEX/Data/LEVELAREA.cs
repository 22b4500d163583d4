namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 入出力レベル表示の対象となるエリア
    /// </summary>
    public enum LEVELAREA
    {
        /// <summary>アサインなし</summary>
        None = 0,

        /// <summary>入力オーディオ</summary>
        AudioInput,

        /// <summary>CobraNetIn</summary>
        COBRAInput,

        /// <summary>AudioBus配線前</summary>
        AudioBusPreFader,

        /// <summary>拡張入力配線前</summary>
        ExtInBusPreFader,

        /// <summary>COBRABus配線前</summary>
        CobraNetBusPreFader,

        /// <summary>出力オーディオ</summary>
        AudioOutput,

        /// <summary>COBRAOut</summary>
        COBRAOutput,

        /// <summary>合計ゲイン（AUDIOOUT 出力セレクタの後）</summary>
        TotalGain,

        /// <summary>AudioBus配線後</summary>
        AudioBusPostFader,

        /// <summary>拡張入力配線後</summary>
        ExtInBusPostFader,

        /// <summary>COBRABus配線後</summary>
        CobraNetBusPostFader,

        /// <summary>収録用へモニター信号を割り当てる場合の入力信号となるバス。</summary>
        ConsoleMonitorBus,
    }
    
    /// <summary>
    /// レベルの表示対象として、PFL/AFLが選択できます。
    /// </summary>
    public enum LMPOS
	{
	    /// <summary>Pre Fader Listen</summary>
		PFL = 1,

		/// <summary>After Fader Listen</summary>
		AFL,

		/// <summary>AUDIOOUT ブロック後のトータルゲイン</summary>
		TGL
	}
}
