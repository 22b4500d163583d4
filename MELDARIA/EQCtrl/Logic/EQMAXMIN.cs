namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// Limits of a graph's vertical range and of its vertical step, one row per graph type.
    /// </summary>
    public struct EQMAXMIN
    {
        public double dMin;
        public double dMax;
        public double dStepMin;
        public double dStepMax;

        public EQMAXMIN(double min, double max, double stepMin, double stepMax)
        {
            dMin = min;
            dMax = max;
            dStepMin = stepMin;
            dStepMax = stepMax;
        }
    }
}
