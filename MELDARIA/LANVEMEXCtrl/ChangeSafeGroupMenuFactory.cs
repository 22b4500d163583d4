using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// Builds the change-safe group menu (None, a, b, c, d) of a channel, a name or a matrix
    /// crosspoint. The chosen group is handed to the caller's setter; when a source element and a
    /// routed event are given, that event is raised from the source after the setter.
    /// </summary>
    public class ChangeSafeGroupMenuFactory
    {
        private UIElement m_source;
        private RoutedEvent m_evtChanged;

        public ChangeSafeGroupMenuFactory()
        {
        }

        public ChangeSafeGroupMenuFactory(UIElement source, RoutedEvent evtChanged)
        {
            m_source = source;
            m_evtChanged = evtChanged;
        }

        /// <summary>
        /// Context menu of one target; the current group is checked.
        /// </summary>
        public ContextMenu GetContextMenu(ChangeSafeGroup nCurrent, Action<ChangeSafeGroup> dlgSetSafeGroup)
        {
            ContextMenu menu = new ContextMenu();
            foreach (ChangeSafeGroup nGroup in Enum.GetValues(typeof(ChangeSafeGroup)))
            {
                menu.Items.Add(CreateItem(nGroup, nGroup == nCurrent, delegate { dlgSetSafeGroup(nGroup); }));
            }
            return menu;
        }

        /// <summary>
        /// Submenu item of one target; the current group is checked.
        /// </summary>
        public MenuItem GetMenuItem(ChangeSafeGroup nCurrent, Action<ChangeSafeGroup> dlgSetSafeGroup)
        {
            MenuItem menu = new MenuItem();
            foreach (ChangeSafeGroup nGroup in Enum.GetValues(typeof(ChangeSafeGroup)))
            {
                menu.Items.Add(CreateItem(nGroup, nGroup == nCurrent, delegate { dlgSetSafeGroup(nGroup); }));
            }
            return menu;
        }

        /// <summary>
        /// Submenu item of a whole row (bIsRow true) or column at nTargetCh; nothing is checked.
        /// </summary>
        public MenuItem GetMenuItem(Action<ChangeSafeGroup, int, bool> dlgSetSafeGroupAll, int nTargetCh, bool bIsRow)
        {
            MenuItem menu = new MenuItem();
            foreach (ChangeSafeGroup nGroup in Enum.GetValues(typeof(ChangeSafeGroup)))
            {
                menu.Items.Add(CreateItem(nGroup, false, delegate { dlgSetSafeGroupAll(nGroup, nTargetCh, bIsRow); }));
            }
            return menu;
        }

        private MenuItem CreateItem(ChangeSafeGroup nGroup, bool bChecked, Action dlgSelect)
        {
            MenuItem item = new MenuItem();
            item.Header = nGroup.ToString();
            item.IsChecked = bChecked;
            item.Click += delegate(object sender, RoutedEventArgs e)
            {
                try
                {
                    dlgSelect();
                    if (m_source != null && m_evtChanged != null)
                    {
                        m_source.RaiseEvent(new RoutedEventArgs(m_evtChanged, m_source));
                    }
                }
                catch (Exception ex)
                {
                    LoggingHelper.ErrorLog(ex);
                }
            };
            return item;
        }
    }
}
