/*
 * Keeps a channel response built from all added EQ points. It updates FqQuals as coefficients are
 * added or subtracted and rebuilds it on Recalc.
 */
namespace MELDARIA.EQCtrl.Logic
{
    public class TotalRespChnl : EQChnlObj
    {
        public TotalRespChnl(MELDARIA.LANVEMEX.Data.CHAREA nChArea, int nChannel) : base(nChArea, nChannel)
        {
        }

        /// <summary>
        /// Passing false for bCalcCoef sets FqQuals to null, after which AddCoef, SubCoef and
        /// Recalc do nothing. The point is stored either way.
        /// </summary>
        public void AddEQPoint(EQPointObj eqPoint, bool bCalcCoef)
        {
            if (FqQuals != null)
            {
                if (!bCalcCoef)
                {
                    FqQuals = null;
                }
                else if (eqPoint.ApplyCoef(FqQuals.Add))
                {
                    FqQuals.NotifyPropertyChanged();
                }
            }

            EQPointList.Add(eqPoint);
        }

        /// <summary>
        /// Notifies only when ApplyCoef reports a change; a null point is ignored.
        /// </summary>
        public override void AddCoef(EQPointObj eqPoint)
        {
            if (FqQuals == null)
            {
                return;
            }

            if (eqPoint != null)
            {
                if (eqPoint.ApplyCoef(FqQuals.Add))
                {
                    FqQuals.NotifyPropertyChanged();
                }
            }
        }

        public override void SubCoef(EQPointObj eqPoint)
        {
            if (FqQuals == null)
            {
                return;
            }

            if (eqPoint != null)
            {
                if (eqPoint.ApplyCoef(FqQuals.Sub))
                {
                    FqQuals.NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Clears FqQuals and adds every stored point's coefficients again, so the result does not
        /// depend on the earlier sequence of Add and Sub calls.
        /// </summary>
        public override void Recalc()
        {
            if (FqQuals == null)
            {
                return;
            }

            FqQuals.Clear();
            foreach (var eqPoint in EQPointList)    //全chのeqPoint.Add
            {
                eqPoint.ApplyCoef(FqQuals.Add);
            }

            FqQuals.NotifyPropertyChanged();
        }
    }
}
