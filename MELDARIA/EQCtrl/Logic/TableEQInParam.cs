namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// Column names of the EQ table (DBEQ) read when the crossover objects are built.
    /// </summary>
    public static class TableEQInParam
    {
        public const string EORDER = "EORDER";
    }
}
