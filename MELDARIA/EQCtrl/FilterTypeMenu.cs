using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// Menu of the filter types a point can take (Through to Horn EQ), the current one checked;
    /// choosing one hands its number to the point's setter.
    /// </summary>
    public class FilterTypeMenu : ContextMenu
    {
        private Func<int, bool> m_dlgSetFilterType;

        public FilterTypeMenu(FILTERKIND nFilterKind, Func<int, bool> dlgSetFilterType)
        {
            m_dlgSetFilterType = dlgSetFilterType;
            for (FILTERKIND kind = FILTERKIND.Thru; kind <= FILTERKIND.HornEQ; kind++)
            {
                MenuItem menuItem = new MenuItem();
                menuItem.Header = EQPointObj.tbTypeName[(int)kind];
                menuItem.Tag = kind;
                menuItem.IsChecked = (kind == nFilterKind);
                menuItem.Click += new RoutedEventHandler(menuItem_Click);
                Items.Add(menuItem);
            }
        }

        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem menuItem = sender as MenuItem;
                if (menuItem != null)
                {
                    m_dlgSetFilterType((int)(FILTERKIND)menuItem.Tag);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
    }
}
