using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// One row of the EQ table: an EQ point of the channel.
    /// </summary>
    public class EQTableInfo
    {
        public EQTableInfo(EQPointObj eqPoint)
        {
            EQPoint = eqPoint;
        }

        public EQPointObj EQPoint { get; private set; }
    }
}
