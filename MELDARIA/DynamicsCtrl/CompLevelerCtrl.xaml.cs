/*
 * Hosts a graph and input/output level meters for one comp/leveler object. BindObject attaches the
 * object to the graph, then looks up a status object for the object's channel in the unit's
 * database. It shows either the mono meter pair or the stereo group, depending on IsStereo. The
 * constructor logs any XAML load failure and rethrows it, so construction still fails.
 */
#region Using Directives

using System;

using MELDARIA.WPFHelper;
using MELDARIA.DynamicsCtrl.Logic;
using MELDARIA.LANVEMEX.Data;

#endregion

namespace MELDARIA.DynamicsCtrl
{
	/// <summary>
	/// CompLevelerCtrl.xaml の相互作用ロジック
	/// </summary>
	public partial class CompLevelerCtrl : System.Windows.Controls.UserControl, IBindCompLevelerObject
	{
		public CompLevelerCtrl()
		{
			try
			{
				this.InitializeComponent();
			}
			catch ( Exception e )
			{
                LoggingHelper.ErrorLog( e );
				throw e;
			}
		}

		#region IBindCompLevelerObject メンバ

		public void BindObject( CompLevelerObj objCompLeveler )
		{
			this.m_graph.Attach( objCompLeveler );
            // Status is looked up by unit, channel area and channel. When no status exists, no
            // meter is attached and neither panel is made visible here.
            CompRDStatusObj objRDStatus = DataDynamic.GetDB( objCompLeveler.UnitID ).GetCompRDStatusObj( ChannelAreaInfo.GetChannelAreaInfo( objCompLeveler.ChArea, objCompLeveler.Channel ) );
            if ( objRDStatus != null )
            {
                if ( objCompLeveler.IsStereo == false )
                {
                    this.m_spMono.Visibility = System.Windows.Visibility.Visible;
                    this.m_meterIn.Attach( objCompLeveler, objRDStatus );
                    this.m_meterOut.Attach( objCompLeveler, objRDStatus );
                }
                else
                {
                    this.m_spStereo.Visibility = System.Windows.Visibility.Visible;
                    // In stereo, the right channel is Channel + 1, so a pair at channel 4 reads
                    // status for channels 4 and 5. Left meters get the first status and right
                    // meters the second. If the second status is missing, the stereo panel is
                    // shown with no meters attached.
                    CompRDStatusObj objRDStatus2 = DataDynamic.GetDB( objCompLeveler.UnitID ).GetCompRDStatusObj( ChannelAreaInfo.GetChannelAreaInfo( objCompLeveler.ChArea, objCompLeveler.Channel + 1 ) );
                    if ( objRDStatus2 != null )
                    {
                        this.m_meterLIn.Attach( objCompLeveler, objRDStatus );
                        this.m_meterRIn.Attach( objCompLeveler, objRDStatus2 );
                        this.m_meterLOut.Attach( objCompLeveler, objRDStatus );
                        this.m_meterROut.Attach( objCompLeveler, objRDStatus2 );
                    }
                }
            }
        }

        #endregion
    }
}
