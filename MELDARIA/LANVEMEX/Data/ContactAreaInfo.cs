/*
 * Provides fixed, shared descriptors for the contact closure pins of slots 7 and 8, one per area
 * and pin, keyed by a packed integer. The static constructor registers input pins for the input
 * areas and output pins for the output areas, using DataConst's pin enumerations. Lookups by area
 * and pin, or by slot and direction, go through the same key and fall back to a single no-assign
 * instance. Helper methods convert between slot numbers and contact areas, and the enumerators
 * walk the registered descriptors.
 */
using System;
using System.Collections.Generic;

namespace MELDARIA.LANVEMEX.Data
{
    public class ContactAreaInfo
    {
        #region インスタンス変数

        /// <summary>
        /// Returned for every lookup that misses, so GetContactAreaInfo never returns null; its
        /// area is None and its pin 0.
        /// </summary>
        private static readonly ContactAreaInfo caiNoAssign;

        private static readonly Dictionary<int, ContactAreaInfo> dicContactAreaInfo;
        #endregion インスタンス変数

        #region スタティックコンストラクタ
        static ContactAreaInfo()
        {
            caiNoAssign = new ContactAreaInfo(CONTACTAREA.None, 0);
            dicContactAreaInfo = new Dictionary<int, ContactAreaInfo>();

            Action<CONTACTAREA> registerPins = (nContactArea) =>
                {
                    bool bIsOutput = IsOutputContactArea(nContactArea);
                    foreach (int nPinPos in bIsOutput ?
                        DataConst.ContactClosureOutputChannelEnumeration() : DataConst.ContactClosureInputChannelEnumeration())
                    {
                        // The area goes in the upper 16 bits and the pin in the lower: an area
                        // that converts to 2 with pin 3 gives 2 * 65536 + 3 = 131075. Keys stay
                        // distinct only while pins are below 65536.
                        var nKey = (Convert.ToInt32(nContactArea) << 16) | nPinPos;
                        dicContactAreaInfo[nKey] = new ContactAreaInfo(nContactArea,
                            nPinPos);
                    }
                };

            // Only these four areas are registered; any other area, including None, resolves to
            // the no-assign instance.
            registerPins(CONTACTAREA.Input_Slot7);
            registerPins(CONTACTAREA.Input_Slot8);
            registerPins(CONTACTAREA.Output_Slot7);
            registerPins(CONTACTAREA.Output_Slot8);
        }
        #endregion スタティックコンストラクタ

        #region コンストラクタ
        /// <summary>
        /// Private, so all instances come from the static constructor and a given area and pin
        /// always map to the same object.
        /// </summary>
        private ContactAreaInfo(CONTACTAREA nContactArea, int nPinPosition)
        {
            ContactArea = nContactArea;
            PinPos = nPinPosition;
        }
        #endregion コンストラクタ

        #region プロパティ
        public CONTACTAREA ContactArea
        {
            get;
            private set;
        }

        /// <summary>
        /// Derived on each read from the area: slot 7 or 8, or NoAssign for any other area.
        /// </summary>
        public PhysicalNo PhysicalNo
        {
            get
            {
                return GetPhysicalNo(ContactArea);
            }
        }

        public bool IsOutput
        {
            get
            {
                return IsOutputContactArea(ContactArea);
            }
        }

        public int PinPos
        {
            get;
            private set;
        }
        #endregion プロパティ
        #region インスタンスメソッド
        public static ContactAreaInfo GetContactAreaInfo(CONTACTAREA nContactArea, int nPinPos)
        {
            // Builds the key exactly as the static constructor does; a different packing would
            // miss every registered pin.
            var nKey = (Convert.ToInt32(nContactArea) << 16) | nPinPos;
            if (dicContactAreaInfo.ContainsKey(nKey))
            {
                return dicContactAreaInfo[nKey];
            }
            return caiNoAssign;
        }

        /// <summary>
        /// Converts slot and direction to an area first; a slot other than 7 or 8 gives None and
        /// therefore the no-assign instance.
        /// </summary>
        public static ContactAreaInfo GetContactAreaInfo(PhysicalNo nPhysicalNo, bool bOutput, int nPinPos)
        {
            var nContactArea = GetCONTACTAREA(nPhysicalNo, bOutput);
            return GetContactAreaInfo(nContactArea, nPinPos);
        }

        public static CONTACTAREA GetCONTACTAREA(PhysicalNo nPhysicalNo, bool bOutput)
        {
            // Input slots 7 and 8 map to the input areas and output slots to the output areas;
            // every other slot falls through to None.
            if (bOutput == false)
            {
                switch (nPhysicalNo)
                {
                    case PhysicalNo.Slot7:
                        return CONTACTAREA.Input_Slot7;
                    case PhysicalNo.Slot8:
                        return CONTACTAREA.Input_Slot8;
                    default:
                        break;
                }
            }
            else
            {
                switch (nPhysicalNo)
                {
                    case PhysicalNo.Slot7:
                        return CONTACTAREA.Output_Slot7;
                    case PhysicalNo.Slot8:
                        return CONTACTAREA.Output_Slot8;
                }
            }
            return CONTACTAREA.None;
        }

        public static PhysicalNo GetPhysicalNo(CONTACTAREA nContactArea)
        {
            if (nContactArea == CONTACTAREA.Input_Slot7 ||
                nContactArea == CONTACTAREA.Output_Slot7)
            {
                return PhysicalNo.Slot7;
            }
            else if (nContactArea == CONTACTAREA.Input_Slot8 ||
                nContactArea == CONTACTAREA.Output_Slot8)
            {
                return PhysicalNo.Slot8;
            }
            return PhysicalNo.NoAssign;
        }

        public static bool IsOutputContactArea(CONTACTAREA nContactArea)
        {
            if (nContactArea == CONTACTAREA.Output_Slot7 ||
                nContactArea == CONTACTAREA.Output_Slot8)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// These iterators run lazily, each time they are enumerated, and yield in the dictionary's
        /// enumeration order, not sorted by area or pin.
        /// </summary>
        public static IEnumerable<ContactAreaInfo> ContactAreaInfoEnumeration()
        {
            foreach (var cai in dicContactAreaInfo.Values)
            {
                yield return cai;
            }
        }

        public static IEnumerable<ContactAreaInfo> ContactAreaInfoEnumeration(CONTACTAREA nContactArea)
        {
            foreach (var cai in dicContactAreaInfo.Values)
            {
                if (cai.ContactArea == nContactArea)
                {
                    yield return cai;
                }
            }
        }

        /// <summary>
        /// A null predicate throws only once the sequence is first enumerated.
        /// </summary>
        public static IEnumerable<ContactAreaInfo> ContactAreaInfoEnumeration(Predicate<ContactAreaInfo> match)
        {
            foreach (var cai in dicContactAreaInfo.Values)
            {
                if (match(cai))
                {
                    yield return cai;
                }
            }
        }
        #endregion インスタンスメソッド
    }
}
