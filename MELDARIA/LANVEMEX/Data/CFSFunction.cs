namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// IOCard:CFS 機能指定
    /// </summary>
	public enum CFSFunction
	{
	    /// <summary>なし</summary>
		None = 0,

		/// <summary>メモリーチェンジ</summary>
		MemoryChange,

		/// <summary>メモリーストア</summary>
		MemoryStore,

		/// <summary>モジュールコントロール</summary>
		ModuleCtrl,

		/// <summary>ＬＥＤコントロール</summary>
		LEDCtrl,
	    
		/// <summary>フェーダーレイヤー</summary>
		FaderLayer,

		/// <summary>コンソールスイッチ</summary>
		ConsoleSwitch,

		/// <summary>キーロック</summary>
		KeyLock,
	    
		/// <summary>モニタークリア</summary>
		MonitorClear,

		/// <summary>外部制御機器切替</summary>
		ExternalControlSwitch,
		// Members other files name; this version has no member of the same meaning.
		FUNCTIONCLEAR,
		LocalPA_LED,
		ff_NITE,
		ff_Pass,
		ff_Plus,
		ff_Tlk,
	}
}
