/*
 * Builds a WPF context menu with On and Off choices for a matrix cross point and passes the chosen
 * value to a delegate supplied by the caller. Every instance shares two static RoutedCommands
 * named "True" and "False". Each menu adds its own CommandBindings, which call cmdBind_Executed;
 * that handler turns the command name back into a bool. The first constructor targets one cross
 * point and checks the item that matches its current state. The second targets a whole row or
 * column channel and checks neither item. When a safe-group item is passed, On and Off go into a
 * "_CrossPoint" submenu next to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXCtrl
{
    public class MatrixCrossPointOnMenu : ContextMenu
    {
        /// <summary>
        /// The names come from bool.ToString, so they are "True" and "False". SearchCommand looks
        /// them up by name, and Convert.ToBoolean parses them back in cmdBind_Executed.
        /// </summary>
        static RoutedCommand[] aryCommand = new RoutedCommand[]{
            new RoutedCommand(true.ToString(), typeof(MatrixCrossPointOnMenu)),
            new RoutedCommand(false.ToString(), typeof(MatrixCrossPointOnMenu)),
        };
        private bool m_bCurrentOn;
        /// <summary>
        /// Chooses which delegate cmdBind_Executed calls. The second constructor sets it to false.
        /// </summary>
        private bool m_bSingleMode = true;
        /// <summary>
        /// The row/column constructor clears this, so neither On nor Off gets a check mark there.
        /// </summary>
        private bool m_bCheckCurrent = true;
        private Action<bool> m_dlgSetCrossPointOn = null;
        private int m_nTargetCh;
        private bool m_bIsRow;
        private Action<bool, int, bool> m_dlgSetCrossPointOnAll = null;

        public MatrixCrossPointOnMenu(bool bCurrentOn, Action<bool> dlgSetCrossPointOn, MenuItem menuSafe)
        {
            try
            {
                // These fields must be set before AddItem or AddSubItem runs, because both read
                // m_bCurrentOn and m_bCheckCurrent to decide the check mark.
                m_bCurrentOn = bCurrentOn;
                m_dlgSetCrossPointOn = dlgSetCrossPointOn;

                if (menuSafe == null)
                {
                    AddItem("O_n", true);
                    AddItem("O_ff", false);
                }
                else
                {
                    MenuItem item = new MenuItem();
                    item.Header = "_CrossPoint";
                    AddSubItem(item, "O_n", true);
                    AddSubItem(item, "O_ff", false);

                    // The supplied item is added as given, but its header is replaced with
                    // "_SafeGroup".
                    MenuItem subitem1=menuSafe;
                    subitem1.Header = "_SafeGroup";

                    this.Items.Add(item);
                    this.Items.Add(subitem1);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and thrown again, so a failed construction still reaches the
                // caller.
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public MatrixCrossPointOnMenu(Action<bool, int, bool> dlgSetCrossPointOnAll, int nTargetCh, bool bIsRow, MenuItem menuSafe)
        {
            try
            {
                // These also come before AddItem. Clearing m_bCheckCurrent here means no item is
                // checked.
                m_bCheckCurrent = false;
                m_bSingleMode = false;
                m_nTargetCh = nTargetCh;
                m_bIsRow = bIsRow;
                m_dlgSetCrossPointOnAll = dlgSetCrossPointOnAll;

                if (menuSafe == null)
                {
                    AddItem("O_n", true);
                    AddItem("O_ff", false);
                }
                else
                {
                    MenuItem item = new MenuItem();
                    item.Header = "_CrossPoint";
                    AddSubItem(item, "O_n", true);
                    AddSubItem(item, "O_ff", false);

                    MenuItem subitem1 = menuSafe;
                    subitem1.Header = "_SafeGroup";

                    this.Items.Add(item);
                    this.Items.Add(subitem1);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        private void cmdBind_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                RoutedCommand command = e.Command as RoutedCommand;
                if (command != null)
                {
                    // For example, choosing O_ff runs the "False" command, so bIsOn is false. In
                    // row/column mode that becomes m_dlgSetCrossPointOnAll(false, m_nTargetCh,
                    // m_bIsRow).
                    bool bIsOn = System.Convert.ToBoolean(command.Name);
                
                    if (m_bSingleMode)
                    {
                        m_dlgSetCrossPointOn(bIsOn);
                    }
                    else
                    {
                        m_dlgSetCrossPointOnAll(bIsOn, m_nTargetCh, m_bIsRow);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either delegate are logged and swallowed, so a failed set does
                // not leave the click handler.
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void cmdBind_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both items are always enabled.
            e.CanExecute = true;
        }

        /// <summary>
        /// Searches aryCommand in order and returns the first command whose name equals
        /// bCurrent.ToString(). Null means no match, and the callers then add nothing.
        /// </summary>
        private static RoutedCommand SearchCommand(bool bCurrent)
        {
            RoutedCommand ret=null;

            foreach (RoutedCommand cmd in aryCommand)
            {
                if (cmd.Name == bCurrent.ToString())
                {
                    ret = cmd;
                    break;
                }
            }

            return ret;
        }

        private void AddItem(string sHeader, bool bIsOn)
        {
            RoutedCommand command = SearchCommand(bIsOn);
            if (command != null)
            {
                // The command is static and shared, so this binding on this menu's CommandBindings
                // is what links a click to this instance's delegates.
                CommandBinding binding = new CommandBinding(command);
                binding.Executed += new ExecutedRoutedEventHandler(cmdBind_Executed);
                binding.CanExecute += new CanExecuteRoutedEventHandler(cmdBind_CanExecute);
                MenuItem item = new MenuItem();
                item.Header = sHeader;
                item.Command = command;

                // For example, when bCurrentOn is true only "O_n" is checked.
                if (m_bCheckCurrent && m_bCurrentOn == bIsOn)
                {
                    item.IsChecked = true;
                }

                this.Items.Add(item);
                this.CommandBindings.Add(binding);
            }
        }

        /// <summary>
        /// Works like AddItem but puts the new item under the given parent. The binding still goes
        /// on this menu itself.
        /// </summary>
        private void AddSubItem(MenuItem item,string sHeader, bool bIsOn)
        {
            RoutedCommand command = SearchCommand(bIsOn);
            if (command != null)
            {
                CommandBinding binding = new CommandBinding(command);
                binding.Executed += new ExecutedRoutedEventHandler(cmdBind_Executed);
                binding.CanExecute += new CanExecuteRoutedEventHandler(cmdBind_CanExecute);
                MenuItem subItem = new MenuItem();
                subItem.Header = sHeader;
                subItem.Command = command;

                if (m_bCheckCurrent && m_bCurrentOn == bIsOn)
                {
                    subItem.IsChecked = true;
                }

                if (item == null)
                {
                    this.Items.Add(item);
                }
                else
                {
                    item.Items.Add(subItem);
                }

                this.CommandBindings.Add(binding);
            }
        }
    }
}
