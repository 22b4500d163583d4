using System.Collections.Generic;
using System.Collections.ObjectModel;

using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// モニタ設定の行情報コレクション: the unit's monitor inputs (the channels ChannelUseConfig
    /// puts in MonitorInput) or monitor outputs, in ucp.ChannelInfo order, each showing the unit
    /// that UnitConfigParam's monitor setting assigns to it.
    /// </summary>
    public class MonitorCfgCollection : ObservableCollection<MonitorCfgInfo>
    {
        public MonitorCfgCollection(UnitConfigParam ucp, bool bOutput)
        {
            Dictionary<UnitIDType, ChannelAttribute> dicCfg = bOutput ? ucp.OutputMonitorCfg : ucp.InputMonitorCfg;
            CHAREA nChArea = bOutput ? CHAREA.MonitorOutput : CHAREA.MonitorInput;

            int nChannel = 1;
            foreach (KeyValuePair<ChannelAttribute, ChannelInfo> kvp in ucp.ChannelInfo)
            {
                if (kvp.Value.ChArea == nChArea)
                {
                    int nSelectedID = 0;
                    foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
                    {
                        if (dicCfg.ContainsKey(nUnitID) && dicCfg[nUnitID] == kvp.Key)
                        {
                            nSelectedID = (int)nUnitID;
                            break;
                        }
                    }
                    this.Add(new MonitorCfgInfo(bOutput, kvp.Key, nChannel, kvp.Value.Name, nSelectedID, (int)ucp.UnitID));
                    nChannel++;
                }
            }
        }

        /// <summary>
        /// モニタ設定結果を取得: for every unit, the channel whose row selects it, or NoAssign.
        /// </summary>
        public Dictionary<UnitIDType, ChannelAttribute> GetResult()
        {
            Dictionary<UnitIDType, ChannelAttribute> rValue = new Dictionary<UnitIDType, ChannelAttribute>();
            foreach (UnitIDType nUnitID in DataConst.UnitIDEnumeration())
            {
                rValue[nUnitID] = ChannelAttribute.GetAttribute(PhysicalNo.NoAssign, 0);
                foreach (MonitorCfgInfo mci in this)
                {
                    if (mci.SelectedID == (int)nUnitID)
                    {
                        rValue[nUnitID] = mci.ChannelAttribute;
                        break;
                    }
                }
            }
            return rValue;
        }
    }
}
