/*
 * Shows one channel's name beside a combo box of channel attributes for that channel's area, and
 * reports the chosen attribute. Two static tables, filled per area by CreateTable, hold the
 * attributes and their display titles in matching order. The combo box binds to the title
 * collection, and SelectedItem maps the combo index back to the attribute at the same position.
 * CreateTable must run before any ChannelAssign is constructed, because the constructor looks up
 * the title table by the channel's area. Combo selection changes are re-raised as a bubbling
 * routed event, so a parent can handle all instances in one place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MELDARIA.LANVEMEX.Data;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.WPFHelper;
using System.Windows.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    public partial class ChannelAssign : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Attributes per area, shared by all instances; position i matches the title at position i
        /// in m_tblCAString for the same area.
        /// </summary>
        private static Dictionary<CHAREA, List<MELDARIA.LANVEMEX.Data.ChannelAttribute>> m_tblCAList = new Dictionary<CHAREA, List<ChannelAttribute>>();
        /// <summary>
        /// Controls bind to the collection present when they are built, so a later CreateTable,
        /// which stores new collections, reaches only controls built after it.
        /// </summary>
        private static Dictionary<CHAREA, ObservableCollection<string>> m_tblCAString = new Dictionary<CHAREA, ObservableCollection<string>>();
        public ChannelAssign(MELDARIA.LANVEMEX.Data.ChannelAttribute ca, ChannelInfo ci)
        {
            try
            {
                InitializeComponent();
                ChannelInfo = ci;
                m_lblTitle.Text = ci.Name;

                Binding oBindging = new Binding();
                // The dictionary indexer throws KeyNotFoundException if CreateTable has not yet
                // filled this area; the exception is logged and rethrown.
                oBindging.Source = m_tblCAString[ci.ChArea];
                m_cmbSelection.SetBinding(ComboBox.ItemsSourceProperty, oBindging);
                m_cmbSelection.SelectionChanged += new SelectionChangedEventHandler(m_cmbSelection_SelectionChanged);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }
        /// <summary>
        /// Bubble routing lets an ancestor element subscribe once for every ChannelAssign inside
        /// it.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ChannelAssign));

        private void m_cmbSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The control itself is the event source, so a handler can read SelectedItem from
                // it.
                this.RaiseEvent(new RoutedEventArgs(SelectionChangedEvent, this));
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        public MELDARIA.LANVEMEX.Data.ChannelAttribute SelectedItem
        {
            get
            {
                int nIndex = m_cmbSelection.SelectedIndex;
                if (nIndex == -1)
                {
                    return null;
                }
                // Valid because both tables were filled in one pass; for example, combo index 2
                // returns the third attribute stored for this area.
                return m_tblCAList[ChannelInfo.ChArea][nIndex];
            }
            set
            {
                // A value not in this area's list, null included, yields -1 and leaves the current
                // selection unchanged rather than clearing it.
                int nIndex = m_tblCAList[ChannelInfo.ChArea].IndexOf(value);
                if (nIndex != -1)
                {
                    m_cmbSelection.SelectedIndex = nIndex;
                }
            }
        }

        public ChannelInfo ChannelInfo { get; private set; }

        /// <summary>
        /// Each area is rebuilt on its own, so the call order here does not affect the results.
        /// </summary>
        public static void CreateTable(UnitConfigParam ucp)
        {
            CreateCAs(CHAREA.INPUT_MIC, ucp);
            CreateCAs(CHAREA.INPUT_CONSOLE, ucp);
            CreateCAs(CHAREA.INPUT_COBRANET, ucp);
            CreateCAs(CHAREA.OUTPUT_LINE, ucp);
            CreateCAs(CHAREA.OUTPUT_POWERAMP, ucp);
            CreateCAs(CHAREA.INPUT_LINE, ucp);
            CreateCAs(CHAREA.OUTPUT_COBRANET, ucp);
        }

        private static void CreateCAs(CHAREA nChArea, UnitConfigParam ucp)
        {
            var dicCAList = CreateCAList(nChArea, ucp.ChannelInfo);
            // Both entries are replaced rather than appended to, so a repeat call starts from
            // empty lists.
            m_tblCAList[nChArea] = new List<ChannelAttribute>();
            m_tblCAString[nChArea] = new ObservableCollection<string>();
            // Attribute and title are added in the same iteration, which keeps the two tables
            // aligned whatever order the dictionary yields.
            foreach (var ca in dicCAList.Values)
            {
                m_tblCAList[nChArea].Add(ca);
                m_tblCAString[nChArea].Add(GetTitle(ca));
            }
        }

        /// <summary>
        /// Inverts the collection for one area: for each position the area enumerates, it finds the
        /// first ChannelInfo with the same area and channel and maps it to its attribute key.
        /// Positions with no match are left out. The search scans the whole collection for every
        /// position.
        /// </summary>
        public static Dictionary<ChannelInfo, ChannelAttribute> CreateCAList(CHAREA nChArea, ChannelInfoCollection dicChannelInfo)
        {
            var dicCaList = new Dictionary<ChannelInfo, ChannelAttribute>();
            foreach (var cai in ChannelAreaInfo.ChannelAreaInfoEnumeration(nChArea))
            {
                foreach (var item in dicChannelInfo)
                {
                    if ((cai.ChArea == item.Value.ChArea) && (cai.Channel == item.Value.Channel))
                    {
                        dicCaList[item.Value] = item.Key;
                        break;
                    }
                }
            }
            return dicCaList;
        }

        /// <summary>
        /// Each attribute covers a pair of channels: OffsetNo 0 gives "1-2" and OffsetNo 3 gives
        /// "7-8". For example, Slot2 with OffsetNo 1 is shown as "Slot2:3-4". Physical numbers not
        /// listed here get an empty title.
        /// </summary>
        public static string GetTitle(ChannelAttribute ca)
        {
            switch (ca.PhysicalNo)
            {
                case PhysicalNo.Slot1:
                case PhysicalNo.Slot2:
                case PhysicalNo.Slot3:
                case PhysicalNo.Slot4:
                case PhysicalNo.Slot5:
                case PhysicalNo.Slot6:
                case PhysicalNo.Slot7:
                case PhysicalNo.Slot8:
                    return string.Format("{0}:{1}-{2}", ca.PhysicalNo.ToString(), ((ca.OffsetNo * 2) + 1), ((ca.OffsetNo * 2) + 2));
                case PhysicalNo.ConsoleIn:
                    // ConsoleIn always yields the fixed text "Console Line", whatever the
                    // OffsetNo.
                    return string.Format("Console Line", ((ca.OffsetNo * 2) + 1), ((ca.OffsetNo * 2) + 2));
                case PhysicalNo.CobraRxA:
                    return string.Format("CobraNet A:{0}-{1}", ((ca.OffsetNo * 2) + 1), ((ca.OffsetNo * 2) + 2));
                case PhysicalNo.CobraRxB:
                    return string.Format("CobraNet B:{0}-{1}", ((ca.OffsetNo * 2) + 1), ((ca.OffsetNo * 2) + 2));
                // Transmit and receive entries share the same label text; only the physical number
                // tells them apart.
                case PhysicalNo.CobraTxA:
                    return string.Format("CobraNet A:{0}-{1}", ((ca.OffsetNo * 2) + 1), ((ca.OffsetNo * 2) + 2));
                case PhysicalNo.CobraTxB:
                    return string.Format("CobraNet B:{0}-{1}", ((ca.OffsetNo * 2) + 1), ((ca.OffsetNo * 2) + 2));
                default:
                    return string.Empty;
            }
        }
    }
}
