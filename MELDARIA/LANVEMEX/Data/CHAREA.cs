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
		INPUT_COBRANET,
		INPUT_CONSOLE,
		INPUT_LINE,
		INPUT_MIC,
		LANVEMEX_DB_DTMF_INPUT,
		LANVEMEX_DB_DTMF_OUTPUT,
		MATRIX_OUT,
		OUTMIX,
		OUTPUT_AMLEVEL,
		OUTPUT_COBRANET,
		OUTPUT_LINE,
		OUTPUT_POWERAMP,
		MONOAMIX,
	}
}
