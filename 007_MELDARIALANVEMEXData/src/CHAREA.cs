namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// CRID 内のエリア
    /// </summary>
	public enum CHAREA
	{
	    /// <summary>なし</summary>
		None = 0,

		/// <summary>入力ポート（オーディオ系）</summary>
		Input,

		/// <summary>出力ポート（オーディオ系）</summary>
		Output,

		/// <summary>CobraNet入力ポート</summary>
		COBRAInput,

		/// <summary>CobraNet出力ポート</summary>
		COBRAOutput,

		/// <summary>オーディオバス</summary>
		AudioBus,

		/// <summary>拡張入力バス</summary>
		ExtInBus,

		/// <summary>CobraNetBus</summary>
		CobraBus,

		/// <summary>モニタ入力</summary>
		MonitorInput,

		/// <summary>モニタ出力</summary>
		MonitorOutput,

		/// <summary>モニタ対象バス</summary>
		MonitorBus,

		/// <summary>CH-Sub</summary>
		CobraSubIn = 100,
		// Members other files name; this version has no member of the same meaning.
		AES_18_19,
		AES_20_21,
		AREA1_ANALOG,
		AREA2_ANALOG,
		AREA3_ADDITIONAL,
		AREA4_DIGITAL,
		AREA5_GATEWAYIN,
		AREA6_GATEWAYOUT,
		AREA7_COBRA,
		AREA8_TMCPOUT,
		AREA9_BFOUT,
		AUDIO_IN_ANALOG,
		AUDIO_OUT_ANALOG,
		BUSOUT,
		CH1,
		CH2,
		CH3,
		CH4,
		CH5,
		CH6,
		CH7,
		CHAREA_CONTROLLER,
		CHAREA_DIMMER,
		CHAREA_MATRIX_MINUS,
		CHAREA_MIX_MINUS,
		CHAREA_OUTPUT_MODULE,
		CH_BUS,
		EXT_IN_AES,
		EXT_IN_AES_EBU,
		EXT_IN_ANALOG,
		EXT_IN_SPDIF,
		Ext,
		GROUP,
		HPBus,
		INPUT_COBRANET,
		INPUT_CONSOLE,
		INPUT_FX,
		INPUT_INPUT,
		INPUT_LINE,
		INPUT_METER,
		INPUT_MIC,
		InDelay,
		LANVEMEX_DB_DTMF_INPUT,
		LANVEMEX_DB_DTMF_OUTPUT,
		LANVEMEX_DB_USER_CONTROL,
		LINE_IN,
		LINE_OUT,
		LPBus,
		MATRIX_OUT,
		MIC,
		MIXOUT_CASC,
		MIXOUT_MIX,
		MONITOR,
		OTHER_AUDIO_IN,
		OTHER_AUDIO_OUT,
		OUTMIX,
		OUTPUT_AMLEVEL,
		OUTPUT_COBRANET,
		OUTPUT_DIGITALGAIN,
		OUTPUT_FX,
		OUTPUT_LINE,
		OUTPUT_NEXTPGM,
		OUTPUT_POWERAMP,
		SUB_INPUT,
		SURROUND,
		Slot,
		SubBus,
		THROUGH,
		MONOAMIX,
	}
}
