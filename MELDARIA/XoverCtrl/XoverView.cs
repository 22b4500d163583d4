using System.Collections.Generic;
using System.Windows.Controls;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.XoverCtrl
{
    /// <summary>
    /// Crossover editor that XoverManager opens from the flow box: the crossover graph of the
    /// box's output channels.
    /// </summary>
    public class XoverView : UserControl
    {
        private XoverCtrl m_ctrl;

        public XoverView(List<XoverChnlObj> lstEQChnlData)
        {
            m_ctrl = new XoverCtrl();
            m_ctrl.Attach(lstEQChnlData);
            Content = m_ctrl;
        }
    }
}
