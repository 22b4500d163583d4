/*
 * Maps a box's position on a flow, given as a channel area and an order index, to its
 * BOXORDERTYPE. It offsets the order from the first type of the area's section (input, bus or
 * output). BoxOrderTypeEnumeration walks order indices from 0 up to the flow's maximum from
 * DataConst and converts each one through GetBoxOrderType. Any index past the section's last type
 * comes back as NONE.
 */
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// フロー上のボックス位置(チャンネル領域と並び順)からボックス種別を求める。
    /// </summary>
    public static class TargetBoxSearchManager
    {
        /// <summary>
        /// フロー種別のボックスを並び順に列挙する。
        /// </summary>
        public static IEnumerable<BOXORDERTYPE> BoxOrderTypeEnumeration(CHAREA nChArea, FlowPanelType nTypeFlow)
        {
            int nMax = DataConst.GetBoxButtonOrderMax(nTypeFlow);
            for (int nOrder = 0; nOrder < nMax; nOrder++)
            {
                yield return GetBoxOrderType(nChArea, nOrder);
            }
        }

        /// <summary>
        /// チャンネル領域と並び順のボックス種別。区間ごとの並びは InputBoxOrder, BusBoxOrder, OutBoxOrder と同じ。
        /// </summary>
        public static BOXORDERTYPE GetBoxOrderType(CHAREA nChArea, int nOrder)
        {
            BOXORDERTYPE nFirst;
            BOXORDERTYPE nLast;
            if (DataConst.IsInputSection(nChArea))
            {
                nFirst = BOXORDERTYPE.IN_CONNECTOR;
                nLast = BOXORDERTYPE.IN_FADER;
            }
            else if (DataConst.IsBusSection(nChArea))
            {
                nFirst = BOXORDERTYPE.BUS_DELAY;
                nLast = BOXORDERTYPE.BUS_AFMETER;
            }
            else if (DataConst.IsOutputSection(nChArea))
            {
                nFirst = BOXORDERTYPE.OUT_FADER;
                nLast = BOXORDERTYPE.TG_METER;
            }
            else
            {
                return BOXORDERTYPE.NONE;
            }

            // Assumes each section's BOXORDERTYPE members are contiguous from nFirst to nLast. For
            // example, order 0 in an input area gives IN_CONNECTOR, and any order whose offset
            // passes IN_FADER gives NONE.
            if (nOrder < 0 || (int)nFirst + nOrder > (int)nLast)
            {
                return BOXORDERTYPE.NONE;
            }
            return (BOXORDERTYPE)((int)nFirst + nOrder);
        }

        /// <summary>
        /// メータのボックスか。
        /// </summary>
        public static bool IsMeter(CHAREA nChArea, int nOrder)
        {
            // Meter status comes from DataConst.GetMeterBoxType, not from the order-to-type
            // mapping above.
            return DataConst.GetMeterBoxType(nChArea, nOrder) != BOXTYPE.NONE;
        }
    }
}
