/*
 * Context menu for choosing automix group A to D. Each item carries a RoutedCommand named after
 * its group, and the item for the current group is checked. Choosing an item passes the group back
 * through the delegate given to the constructor. The commands are shared statics, and each menu
 * instance adds its own CommandBindings, so executions route to that instance's delegate.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

using MELDARIA.DynamicsCtrl.Logic;

namespace MELDARIA.DynamicsCtrl
{
    public class GroupTypeMenu : ContextMenu
    {
        #region "Fields"
        private AutomixObj.AutomixGroup m_nCurrentGroup;
        private Action<AutomixObj.AutomixGroup> m_dlgAutomixGroup;
        #endregion

        #region "Constructors"
        public GroupTypeMenu(AutomixObj.AutomixGroup nGroup, Action<AutomixObj.AutomixGroup> dlgAutomixGroup)
        {
            try
            {
                m_nCurrentGroup = nGroup;
                m_dlgAutomixGroup = dlgAutomixGroup;

                AddItem("A", AutomixObj.AutomixGroup.A);
                AddItem("B", AutomixObj.AutomixGroup.B);
                AddItem("C", AutomixObj.AutomixGroup.C);
                AddItem("D", AutomixObj.AutomixGroup.D);
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion

        #region "Fields"
        /// <summary>
        /// Static, so the array is filled before the first constructor runs and is shared by all
        /// menus. Each command's Name is the group's enum name, which cmdBind_Executed relies on to
        /// parse it back.
        /// </summary>
        private static RoutedCommand[] aryCommand = new RoutedCommand[]
        {
            new RoutedCommand(AutomixObj.AutomixGroup.A.ToString(), typeof(GroupTypeMenu)),
            new RoutedCommand(AutomixObj.AutomixGroup.B.ToString(), typeof(GroupTypeMenu)),
            new RoutedCommand(AutomixObj.AutomixGroup.C.ToString(), typeof(GroupTypeMenu)),
            new RoutedCommand(AutomixObj.AutomixGroup.D.ToString(), typeof(GroupTypeMenu))
        };
        #endregion

        #region "Methods"
        #region "Event Related"
        private void cmdBind_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                RoutedCommand rc = e.Command as RoutedCommand;
                if (rc != null)
                {
                    // Enum.Parse turns the command name back into the group: the command named "C"
                    // gives AutomixGroup.C.
                    AutomixObj.AutomixGroup nGroup = (AutomixObj.AutomixGroup)Enum.Parse(typeof(AutomixObj.AutomixGroup), rc.Name);
                    m_dlgAutomixGroup(nGroup);
                }
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Always enabled, so every item stays clickable.
        /// </summary>
        private void cmdBind_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region "Static"
        /// <summary>
        /// Searches the array by name and returns null when no command matches; AddItem then adds
        /// no item.
        /// </summary>
        private static RoutedCommand SearchCommand(AutomixObj.AutomixGroup nCurrentGroup)
        {
            RoutedCommand rcResult = null;
            foreach (RoutedCommand rc in aryCommand)
            {
                if (rc.Name == nCurrentGroup.ToString())
                {
                    rcResult = rc;
                    break;
                }
            }
            return rcResult;
        }
        #endregion

        #region "Private Method"
        private void AddItem(string sHeader, AutomixObj.AutomixGroup nGroup)
        {
            RoutedCommand rc = SearchCommand(nGroup);

            if (rc != null)
            {
                CommandBinding cb = new CommandBinding(rc);
                cb.Executed += new ExecutedRoutedEventHandler(cmdBind_Executed);
                cb.CanExecute += new CanExecuteRoutedEventHandler(cmdBind_CanExecute);

                MenuItem mi = new MenuItem();
                mi.Header = sHeader;
                mi.Command = rc;
                if (m_nCurrentGroup == nGroup) mi.IsChecked = true;

                Items.Add(mi);
                // The binding is added to the menu itself, so commands raised by its items are
                // handled by this instance.
                CommandBindings.Add(cb);
            }
        }
        #endregion
        #endregion
    }
}
