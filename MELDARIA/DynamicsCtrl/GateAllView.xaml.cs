using System;
using MELDARIA.WPFHelper;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.DynamicsCtrl
{
	/// <summary>
	/// Interaction logic for GateAllView.xaml
	/// </summary>
	public partial class GateAllView : System.Windows.Controls.UserControl, IBindAutomixObjects, IActivatePanel
	{

    #region Constructors

		public GateAllView()
		{
      try
      {
				InitializeComponent();
      }
      catch(Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
      }
		}

    #endregion  // Constructors



    #region Properties

    public ChannelAreaInfo ActiveCAI { get; set; }

    #endregion  // Properties



    #region Function

		/// <summary>
		/// Removes every existing panel and builds a fresh one per object, in array order. It then
		/// re-applies ActiveCAI so the highlight survives a rebind.
		/// </summary>
		public void BindObjects(AutomixObj[] objects)
		{
			// 기존 panel을 지운다.
			m_panel.Children.Clear();

			// 목록에 있는 각 object마다 Panel을 만들고 이벤트를 건다.
			foreach(var automix in objects)
			{
				AutomixPanel autoPanel = new AutomixPanel();
				autoPanel.BindObject(automix);
				m_panel.Children.Add(autoPanel);
				autoPanel.Margin = new System.Windows.Thickness(1, 0, 1, 0);
				autoPanel.VerticalAlignment = System.Windows.VerticalAlignment.Top;
			}

			// activate panel을 맞게 바꾼다.
			ChangeActivePanel(ActiveCAI);
		}

		/// <summary>
		/// A null cai is stored but changes no highlight, so panels keep their previous frames.
		/// </summary>
		public void ChangeActivePanel(ChannelAreaInfo cai)
		{
			// ActiveCAI를 바꾼다.
			ActiveCAI = cai;

			if(ActiveCAI != null)
			{
				// CAI에 relative한 stereo pair channel을 얻는다:
				int nCh = GetStereoPairChannel(ActiveCAI);

				// 자식들 중 어떤 것이 active 될지 찾아 바꿔준다:
				foreach(AutomixPanel panel in m_panel.Children)
				{
					bool bActive = false;

					// 같은 CA면:
					if(panel.ActiveObject.ChArea == ActiveCAI.ChArea)
					{
						// 같은 채널이면 true.
						if(panel.ActiveObject.Channel == ActiveCAI.Channel || panel.ActiveObject.Channel == nCh)
							bActive = true;

						// Only panels in the active channel area are updated. Panels in other
						// areas keep their previous state.
						panel.SetActiveExpression(bActive);
					}
				}
			}
		}

		/// <summary>
		/// Odd and even channels pair up: channel 4 gives 3, channel 3 gives 4. Returns 0 when the
		/// channel has no stereo panel here.
		/// </summary>
		private int GetStereoPairChannel(ChannelAreaInfo cai)
		{
			foreach(AutomixPanel panel in m_panel.Children)
			{
				// Automix object가 ChannelAreaInfo에 해당하는 경우 것은 것을 찾으면:
				if(panel.ActiveObject.ChArea == cai.ChArea && panel.ActiveObject.Channel == cai.Channel && panel.ActiveObject.IsStereo == true)
				{
					// odd-even stereo pair로 프로세스한다:
					return (cai.Channel % 2 == 0 ? cai.Channel - 1 : cai.Channel + 1);
				}
			}

			return 0;
		}
    #endregion  // Function
  }
}
