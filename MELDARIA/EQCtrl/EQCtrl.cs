using System.Windows.Controls;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.EQCtrl
{
    /// <summary>
    /// The EQ graph of one channel: an EQWnd with the channel's curve and point handles.
    /// </summary>
    public class EQCtrl : UserControl
    {
        private GraphLayout m_layout;

        public EQCtrl()
        {
            m_layout = new GraphLayout();
            Content = m_layout;
        }

        public void Attach(EQChnlObj eqChnlData)
        {
            m_layout.SetGraphWnd(new EQWnd(eqChnlData));
        }

        public void Detach()
        {
            m_layout.Detach();
        }
    }
}
