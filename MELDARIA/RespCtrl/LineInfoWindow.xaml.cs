/*
 * Shows one list row per equalizer channel, each row being a LineInfoPanel built from that channel
 * and the same full GraphLineInfo list. The rows are built once in the constructor and are not
 * refreshed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.RespCtrl
{
    public partial class LineInfoWindow : Window
    {
        public LineInfoWindow(EQChnlObjCollection lstEQChnlData, List<GraphLineInfo> gliList)
        {
            try
            {
                InitializeComponent();
                foreach (EQChnlObj chnlData in lstEQChnlData)
                {
                    ListViewItem item = new ListViewItem();
                    item.Content = new LineInfoPanel(chnlData, gliList);
                    m_lvLineInfo.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw(ex);
            }
        }
    }
}
