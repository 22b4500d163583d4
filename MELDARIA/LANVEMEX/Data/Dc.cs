namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Column names of the static tables.
    /// </summary>
    public static class Dc
    {
        public const string RID = "RID";
        public const string CONSOLEUNITID = "CONSOLEUNITID";
        public const string INITIALFADERLAYER = "INITIALFADERLAYER";
    }
}
