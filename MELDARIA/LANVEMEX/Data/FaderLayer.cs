namespace MELDARIA.LANVEMEX.Data
{ 
    /// <summary>
    /// フェーダレイヤー種類
    /// </summary>
	public enum FaderLayer
	{
        /// <summary>LastLayer：現在の機能</summary>
		LastLayer = 0,
		
		/// <summary>Layer1</summary>
		Layer1,
		
		/// <summary>Layer2</summary>
		Layer2,
		
		/// <summary>Layer3</summary>
		Layer3,
		
		/// <summary>Layer4</summary>
		Layer4 
	}
}
