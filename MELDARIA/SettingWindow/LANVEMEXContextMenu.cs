/*
 * Provides a base context menu where each item carries a routed command named after its index.
 * Choosing an item parses that name back into an int and passes it to the delegate given to the
 * constructor. The item whose index equals the owner's current index is shown checked. Items can
 * be added flat or grouped under parent entries whose headers end in an arrow.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    public class LANVEMEXContextMenu : ContextMenu
    {
        protected int m_nMasterIndex;
        protected int m_nOwnIndex;
        /// <summary>
        /// Receives the chosen index; its return value is ignored by this class.
        /// </summary>
        protected Func<int, bool> m_dlgSetData;
        protected LANVEMEXContextMenu(int nMasterIndex, int nOwnIndex, Func<int, bool> dlgSetData)
        {
            try
            {
                m_nMasterIndex = nMasterIndex;
                m_nOwnIndex = nOwnIndex;
                this.m_dlgSetData = dlgSetData;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        protected virtual void cmdBind_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                RoutedCommand cmd = e.Command as RoutedCommand;
                if (cmd != null)
                {
                    // The command name was made from the item's index in the Add methods, so this
                    // turns it back into that index.
                    int nIndex = Convert.ToInt32(cmd.Name);
                    m_dlgSetData(nIndex);
                }
            }
            catch (Exception excp)
            {
                LoggingHelper.ErrorLog(excp);
            }
        }

        protected void cmdBind_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Items are always executable here; items shown as unavailable are disabled through
            // IsEnabled instead.
            e.CanExecute = true;
        }

        /// <summary>
        /// Adds the item directly to the menu's top level, with its command binding kept on this
        /// menu.
        /// </summary>
        protected void AddSameLevelMenuItem(MenuElement elmMenu, bool bEnable, Type typeOwner)
        {
            RoutedCommand cmd = new RoutedCommand(elmMenu.m_nIndex.ToString(), typeOwner);
            CommandBinding cmdBind = new CommandBinding(cmd);
            cmdBind.Executed += cmdBind_Executed;
            cmdBind.CanExecute += cmdBind_CanExecute;
            MenuItem submenu = new MenuItem();
            submenu.Header = elmMenu.m_sHeader;
            submenu.Command = cmd;
            if (this.m_nOwnIndex == elmMenu.m_nIndex)
                submenu.IsChecked = true;
            if (bEnable == false)
                submenu.IsEnabled = false;
            this.Items.Add(submenu);
            this.CommandBindings.Add(cmdBind);
        }

        /// <summary>
        /// A top-menu element always starts a new parent entry headed by its own header plus "
        /// -&gt; ". Other elements go under the last parent if that is a MenuItem with children;
        /// otherwise they start a new parent. For example, adding top A, then B, then top C gives a
        /// parent "A -&gt; " holding A and B, and a parent "C -&gt; " holding C.
        /// </summary>
        protected void AddMenuItem(MenuElement elmMenu, bool bEnable, Type typeOwner)
        {
            RoutedCommand cmd = new RoutedCommand(elmMenu.m_nIndex.ToString(), typeOwner);
            CommandBinding cmdBind = new CommandBinding(cmd);
            cmdBind.Executed += cmdBind_Executed;
            cmdBind.CanExecute += cmdBind_CanExecute;
            MenuItem submenu = new MenuItem();
            submenu.Header = elmMenu.m_sHeader;
            submenu.Command = cmd;
            if (this.m_nOwnIndex == elmMenu.m_nIndex)
                submenu.IsChecked = true;
            if (bEnable == false)
                submenu.IsEnabled = false;

            bool bIsAddPra = false;
            if( elmMenu.m_bTopMenu == true )
            {
                bIsAddPra = true;
            }
            else
            {
                MenuItem lstTmp = this.Items[this.Items.Count - 1] as MenuItem;
                if (lstTmp == null || lstTmp.Items.Count < 1)
                {
                    bIsAddPra = true;
                }
            }
            if( bIsAddPra == true )
            {
                MenuItem parent = new MenuItem();
                parent.Header = string.Format("{0} -> ", elmMenu.m_sHeader);
                this.Items.Add(parent);
            }
            // The last item is now always the parent to receive this submenu.
            MenuItem RootItem = this.Items[this.Items.Count-1] as MenuItem;
            RootItem.Items.Add(submenu);
            this.CommandBindings.Add(cmdBind);
        }
    }
}
