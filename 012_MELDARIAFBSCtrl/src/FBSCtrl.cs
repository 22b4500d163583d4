using System.Windows.Controls;
using MELDARIA.EQCtrl;
using MELDARIA.FBSCtrl.Logic;

namespace MELDARIA.FBSCtrl
{
    /// <summary>
    /// Graph of the feedback suppressor points of one channel.
    /// </summary>
    public class FBSCtrl : UserControl
    {
        private GraphLayout m_layout;

        public FBSCtrl()
        {
            m_layout = new GraphLayout();
            Content = m_layout;
        }

        public void Attach(FBSChnlObj eqChnlData)
        {
            m_layout.SetGraphWnd(new EQWnd(eqChnlData));
        }

        public void Detach()
        {
            m_layout.Detach();
        }
    }
}
