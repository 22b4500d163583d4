/*
 * Flattens the stored combination entries into list rows and folds them back again. Attach adds
 * one master row per entry, followed by a plain row for each further physical channel.
 * CalcCombination applies a chosen level to one row and shows an error box when the row refuses
 * it. GetResult rebuilds entries from the master rows only.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    public class XoverCombCollection : ObservableCollection<XoverCombInfo>
    {
        public XoverCombCollection(UnitConfigParam ucp)
        {
            ContructXoverCombInfo(ucp);
        }

        private void ContructXoverCombInfo(UnitConfigParam ucp)
        {
            this.Clear();
            Attach(ucp);
        }

        private void Attach(UnitConfigParam ucp)
        {
            foreach (var kvpXoverCombInfo in ucp.XoverCombInfo)
            {
                // The master row's ceiling comes from the parameters, given the entry and the
                // current signal layout number. Rows start at level 0, not at the stored
                // CombinationNum.
                XoverCombInfo xci = new XoverCombInfo(kvpXoverCombInfo.Value.Channel,
                                                       kvpXoverCombInfo.Value.PhysicalNum,
                                                       kvpXoverCombInfo.Value.ChOffset,
                                                       ucp.GetMaxAvailableCombinationNum(kvpXoverCombInfo.Value, ucp.SignalLayoutNum));

                this.Add(xci);

                // Example: an entry at channel 5 with PhysicalNum 3 yields rows 5 (master), 6 and
                // 7. A PhysicalNum of 1 or less yields only the master row.
                for (int i = 1; i < kvpXoverCombInfo.Value.PhysicalNum; i++)
                {
                    xci = new XoverCombInfo(kvpXoverCombInfo.Value.Channel + i);
                    this.Add(xci);
                }
            }
        }

        public void CalcCombination(int nSelectedIndex, int nLevel,int nDefaultValue)
        {
            // SetCombination leaves the level unchanged when it refuses. The level is then set
            // explicitly to nDefaultValue, which raises PropertyChanged for CombinationNum.
            if (this[nSelectedIndex].SetCombination(nLevel) == false)
            {
                int nMessageNo = MessageBoxEx.ShowCommonErrorMessageBox(
                    MELDARIA.LANVEMEXUnitConfig.Properties.Resources.XOVER_MESSAGE1,
                    MELDARIA.LANVEMEXUnitConfig.Properties.Resources.XOVER_MESSAGE2,
                    ControlType.OK, IconType.ERROR);
                this[nSelectedIndex].CombinationNum = nDefaultValue;
            }
        }

        public Dictionary<int, XoverCombination> GetResult(XoverCombination xoverComb)
        {
            Dictionary<int, XoverCombination> xcm = new Dictionary<int, XoverCombination>();
            foreach (var xci in this)
            {
                // Plain rows carry no settings and are skipped, and the limit fields of every
                // entry are copied from the single template.
                if (xci.IsMaster == true)
                {
                    XoverCombination xc = new XoverCombination(xci.Channel, xci.PhyNum, xci.ChOffset);
                    xc.CombinationNum = xci.CombinationNum;
                    xc.UsedChLimit = xoverComb.UsedChLimit;
                    xc.LimitEmptyCh = xoverComb.LimitEmptyCh;
                    xc.AvailableCombinationNum = xoverComb.AvailableCombinationNum;
                    xc.EmptyChNum = xoverComb.EmptyChNum;
                    xc.NecessaryChNum = xoverComb.NecessaryChNum;

                    // Add throws if two master rows share a channel.
                    xcm.Add(xci.Channel, xc);
                }
            }
            return xcm;
        }

    }

}
