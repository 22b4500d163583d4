using System.Collections.ObjectModel;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// Rows of the EQ table, one per EQ point of the channel, in the channel's order.
    /// </summary>
    public class EQTableInfoCollection : ObservableCollection<EQTableInfo>
    {
        public EQTableInfoCollection(EQChnlObj eqChnlData)
        {
            foreach (EQPointObj eqPoint in eqChnlData.EQPointList)
            {
                Add(new EQTableInfo(eqPoint));
            }
        }

        public void Detach()
        {
            Clear();
        }
    }
}
