namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// IOCard:CC 機能指定
    /// </summary>
	public enum CCFunction
	{
	    /// <summary>なし</summary>
		None = 0,

		/// <summary>メモリ</summary>
		IF_Memory,

		/// <summary>ボリューム(Up)</summary>
		IF_VolumeUp,

		/// <summary>ボリューム(Down)</summary>
		IF_VolumeDown,

		/// <summary>チャンネルON/OFF</summary>
		IF_ChannelOnOff,
		
		/// <summary>モジュールコントロール</summary>
		IF_ModuleCtrl,

		/// <summary>ＬＥＤコントロール</summary>
		IF_LEDCtrl,

		/// <summary>常時開放</summary>
		OF_Break,
		
		/// <summary>短絡</summary>
		OF_Make,

		/// <summary>メモリ</summary>
		OF_Memory,
		
		/// <summary>チャンネルON/OFF</summary>
		OF_ChannelOnOff,

		/// <summary>モジュールコントロール</summary>
		OF_ModuleCtrl,

		/// <summary>ＬＥＤコントロール</summary>
		OF_LEDCtrl,

        /// <summary>スルーアウト</summary>
        OF_ThroughOut,

		/// <summary>コンソール切り替え</summary>
		OF_ConsoleSwitch,

		/// <summary>エラーステータス</summary>
		OF_ErrorStatus,
		// Members other files name; this version has no member of the same meaning.
		AUXDCARD,
	}
}
