namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// Column names of the crossover gain/delay table (DBXoverGainDelay) for delay and polarity.
    /// </summary>
    public static class TableOutParam
    {
        public const string DELAY = "DELAY";
        public const string DELAYON = "DELAYON";
        public const string POLARITY = "POLARITY";
    }
}
