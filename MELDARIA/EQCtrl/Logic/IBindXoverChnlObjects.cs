/*
 * Declares how a list of XoverChnlObj items is handed over for binding.
 */
using MELDARIA.LANVEMEX.Data;
using System.Collections.Generic;
namespace MELDARIA.EQCtrl.Logic
{
    public interface IBindXoverChnlObjects
    {
        void BindObjects(List<XoverChnlObj> objects);
    }
}
