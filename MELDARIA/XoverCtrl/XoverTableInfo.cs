using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.XoverCtrl
{
    /// <summary>
    /// One row of the crossover table: a handle of a channel with its one or two point objects.
    /// </summary>
    public class XoverTableInfo
    {
        public XoverTableInfo(EQPointObj eqPoint1, EQPointObj eqPoint2)
        {
            EQPoint1 = eqPoint1;
            EQPoint2 = eqPoint2;
        }

        public EQPointObj EQPoint1 { get; private set; }
        public EQPointObj EQPoint2 { get; private set; }
    }
}
