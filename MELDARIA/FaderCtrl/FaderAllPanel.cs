/*
 * Fills a strip with one fader control for each fader object in this panel's channel area, adds a
 * caption column beside it, and frames the faders that match the active channel. BindObjects takes
 * effect only once: after it accepts a non-empty array, later calls return at once. An active
 * channel set through ActiveCAI before binding is applied when BindObjects finishes, and
 * ChangeActivePanel updates the framing after that.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.WPFHelper;
using MELDARIA.FaderCtrl.Logic;

namespace MELDARIA.FaderCtrl
{
	public partial class FaderAllPanel : UserControl, IBindFaderObjects
    {
        #region Members

        /// <summary>
        /// Set by the first successful BindObjects and checked only for null, as the already-bound
        /// marker; the controls themselves live in m_panel.
        /// </summary>
        private MELDARIA.FaderCtrl.Logic.FaderObj[] m_aryFaderObj;
        #endregion Members

		#region Constructor
		public FaderAllPanel(CHAREA nChArea)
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

        #endregion Constructor

        #region IBindFader Members

        public CHAREA ChArea { get; private set; }
        
        public ChannelAreaInfo ActiveCAI { get; set; }
        
        public void BindObjects(MELDARIA.FaderCtrl.Logic.FaderObj[] objects)
        {
            if (m_aryFaderObj != null)
                return;

            if (objects != null && objects.Length > 0)
            {
                m_aryFaderObj = objects;

                m_panel.Children.Clear();
                m_panelName.Children.Clear();
                foreach (FaderObj obj in objects)
                {
                    // Objects from other channel areas are skipped, so m_panel holds only controls
                    // for this panel's area.
                    if (obj.ChArea == this.ChArea)
                    {
                        SingleFaderCtrl ctrl = new SingleFaderCtrl();
                        ctrl.BindObject(obj);

                        m_panel.Children.Add(ctrl);
                    }
                }

                FaderAllName name = new FaderAllName(false);
                name.Margin = new Thickness(0, 0, 5, 0);
                m_panelName.Children.Add(name);

                this.ChangeActivePanel(this.ActiveCAI);
            }
        }

        public void ChangeActivePanel(ChannelAreaInfo cai)
        {
            this.ActiveCAI = cai;

            if (this.ActiveCAI != null)
            {
                int nStereoPairPannel = this.GetStereoPairChannel(this.ActiveCAI);
                foreach (SingleFaderCtrl ctrl in m_panel.Children)
                {
                    bool bActive = false;
                    // Controls are updated only when the active channel lies in this panel's area;
                    // otherwise each keeps its current frame.
                    if (ctrl.ActiveObject.ChArea == this.ActiveCAI.ChArea)
                    {
                        if (ctrl.ActiveObject.Channel == this.ActiveCAI.Channel ||
                            ctrl.ActiveObject.Channel == nStereoPairPannel)
                        {
                            bActive = true;
                        }
                        ctrl.SetActiveExpression(bActive);
                    }
                }
            }
        }


        private int GetStereoPairChannel(ChannelAreaInfo cai)
        {
            foreach (SingleFaderCtrl ctrl in m_panel.Children)
            {
                if (ctrl.ActiveObject.ChArea == cai.ChArea && ctrl.ActiveObject.Channel == cai.Channel
                    && ctrl.ActiveObject.IsStereo)
                {
                    // Stereo channels pair an odd channel with the next even one: channel 4
                    // returns 3 and channel 5 returns 6. A result of 0 means no stereo control
                    // matched.
                    return cai.Channel % 2 == 0 ? cai.Channel - 1 : cai.Channel + 1;
                }
            }

            return 0;
        }
        #endregion

    }
}
