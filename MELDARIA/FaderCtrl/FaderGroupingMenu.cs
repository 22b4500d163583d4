/*
 * Builds a right-click menu for one fader that can put it in a new group, join an existing group
 * or release it from its group, each by writing the fader's GroupingNo, where 0 means ungrouped.
 * The constructor stores the fader and then builds the join submenu and the release item. Each
 * item gets its own RoutedCommand, whose CommandBinding is added to this menu's CommandBindings so
 * its handlers are found when the command routes through the menu. The CanExecute handlers enable
 * new and join only while GroupingNo is 0, and enable release only while it is positive. New and
 * existing group numbers come from the database of the fader's unit, limited to the fader's
 * ChArea.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.FaderCtrl.Logic;
using System.Collections.Generic;
using MELDARIA.WPFHelper;

namespace MELDARIA.FaderCtrl
{
    public class FaderGroupingMenu : ContextMenu
    {
        /// <summary>
        /// The fader whose grouping this menu shows and changes. Both menu builders read it, so it
        /// must be set before they run.
        /// </summary>
        private FaderObj m_objFader;
        public FaderGroupingMenu( FaderObj objFader )
        {
            try
            {
                m_objFader = objFader;

                this.FontSize = 11;
                
                // The join item is added first and the release item last, so release always ends
                // the menu.
                CreateJoinMenu();
                CreateRemoveMenu();

            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // Logs the error and rethrows it, so a failed build fails construction instead of
                // leaving a half-filled menu.
                throw ex;
            }
        }

        private void cmdNew_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Gets an unused group number for the fader's ChArea in the fader table and puts
                // the fader in it. On any error it only logs, and GroupingNo stays as it was.
                int nGroupingNo = DataParam.GetDB(m_objFader.UnitID).GetNewGroupingNo(m_objFader.ChArea,DataParam.TableName.DBFader);
                m_objFader.GroupingNo = nGroupingNo;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void cmdNew_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // A new group is offered only while the fader belongs to no group.
                e.CanExecute = m_objFader.GroupingNo == 0;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);                
            }
        }

        private void cmdJoin_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The parameter is the group number stored as CommandParameter when the item was
                // made, so choosing "Group 3" sets GroupingNo to 3.
                int n = Convert.ToInt32(e.Parameter);
                m_objFader.GroupingNo = n;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void cmdJoin_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = m_objFader.GroupingNo == 0;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void cmdRemove_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Setting 0 marks the fader as ungrouped, which enables new and join again.
                m_objFader.GroupingNo = 0;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void cmdRemove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = (m_objFader.GroupingNo > 0);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }


        private void CreateJoinMenu()
        {
            // An already grouped fader gets no join submenu, only the release item.
            if (m_objFader.GroupingNo > 0)
                return;

            MenuItem mItem = new MenuItem();
            mItem.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.FADER_GRSET_A;
            this.Items.Add(mItem);

            // Without the binding added below, the routed command would find no handler and WPF
            // would show the item as disabled.
            RoutedCommand commandGRNew = new RoutedCommand("New", typeof(FaderGroupingMenu));
            CommandBinding cmdBindingNew = new CommandBinding(commandGRNew);
            cmdBindingNew.Executed += new ExecutedRoutedEventHandler(cmdNew_Executed);
            cmdBindingNew.CanExecute += new CanExecuteRoutedEventHandler(cmdNew_CanExecute);

            MenuItem mGRNew = new MenuItem();
            mGRNew.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.FADER_GRNEW_A;
            mGRNew.Command = commandGRNew;
            mItem.Items.Add(mGRNew);

 
            this.CommandBindings.Add(cmdBindingNew);

            // Lists the group numbers already used in the fader's ChArea; each one becomes a join
            // entry under the same parent item.
            List<int> lstGroupingNo = DataParam.GetDB(m_objFader.UnitID).GetGroupingNoList(m_objFader.ChArea,DataParam.TableName.DBFader);
            if (lstGroupingNo.Count > 0)
            {
                mGRNew = new MenuItem();

                // The separator goes into the top-level menu, between the join parent and the
                // release item, and only when there are groups to join.
                this.Items.Add(new Separator());

                foreach (int i in lstGroupingNo)
                {
                    // Each group gets its own command, but all of them share the join handlers and
                    // differ only by CommandParameter; for a list of 1 and 4 this adds "Group 1"
                    // and "Group 4".
                    commandGRNew = new RoutedCommand(i.ToString(), typeof(FaderGroupingMenu));
                    cmdBindingNew = new CommandBinding(commandGRNew);
                    cmdBindingNew.Executed += new ExecutedRoutedEventHandler(cmdJoin_Executed);
                    cmdBindingNew.CanExecute += new CanExecuteRoutedEventHandler(cmdJoin_CanExecute);

                    MenuItem mItemJoin = new MenuItem();
                    mItemJoin.Header = string.Format("Group {0}",i);
                    mItemJoin.Command = commandGRNew;
                    mItemJoin.CommandParameter = i;
                    mItem.Items.Add(mItemJoin);

                    this.CommandBindings.Add(cmdBindingNew);
                }
            }
            
        }

        private void CreateRemoveMenu()
        {
            // The release item is always added, and its CanExecute greys it out while the fader is
            // ungrouped.
            RoutedCommand commandGRNew = new RoutedCommand("Remove", typeof(FaderGroupingMenu));
            CommandBinding cmdBindingNew = new CommandBinding(commandGRNew);
            cmdBindingNew.Executed += new ExecutedRoutedEventHandler(cmdRemove_Executed);
            cmdBindingNew.CanExecute += new CanExecuteRoutedEventHandler(cmdRemove_CanExecute);

            MenuItem mItem = new MenuItem();
            mItem.Header = MELDARIA.LANVEMEX.Data.Properties.Resources.FADER_GRRELEASE_A;
            mItem.Command = commandGRNew;
            this.Items.Add(mItem);
            this.CommandBindings.Add(cmdBindingNew);

        }
    }
}
