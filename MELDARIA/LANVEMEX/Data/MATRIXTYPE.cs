namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// マトリックス選択種類
    /// </summary>
	public enum MATRIXTYPE
	{
	    /// <summary>InputMatrix</summary>
		Input = 0,
		
		/// <summary>OutputMatrix</summary>
		Output = 1
	}
}
