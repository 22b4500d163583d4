using System.Collections.Generic;
using System.Collections.ObjectModel;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.XoverCtrl
{
    /// <summary>
    /// Rows of the crossover table: for each channel its high-pass, low-pass and gain handles, in
    /// the order XoverChnl places them.
    /// </summary>
    public class XoverTableInfoCollection : ObservableCollection<XoverTableInfo>
    {
        public XoverTableInfoCollection(List<XoverChnlObj> lstEQChnlData)
        {
            foreach (XoverChnlObj xoverChnlObj in lstEQChnlData)
            {
                if (xoverChnlObj.HPFObject[0] != null)
                {
                    Add(new XoverTableInfo(xoverChnlObj.HPFObject[0], xoverChnlObj.HPFObject[1]));
                }
                if (xoverChnlObj.LPFObject[0] != null)
                {
                    Add(new XoverTableInfo(xoverChnlObj.LPFObject[0], xoverChnlObj.LPFObject[1]));
                }
                if (xoverChnlObj.Gain != null)
                {
                    Add(new XoverTableInfo(xoverChnlObj.Gain, null));
                }
            }
        }

        public void Detach()
        {
            Clear();
        }
    }
}
