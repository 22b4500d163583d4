namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// Column names of the EQ table (DBEQ) that set a crossover filter stage's coefficients.
    /// </summary>
    public static class TableCoefOutParam
    {
        public const string FILTERTYPE = "FILTERTYPE";
        public const string QINDEX = "QINDEX";
        public const string ALPHAINDEX = "ALPHAINDEX";
    }
}
