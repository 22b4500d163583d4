/*
 * Builds a context menu for picking the graph display mode: amplitude, phase or group delay. Each
 * entry is tied to a shared static RoutedCommand whose name is the enum member's text. Choosing an
 * entry parses that name back into a GraphTypeMode and passes it to the callback supplied by the
 * caller. The entry matching the current mode is shown checked.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using MELDARIA.EQCtrl;
using MELDARIA.RespCtrl.Properties;
using MELDARIA.WPFHelper;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.RespCtrl
{
    public class GraphTypeMenu : ContextMenu
    {
        /// <summary>
        /// Static and shared by every menu instance; each instance adds its own bindings to itself,
        /// so handlers stay per menu.
        /// </summary>
        private static readonly RoutedCommand[] aryCommand = new RoutedCommand[]
        {
            new RoutedCommand(GraphTypeMode.Amplitude.ToString(), typeof(GraphTypeMenu)),
            new RoutedCommand(GraphTypeMode.Phase.ToString(), typeof(GraphTypeMenu)),
            new RoutedCommand(GraphTypeMode.GroupDelay.ToString(), typeof(GraphTypeMenu))
        };

        private GraphTypeMode m_nGraphType;
        /// <summary>
        /// Called with the chosen mode; the menu does not change the mode itself.
        /// </summary>
        private Action<GraphTypeMode> m_dlgSetGraphType;

        public GraphTypeMenu(GraphTypeMode nGraphType, Action<GraphTypeMode> dlgSetGraphType)
        {
            try
            {
                m_nGraphType = nGraphType;
                m_dlgSetGraphType = dlgSetGraphType;
                AddItem(Properties.Resources.IDS_AMPLITUDE_DB, GraphTypeMode.Amplitude, false);
                AddItem(Properties.Resources.IDS_PHASE_DEG, GraphTypeMode.Phase, false);
                AddItem(Properties.Resources.IDS_GROUPDELAY_MS, GraphTypeMode.GroupDelay, false);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw (ex);
            }
        }

        private void cmdBind_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                RoutedCommand rc = e.Command as RoutedCommand;
                if (rc != null)
                {
                    // Works only because each command's name equals GraphTypeMode.ToString(), so
                    // Enum.Parse turns it back into the same value.
                    GraphTypeMode nGraphType = (GraphTypeMode)Enum.Parse(typeof(GraphTypeMode), rc.Name);
                    m_dlgSetGraphType(nGraphType);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void cmdBind_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Every entry is always enabled, including the one already checked.
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Linear search by name over the three commands; returns null when no command matches.
        /// </summary>
        private static RoutedCommand SearchCommand(GraphTypeMode nGraphType)
        {
            RoutedCommand rc = null;
            foreach (RoutedCommand cmd in GraphTypeMenu.aryCommand)
            {
                if (cmd.Name == nGraphType.ToString())
                {
                    rc = cmd;
                    break;
                }
            }
            return rc;
        }

        private void AddItem(string sHeader, GraphTypeMode nGraphType, bool bSeparator)
        {
            RoutedCommand rc = SearchCommand(nGraphType);
            // A mode with no matching command gets neither a menu item nor a binding.
            if (rc != null)
            {
                CommandBinding cb = new CommandBinding(rc);
                cb.Executed += new ExecutedRoutedEventHandler(cmdBind_Executed);
                cb.CanExecute += new CanExecuteRoutedEventHandler(cmdBind_CanExecute);

                MenuItem menuItem = new MenuItem();
                menuItem.Header = sHeader;
                menuItem.Command = rc;
                // Only the entry for the mode passed to the constructor is checked.
                if (m_nGraphType == nGraphType)
                {
                    menuItem.IsChecked = true;
                }
                Items.Add(menuItem);

                if (bSeparator)
                {
                    Items.Add(new Separator());
                }
                // The binding sits on the menu itself, so the command routed from its own item
                // reaches these handlers.
                CommandBindings.Add(cb);
            }
        }
    }
}
