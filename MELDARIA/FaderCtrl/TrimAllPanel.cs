/*
 * Fills a strip with one trim control for each trim object, adds the trim caption column, and then
 * frames the controls whose channel is active. Binding takes effect only once: after a non-empty
 * array is accepted, further BindObjects calls return at once. An active channel stored in
 * ActiveCAI before binding is applied at the end of BindObjects.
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
	public partial class TrimAllPanel : UserControl, IBindTrimObjects
	{
        #region Members

        private MELDARIA.FaderCtrl.Logic.TrimObj[] m_aryTrimObj;
        #endregion Members

		#region Constructor
		public TrimAllPanel()
		{
			try
			{
                InitializeComponent();
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

        #endregion Constructor

        #region IBindTrim Members
        public ChannelAreaInfo ActiveCAI { get; set; }
        
        public void BindObjects(MELDARIA.FaderCtrl.Logic.TrimObj[] objects)
        {
            if (m_aryTrimObj != null)
                return;

            if (objects != null && objects.Length > 0)
            {
                m_aryTrimObj = objects;

                m_panel.Children.Clear();
                m_panelName.Children.Clear();
                // Unlike FaderAllPanel, this applies no channel-area filter: every object gets a
                // control, in array order.
                foreach (TrimObj obj in objects)
                {
                    SingleTrimCtrl ctrl = new SingleTrimCtrl();
                    ctrl.BindObject(obj);

                    m_panel.Children.Add(ctrl);
                }

                // true selects the trim captions, Gain(dB) and Polarity, and leaves the first two
                // rows blank.
                FaderAllName name = new FaderAllName(true);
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
                foreach (SingleTrimCtrl ctrl in m_panel.Children)
                {
                    bool bActive = false;
                    // Controls from other areas keep their current frame.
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
            foreach (SingleTrimCtrl ctrl in m_panel.Children)
            {
                if (ctrl.ActiveObject.ChArea == cai.ChArea && ctrl.ActiveObject.Channel == cai.Channel
                    && ctrl.ActiveObject.IsStereo)
                {
                    // Stereo channels pair odd with even: 7 pairs with 8, and 8 with 7. The method
                    // returns 0 when the channel is mono or no control has that channel.
                    return cai.Channel % 2 == 0 ? cai.Channel - 1 : cai.Channel + 1;
                }
            }

            return 0;
        }
        #endregion

    }
}
