/*
 * Builds a context menu with one item per header, checks the item at the given index, and records
 * the user's pick. Each item has its own routed command, bound on the menu, whose handler stores
 * that item's index.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

using MELDARIA.WPFHelper;

namespace MELDARIA.DynamicsCtrl
{
  public class SelectMenu : ContextMenu
  {
    public SelectMenu(string[] aryHeader, int nSelectedIndex)
    {
      try{
        // This must be set before AddItem runs, because AddItem compares against it to check one
        // item.
        SelectedIndex = nSelectedIndex;
        FontSize = 11;
        int i = 0;
        foreach(string sItem in aryHeader){
          AddItem(sItem, i);
          i++;
        }
      }
      catch(Exception ex){
        LoggingHelper.ErrorLog(ex);
        throw ex;
      }
    }

    public bool MenuResult{ get; private set; }
    public int SelectedIndex{ get; private set; }

    private void cmdBind_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      try{
        SelectedIndex = Convert.ToInt32(e.Parameter);
        // MenuResult stays false if the menu closes without a choice, which tells a pick apart
        // from a dismissal.
        MenuResult = true;
      }
      catch(Exception ex){
        LoggingHelper.ErrorLog(ex);
      }
    }

    private void AddItem(string sHeader, int nIndex)
    {
      RoutedCommand cmd = new RoutedCommand(nIndex.ToString(), typeof(SelectMenu));
      CommandBinding cmdBind = new CommandBinding(cmd);
      cmdBind.Executed += cmdBind_Executed;
      MenuItem item = new MenuItem();
      item.Header = sHeader;
      item.Command = cmd;
      item.CommandParameter = nIndex;

      if(nIndex == SelectedIndex){
        item.IsChecked = true;
      }

      Items.Add(item);
      CommandBindings.Add(cmdBind);
    }

  }
}
