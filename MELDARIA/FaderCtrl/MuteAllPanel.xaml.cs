/*
 * Builds one SingleMuteCtrl for each mute object in its channel area and highlights the active
 * channel plus, when that channel is stereo, its partner. BindObjects fills the panel only once.
 * ChangeActivePanel may come before or after it, because BindObjects reapplies the stored
 * ActiveCAI once the controls exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using MELDARIA.FaderCtrl.Logic;

namespace MELDARIA.FaderCtrl
{
    /// <summary>
    /// MuteAllPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class MuteAllPanel : UserControl, IBindMuteObjects
    {
        /// <summary>
        /// A non-null value marks the panel as built; later BindObjects calls return at once.
        /// </summary>
        MuteObj[] m_aryMuteObj = null;

        public MuteAllPanel(CHAREA nChArea)
        {
            try
            {
                InitializeComponent();


                ChArea = nChArea;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public CHAREA ChArea { get; private set; }
        public ChannelAreaInfo ActiveCAI { get; set; }

        public void BindObjects(MuteObj[] objects)
        {
            if (m_aryMuteObj != null)
                return;

            // A null or empty array leaves m_aryMuteObj null, so a later call can still build the
            // panel.
            if (objects != null && objects.Length > 0)
            {
                m_aryMuteObj = objects;

                this.m_panel.Children.Clear();

                foreach (MuteObj obj in objects)
                {
                    // Objects of other areas are skipped, although the whole array is kept in
                    // m_aryMuteObj.
                    if (obj.ChArea == ChArea)
                    {
                        SingleMuteCtrl muteCtrl = new SingleMuteCtrl();

                        muteCtrl.BindObject(obj);

                        m_panel.Children.Add(muteCtrl);
                    }
                }
                ChangeActivePanel(ActiveCAI);
            }
        }

        public void ChangeActivePanel(ChannelAreaInfo cai)
        {
            ActiveCAI = cai;

            if (ActiveCAI != null)
            {
                int nStereoPairCh = GetStereoPairChannel(ActiveCAI);

                // The cast holds because BindObjects adds only SingleMuteCtrl children; controls
                // of other areas keep their current look.
                foreach (SingleMuteCtrl pFaderCtrl in m_panel.Children)
                {
                    bool isActive = false;

                    if (pFaderCtrl.ActiveObject.ChArea == ActiveCAI.ChArea)
                    {
                        if (pFaderCtrl.ActiveObject.Channel == ActiveCAI.Channel || pFaderCtrl.ActiveObject.Channel == nStereoPairCh)
                        {
                            isActive = true;
                        }

                        pFaderCtrl.SetActiveExpression(isActive);
                    }
                }
            }
        }

        private int GetStereoPairChannel(ChannelAreaInfo cai)
        {
            foreach (SingleMuteCtrl pFaderCtrl in m_panel.Children)
            {
                // For a stereo channel the partner is its neighbour: channel 4 gives 3, and
                // channel 5 gives 6.
                if (pFaderCtrl.ActiveObject.ChArea == cai.ChArea &&
                    pFaderCtrl.ActiveObject.Channel == cai.Channel &&
                 pFaderCtrl.ActiveObject.IsStereo)
                    return (cai.Channel % 2 == 0) ? (cai.Channel - 1) : (cai.Channel + 1);
            }

            // Returns 0 when no stereo control here matches the active channel.
            return 0;
        }
    }
}
