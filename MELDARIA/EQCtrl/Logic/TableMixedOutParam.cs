namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// Column names of the crossover gain/delay table (DBXoverGainDelay) for gain and polarity.
    /// </summary>
    public static class TableMixedOutParam
    {
        public const string GAIN = "GAIN";
        public const string POLARITY = "POLARITY";
    }
}
