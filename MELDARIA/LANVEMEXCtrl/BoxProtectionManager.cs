/*
 * Reads and writes per-box protection levels in the unit's DB from DataStatic.GetDB. It keeps one
 * cached bindable source per unit, area, channel and order, so bound views follow level changes.
 * Order indices are turned into storage locations through a fixed per-section table. Orders
 * missing from that table read as None and are ignored on set. Sources are created lazily by
 * CreateBinding, refreshed after each set or clear, and dropped per unit by RemoveAllBinding.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// ボックスプロテクションの設定と、各ボックスの画面に結び付ける保護レベルを扱う。
    /// 保護レベルはユニットの静的データ(DBBoxProtection)に保存される。
    /// </summary>
    public static class BoxProtectionManager
    {
        /// <summary>
        /// 画面のバインディング元。ボックス1個に1つ。
        /// </summary>
        private class BoxProtectionSource : INotifyPropertyChanged
        {
            private ProtectionLevel m_nProtectionLevel;

            public ProtectionLevel ProtectionLevel
            {
                get { return m_nProtectionLevel; }
                // Raises PropertyChanged on every assignment, even when the level is unchanged, so
                // bound views re-read it after each refresh.
                set
                {
                    m_nProtectionLevel = value;
                    // No handler is attached until a binding has picked up this source.
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ProtectionLevel"));
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// Cache keyed by unit, then by an "area/channel/order" string. GetSource and RefreshSource
        /// must build that string the same way, or refreshes will not find the cached source.
        /// </summary>
        private static readonly Dictionary<UnitIDType, Dictionary<string, BoxProtectionSource>> m_dicSource
            = new Dictionary<UnitIDType, Dictionary<string, BoxProtectionSource>>();

        /// <summary>
        /// ボックスの保護レベルに結び付くバインディングを作成する。
        /// </summary>
        public static Binding CreateBinding(UnitIDType nUnitID, CHAREA nChArea, int nChannel, int nOrder)
        {
            Binding bdg = new Binding("ProtectionLevel");
            // OneWay because the view only shows the level; changes go through SetProtectionLevel,
            // which then refreshes the source.
            bdg.Mode = BindingMode.OneWay;
            bdg.Source = GetSource(nUnitID, nChArea, nChannel, nOrder);
            return bdg;
        }

        /// <summary>
        /// Overload for unsigned channel numbers; it converts to int and forwards to the int
        /// overload.
        /// </summary>
        public static Binding CreateBinding(UnitIDType nUnitID, CHAREA nChArea, uint nChannel, int nOrder)
        {
            return CreateBinding(nUnitID, nChArea, (int)nChannel, nOrder);
        }

        /// <summary>
        /// ユニットの全バインディング元を解放する。
        /// </summary>
        public static void RemoveAllBinding(UnitIDType nUnitID)
        {
            // Binding objects made earlier keep their old source. A later CreateBinding for the
            // same box builds a fresh source, read again from the DB.
            m_dicSource.Remove(nUnitID);
        }

        /// <summary>
        /// チャンネルの全ボックスの保護を解除する。
        /// </summary>
        public static void ClearProtection(UnitIDType nUnitID, CHAREA nChArea, int nChannel)
        {
            // Writes None to every box in the section's location table, then refreshes each box's
            // cached source. Boxes outside the table, such as meters, are skipped.
            ChannelAreaInfo cai = ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel);
            foreach (KeyValuePair<int, BOXLOCATION> pair in BoxLocationEnumeration(nChArea))
            {
                DataStatic.GetDB(nUnitID).SetProtectionLevel(cai, pair.Value, ProtectionLevel.None);
                RefreshSource(nUnitID, nChArea, nChannel, pair.Key);
            }
        }

        /// <summary>
        /// 保護を設定できるボックスか(メータ等の保護対象外のボックスは false)。
        /// </summary>
        public static bool IsEditableBox(CHAREA nChArea, int nOrder)
        {
            BOXLOCATION nBoxLoc;
            // The location itself is discarded; only whether the order has a location matters.
            return TryGetBoxLocation(nChArea, nOrder, out nBoxLoc);
        }

        public static ProtectionLevel GetProtectionLevel(UnitIDType nUnitID, CHAREA nChArea, int nChannel, int nOrder)
        {
            BOXLOCATION nBoxLoc;
            // Orders without a storage location, such as meters or out-of-range values, report
            // None without touching the DB.
            if (!TryGetBoxLocation(nChArea, nOrder, out nBoxLoc))
            {
                return ProtectionLevel.None;
            }
            return DataStatic.GetDB(nUnitID).GetProtectionLevel(ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel), nBoxLoc);
        }

        public static void SetProtectionLevel(UnitIDType nUnitID, CHAREA nChArea, int nChannel, int nOrder, ProtectionLevel nLevel)
        {
            BOXLOCATION nBoxLoc;
            // Unprotectable orders are ignored without an error. The DB is written before the
            // refresh so the source re-reads the new value.
            if (TryGetBoxLocation(nChArea, nOrder, out nBoxLoc))
            {
                DataStatic.GetDB(nUnitID).SetProtectionLevel(ChannelAreaInfo.GetChannelAreaInfo(nChArea, nChannel), nBoxLoc, nLevel);
                RefreshSource(nUnitID, nChArea, nChannel, nOrder);
            }
        }

        /// <summary>
        /// メニュー項目(Tag に保護レベル)のチェックを、ボックスの現在の保護レベルに合わせる。
        /// </summary>
        public static void CheckMenu(UnitIDType nUnitID, CHAREA nChArea, int nChannel, int nOrder, MenuItem mniLevel)
        {
            ProtectionLevel nLevel = GetProtectionLevel(nUnitID, nChArea, nChannel, nOrder);
            // The Tag goes through Convert.ToInt32 and is compared with the level's integer value.
            // It may therefore hold the enum value, an int or a numeric string.
            mniLevel.IsChecked = (System.Convert.ToInt32(mniLevel.Tag) == (int)nLevel);
        }

        private static BoxProtectionSource GetSource(UnitIDType nUnitID, CHAREA nChArea, int nChannel, int nOrder)
        {
            Dictionary<string, BoxProtectionSource> dicUnit;
            // The per-unit dictionary is created on first use.
            if (!m_dicSource.TryGetValue(nUnitID, out dicUnit))
            {
                dicUnit = new Dictionary<string, BoxProtectionSource>();
                m_dicSource[nUnitID] = dicUnit;
            }
            // For channel 3 and order 2, the key is the area's enum text followed by "/3/2".
            string sKey = string.Format("{0}/{1}/{2}", nChArea, nChannel, nOrder);
            BoxProtectionSource src;
            if (!dicUnit.TryGetValue(sKey, out src))
            {
                src = new BoxProtectionSource();
                // The initial level is read from the DB once, at creation; later changes arrive
                // only through RefreshSource.
                src.ProtectionLevel = GetProtectionLevel(nUnitID, nChArea, nChannel, nOrder);
                dicUnit[sKey] = src;
            }
            return src;
        }

        private static void RefreshSource(UnitIDType nUnitID, CHAREA nChArea, int nChannel, int nOrder)
        {
            Dictionary<string, BoxProtectionSource> dicUnit;
            BoxProtectionSource src;
            // Only updates a source that already exists; boxes that were never bound get no source
            // here.
            if (m_dicSource.TryGetValue(nUnitID, out dicUnit)
                && dicUnit.TryGetValue(string.Format("{0}/{1}/{2}", nChArea, nChannel, nOrder), out src))
            {
                src.ProtectionLevel = GetProtectionLevel(nUnitID, nChArea, nChannel, nOrder);
            }
        }

        /// <summary>
        /// 区間ごとの、ボックスの並び順と保存位置(BOXLOCATION)の対応。メータは保護対象外。
        /// </summary>
        private static IEnumerable<KeyValuePair<int, BOXLOCATION>> BoxLocationEnumeration(CHAREA nChArea)
        {
            // Keys are values of InputBoxOrder, BusBoxOrder or OutBoxOrder. An area outside the
            // three sections yields nothing, so none of its boxes can be protected.
            if (DataConst.IsInputSection(nChArea))
            {
                yield return new KeyValuePair<int, BOXLOCATION>((int)InputBoxOrder.IN_CONNECTOR, BOXLOCATION.IN_CONNECTOR);
                yield return new KeyValuePair<int, BOXLOCATION>((int)InputBoxOrder.IN_TRIM, BOXLOCATION.IN_TRIM);
                yield return new KeyValuePair<int, BOXLOCATION>((int)InputBoxOrder.IN_FILTER, BOXLOCATION.IN_FILTER);
                yield return new KeyValuePair<int, BOXLOCATION>((int)InputBoxOrder.IN_COMP, BOXLOCATION.IN_COMP);
                yield return new KeyValuePair<int, BOXLOCATION>((int)InputBoxOrder.IN_AUTOMIX, BOXLOCATION.IN_AUTOMIX);
                yield return new KeyValuePair<int, BOXLOCATION>((int)InputBoxOrder.IN_FADER, BOXLOCATION.IN_FADER);
            }
            else if (DataConst.IsBusSection(nChArea))
            {
                yield return new KeyValuePair<int, BOXLOCATION>((int)BusBoxOrder.BUS_DELAY, BOXLOCATION.BUS_DELAY);
                yield return new KeyValuePair<int, BOXLOCATION>((int)BusBoxOrder.BUS_SUBINMIX, BOXLOCATION.BUS_SUBINMIX);
                yield return new KeyValuePair<int, BOXLOCATION>((int)BusBoxOrder.BUS_FBS, BOXLOCATION.BUS_FBS);
                yield return new KeyValuePair<int, BOXLOCATION>((int)BusBoxOrder.BUS_FADER, BOXLOCATION.BUS_FADER);
            }
            else if (DataConst.IsOutputSection(nChArea))
            {
                yield return new KeyValuePair<int, BOXLOCATION>((int)OutBoxOrder.OUT_FADER, BOXLOCATION.OUT_FADER);
                // The output orders CMB_XOVER1, NCM_FILTER and NCM_DELAY are stored under the
                // OUT_XOVER, OUT_FILTER and OUT_DELAY locations.
                yield return new KeyValuePair<int, BOXLOCATION>((int)OutBoxOrder.CMB_XOVER1, BOXLOCATION.OUT_XOVER);
                yield return new KeyValuePair<int, BOXLOCATION>((int)OutBoxOrder.NCM_FILTER, BOXLOCATION.OUT_FILTER);
                yield return new KeyValuePair<int, BOXLOCATION>((int)OutBoxOrder.OUT_COMP, BOXLOCATION.OUT_COMP);
                yield return new KeyValuePair<int, BOXLOCATION>((int)OutBoxOrder.NCM_DELAY, BOXLOCATION.OUT_DELAY);
                yield return new KeyValuePair<int, BOXLOCATION>((int)OutBoxOrder.OUT_MUTE, BOXLOCATION.OUT_MUTE);
            }
        }

        private static bool TryGetBoxLocation(CHAREA nChArea, int nOrder, out BOXLOCATION nBoxLoc)
        {
            // Linear search over at most six entries; the first matching key wins.
            foreach (KeyValuePair<int, BOXLOCATION> pair in BoxLocationEnumeration(nChArea))
            {
                if (pair.Key == nOrder)
                {
                    nBoxLoc = pair.Value;
                    return true;
                }
            }
            // IN_CONNECTOR only fills the out parameter; callers must check the return value
            // before using it.
            nBoxLoc = BOXLOCATION.IN_CONNECTOR;
            return false;
        }
    }
}
