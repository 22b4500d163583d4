/*
 * Records, for each slot, the card in the configuration and the card actually fitted.
 * SlotStatusInfoCollection reports whether any slot's two cards differ.
 */
using System.Collections.ObjectModel;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.NetworkConfig
{
    /// <summary>
    /// スロット一つ分の設定カードと実装カード
    /// </summary>
    public class SlotStatusInfo
    {
        public SlotStatusInfo(PhysicalNo nPhysicalNo, LANVEMEXCard nConfigCard, LANVEMEXCard nLiveCard)
        {
            PhysicalNo = nPhysicalNo;
            ConfigCard = nConfigCard;
            LiveCard = nLiveCard;
        }

        public PhysicalNo PhysicalNo { get; private set; }
        public LANVEMEXCard ConfigCard { get; private set; }
        public LANVEMEXCard LiveCard { get; private set; }
    }

    public class SlotStatusInfoCollection : ObservableCollection<SlotStatusInfo>
    {
        /// <summary>
        /// 設定と実装が異なるスロットがあるか
        /// </summary>
        public bool HasDiffernce
        {
            get
            {
                foreach (SlotStatusInfo ssi in this)
                {
                    // Stops at the first mismatch, so one mismatched slot is enough to report a
                    // difference; an empty collection returns false.
                    if (ssi.ConfigCard != ssi.LiveCard) return true;
                }
                return false;
            }
        }
    }
}
