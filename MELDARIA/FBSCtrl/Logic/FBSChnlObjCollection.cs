/*
 * Holds the channel objects of one unit and, once attached, listens to the unit database for data
 * adapters on the FBS point table. Each adapter it is told was created gets the row-updated
 * handler, and other notices remove that handler. On a row update, the row's RID is looked up
 * through the channels, and a matching point whose box type is not NONE is notified, then the unit
 * database raises its data-changed event. The constructor attaches at once; on failure it logs,
 * detaches and rethrows.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.EQCtrl.Logic;
using System.Data.Common;

namespace MELDARIA.FBSCtrl.Logic
{
	public class FBSChnlObjCollection : ObservableCollection<FBSChnlObj>, ISQLRowUpdate
	{
		public FBSChnlObjCollection( UnitIDType nUnitID )
		{
			try {
				UnitID = nUnitID;
				Attach();
			} catch ( Exception ex ) {
				LoggingHelper.ErrorLog( ex );
				Detach();
				throw ex;
			}
		}

		#region Notify Event Handler
		public UnitIDType UnitID { get; private set; }

		private void adpt_RowUpdated( object sender, System.Data.Common.RowUpdatedEventArgs e )
		{
			try {
				// A missing or non-numeric RID throws here and is only logged, so that update is
				// ignored.
				int RID = Convert.ToInt32( e.Row[ "RID" ] );
				EQPointObj objEQPoint = null;

				// The first channel whose lookup returns a point wins, so later channels holding
				// the same RID are never reached.
				foreach ( FBSChnlObj iterator in this ) {
					objEQPoint = iterator.QueryEQPointObj( RID );
					if ( objEQPoint != null ) break;
				}

				if ( objEQPoint != null && objEQPoint.BoxType != BOXTYPE.NONE ) {
					objEQPoint.OnNotifyDataChanged( e );
					DataParam.GetDB( UnitID ).OnDataChanged();
				}

			} catch ( Exception ex ) {
				LoggingHelper.ErrorLog( ex );
			}
		}

		private void OnNotifyDataAdapter( object sender, NotifyDataAdapterEventArgs e )
		{
			try {
				if ( e.IsCreated ) {
					e.DataAdapter.RowUpdated += new EventHandler<System.Data.Common.RowUpdatedEventArgs>( adpt_RowUpdated );
				}
				else {
					e.DataAdapter.RowUpdated -= new EventHandler<System.Data.Common.RowUpdatedEventArgs>( adpt_RowUpdated );
				}
			} catch ( Exception ex ) {
				LoggingHelper.ErrorLog( ex );
			}
		}
		#endregion

		#region ISQLRowUpdate 成員

		public void Attach()
		{
			DataParam.GetDB( UnitID ).RegisterNotify( FBSPointObj.TableName, new EventHandler<NotifyDataAdapterEventArgs>( OnNotifyDataAdapter ) );
		}

		public void Detach()
		{
			DataParam.GetDB( UnitID ).UnregisterNotify( FBSPointObj.TableName, new EventHandler<NotifyDataAdapterEventArgs>( OnNotifyDataAdapter ) );
		}

		public void EnableUpdate( UnitIDType nUnitID )
		{
			Attach();
		}

		public void DisableUpdate()
		{
			Detach();
		}

		#endregion

		/// <summary>
		/// Linear scan that returns the first channel with the given number, or null when none
		/// matches.
		/// </summary>
		public FBSChnlObj QueryFBSChnlObj( int nChannel )
		{
			foreach ( FBSChnlObj eqChanel in this ) {
				if ( eqChanel.Channel == nChannel ) {
					return eqChanel;
				}
			}
			return null;
		}
	}
}
