/*
 * Builds one status object per row of the compressor status table for a unit and lets callers find
 * the one for a given channel area and channel. The constructor reads RID, CHAREA and CH from each
 * row and resolves the shared channel area info, and QueryCompRDStatusObj searches linearly.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows.Controls;
using System.Collections.Generic;
using MELDARIA.WPFHelper;
namespace MELDARIA.LANVEMEX.Data
{
    public class CompRDStatusObjCollection : ObservableCollection<CompRDStatusObj>
    {
        public CompRDStatusObjCollection(UnitIDType nUnitID, DataDynamic dbDynamic)
        {
            var dic = new Dictionary<string, object>();
            dic["CHAREA"] = 0;
            dic["CH"] = 0;
            // No filter is passed, so every row of the table becomes an item; a null table leaves
            // the collection empty.
            var dtbl = dbDynamic.GetSelectedValues(CompRDStatusObj.TableName, dic, null);
            if (dtbl != null)
            {
                foreach (object obj in dtbl.Rows)
                {
                    if (obj is DataRow)
                    {
                        var dr = (DataRow)obj;
                        var nRID = Convert.ToInt32(dr["RID"]);
                        var nChArea = (CHAREA)(Convert.ToInt32(
                            dr["CHAREA"]));
                        var nChannel = Convert.ToInt32(dr["CH"]);
                        this.Add(new CompRDStatusObj(nUnitID, nRID, 
                            ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel)));
                    }
                }
            }
        }

        /// <summary>
        /// コレクションからコンプレッサー・レベラーオブジェクトを抽出
        /// </summary>
        public CompRDStatusObj QueryCompRDStatusObj(CHAREA nChArea, int nChannel)
        {
            // Returns the first item that matches both area and channel, or null when none
            // matches.
            foreach (CompRDStatusObj item in this)
            {
                if (item.ChannelAreaInfo.ChArea == nChArea && item.ChannelAreaInfo.Channel == nChannel)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
