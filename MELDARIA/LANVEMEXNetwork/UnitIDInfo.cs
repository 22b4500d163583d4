using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXNetwork
{
    /// <summary>
    /// One row of the unit list in SlotStatusDlg; the list shows UnitID.
    /// </summary>
    public class UnitIDInfo
    {
        public UnitIDInfo(UnitIDType nUnitID)
        {
            UnitID = nUnitID;
        }

        public UnitIDType UnitID { get; private set; }
    }
}
