/*
 * Hosts a box button for one equipment channel: Attach puts a BoxButtonEQWnd built from the
 * channel data into m_canvas, and on load the element that raised the event is handed to both
 * helpers created in the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.EQCtrl;
using MELDARIA.WPFHelper;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.FlowView
{
	/// <summary>
	/// FBSBox.xaml の相互作用ロジック
	/// </summary>
	public partial class FBSBox : UserControl
	{
		private GraphMinMax m_grpMinMax;
        private ActiveEQObject m_objActive;

		public FBSBox()
		{
			try
			{
				InitializeComponent();
				m_grpMinMax = new GraphMinMax();
                m_objActive = new ActiveEQObject();
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

		private void FBSBox_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				FrameworkElement fe = e.OriginalSource as FrameworkElement;
				if (fe != null)
				{
					m_grpMinMax.SearchBindTarget(fe);
                    m_objActive.SearchBindTarget(fe);
                }
			}
			catch( Exception ex )
			{
				// Load errors are only logged, while constructor errors are logged and rethrown.
				LoggingHelper.ErrorLog( ex );
			}
		}

		public void Attach( EQChnlObj eqChnlData )
		{
			BoxButtonEQWnd EQBtn = new BoxButtonEQWnd( eqChnlData );
			// Child holds a single element, so each call replaces the previously attached button.
			m_canvas.Child = EQBtn;
		}
	}
}
