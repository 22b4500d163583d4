/*
 * Bindable objects that show the monitor-select state of each console and channel and keep it in
 * line with the dynamic database tables. MonitorSelectStatusObjCollection loads one
 * MonitorSelectStatusObj per row of the monitor-select status table. It then registers with
 * DataDynamic so that every data adapter for that table reports row updates to it. On an update it
 * raises a property change on the matching object and copies the status into the request table
 * when the two differ. It also works out again, for each console, whether any monitor is selected,
 * and asks for a clear-button state change when that flag flips. MonitorClearBtnStateObj is a
 * bindable flag for that button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.ComponentModel;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data {
	#region MonitorSelectStatusObj
	//-----------------------------------------------------
	// MonitorSelectStatusObj
	//-----------------------------------------------------
	public class MonitorSelectStatusObj : INotifyPropertyChanged {
		//--------------------------------------------------
		// private fields
		//--------------------------------------------------
		public static readonly string TableName = DataDynamic.TableName.DBStatusMonitorSelectStatus.ToString();
		/// <summary>
		/// Backing delegate for PropertyChanged, which adds and removes handlers through custom
		/// accessors.
		/// </summary>
		private event PropertyChangedEventHandler	_NotifyPropertyChanged;

		//--------------------------------------------------
		// constructor
		//--------------------------------------------------
		public MonitorSelectStatusObj( UnitIDType nUnitID, int nRID, ConsoleIDType nConsoleID, CHAREA nChArea, int nChannel ) {
			try {
				UnitID = nUnitID;
				RID = nRID;
				ConsoleID = nConsoleID;
				ChArea = nChArea;
				Channel = nChannel;
			}
			catch ( Exception ex ) {
				LoggingHelper.ErrorLog( ex );
				throw ex;
			}
		}

		//--------------------------------------------------
		// properties
		//--------------------------------------------------
		public UnitIDType UnitID { get; private set; }
		public int RID { get; private set; }
		public ConsoleIDType ConsoleID { get; private set; }
		public CHAREA ChArea { get; private set; }
		public int Channel { get; private set; }
		/// <summary>
		/// The getter reads the status table, while the setter writes the request table and flags
		/// the row for sending. Setting the value therefore does not change what the getter returns
		/// until the status row is updated.
		/// </summary>
		public bool IsSelectingMonitor {
			get {
				DBStatusMonitorSelectStatus db = DataDynamic.GetDB( UnitID ).DBStatusMonitorSelectStatus;
				return ( db == null ) ? false : db.IsSelectingMonitor( RID );
			}
			set {
				DBStatusMonitorSelectRequest dbReq = DataDynamic.GetDB( UnitID ).DBStatusMonitorSelectRequest;
				if ( dbReq != null ) {
					// -1 means there is no request row for this console, area and channel, and
					// then the set does nothing.
					int nRID = dbReq.GetRID( ConsoleID, ChArea, Channel );
					if ( nRID != -1 ) {
						dbReq.SetSelectingMonitor( nRID, value );
						DataDynamic.GetDB( UnitID ).SetSendFlag( DataDynamic.TableName.DBStatusMonitorSelectRequest.ToString(), nRID );
					}
				}
			}
		}
		/// <summary>
		/// Reads and writes the request table only. Unlike the IsSelectingMonitor setter, this
		/// setter does not flag the row for sending.
		/// </summary>
		public bool IsRequestingMonitor {
			get {
				DBStatusMonitorSelectRequest dbReq = DataDynamic.GetDB( UnitID ).DBStatusMonitorSelectRequest;
				if ( dbReq != null ) {
					int nRID = dbReq.GetRID( ConsoleID, ChArea, Channel );
					if ( nRID != -1 ) {
						return dbReq.IsSelectingMonitor( nRID );
					}
				}
				return false;
			}
			set {
				DBStatusMonitorSelectRequest dbReq = DataDynamic.GetDB( UnitID ).DBStatusMonitorSelectRequest;
				if ( dbReq != null ) {
					int nRID = dbReq.GetRID( ConsoleID, ChArea, Channel );
					if ( nRID != -1 ) {
						dbReq.SetSelectingMonitor( nRID, value );
					}
				}
			}
		}
		#region INotifyPropertyChanged members
		//--------------------------------------------------
		// public methods
		//--------------------------------------------------
		public void NotifyPropertyChange(string sPropertyName) {
		   if (_NotifyPropertyChanged != null)
			   _NotifyPropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
		}

		//--------------------------------------------------
		// public methods
		//--------------------------------------------------
		public void OnNotifyDataChanged( object state ) {
			// Only IsSelectingMonitor is raised, so bindings to IsRequestingMonitor are not
			// refreshed here.
			NotifyPropertyChange( "IsSelectingMonitor" );
		}

		//--------------------------------------------------
		// public events
		//--------------------------------------------------
		public virtual event PropertyChangedEventHandler PropertyChanged {
			add { _NotifyPropertyChanged += value; }
			remove { _NotifyPropertyChanged -= value; }
		}
		#endregion
	}
	#endregion

	#region MonitorSelectStatusObjCollection
	//-----------------------------------------------------
	// MonitorSelectStatusObjCollection
	//-----------------------------------------------------
	public class MonitorSelectStatusObjCollection : ObservableCollection<MonitorSelectStatusObj> {
		//--------------------------------------------------
		// constructor
		//--------------------------------------------------
		public MonitorSelectStatusObjCollection( UnitIDType nUnitID, DataDynamic dbDynamic ) {
			try {
				UnitID = nUnitID;
				DBDynamic = dbDynamic;
				Dictionary<string, object> dicWhere = new Dictionary<string, object>();
				// The keys name the columns to read, and the values are placeholders, in the same
				// way GetCobraBundleNo builds its selection. The third argument is null.
				dicWhere["CONSOLEUNITID"] = 0;
				dicWhere["CHAREA"] = 0;
				dicWhere["CH"] = 0;
				DataTable dtMonitorSelectStatus = dbDynamic.GetSelectedValues( MonitorSelectStatusObj.TableName, dicWhere, null );
				if ( dtMonitorSelectStatus != null ) {
					foreach ( object obj in dtMonitorSelectStatus.Rows ) {
						DataRow drStatus = obj as DataRow;
						if ( drStatus != null ) {
							int nRID = Convert.ToInt32( drStatus["RID"] );
							ConsoleIDType nConsoleID = (ConsoleIDType)Convert.ToInt32( drStatus["CONSOLEUNITID"] );
							CHAREA nChArea = (CHAREA)Convert.ToInt32( drStatus["CHAREA"] );
							int nChannel = Convert.ToInt32( drStatus["CH"] );
							Add( new MonitorSelectStatusObj( nUnitID, nRID, nConsoleID, nChArea, nChannel ) );
						}
					}
					// Every console starts as not assigned. This only happens when the table was
					// read, so with a null table the dictionary stays empty.
					foreach ( ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration() ) {
						m_dicMonitorAssigned[nConsoleID] = false;
					}
				}
				// Notifications are registered after loading, so every update has its objects
				// already in the collection.
				Attach();
			}
			catch ( Exception ex ) {
				LoggingHelper.ErrorLog( ex );
				// Unregisters before the error is passed on, so a failed collection receives no
				// adapter events.
				Detach();
				throw ex;
			}
		}
		//--------------------------------------------------
		// properties
		//--------------------------------------------------
		protected UnitIDType UnitID { get; private set; }
		public Dictionary<ConsoleIDType, bool> MonitorAssigned { get { return m_dicMonitorAssigned; } }
		private DataDynamic DBDynamic { get; set; }
		//--------------------------------------------------
		// fields
		//--------------------------------------------------
		private Dictionary<ConsoleIDType, bool> m_dicMonitorAssigned = new Dictionary<ConsoleIDType,bool>();
		//--------------------------------------------------
		// event porcs
		//--------------------------------------------------
		private void adpt_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e) {
			try {
				// The object is found by a linear search on RID. Updates for RIDs not in the
				// collection are ignored.
				int nRID = Convert.ToInt32( e.Row["RID"] );
				MonitorSelectStatusObj objData = null;
				foreach ( MonitorSelectStatusObj obj in this ) {
					if ( obj.RID == nRID ) {
						objData = obj;
						break;
					}
				}
				if ( objData != null ) {
					objData.OnNotifyDataChanged( e );
					// 画面同期用
					bool bRequestMonitor = objData.IsSelectingMonitor;
					bool bReqeustingMonitor = objData.IsRequestingMonitor;
					// When the status shows a selection that the request does not,
					// ChangeMonitorSelect is called for this console, area and channel on this
					// unit.
					if ( bRequestMonitor && !bReqeustingMonitor ) {
						DataDynamic.GetDB( UnitID ).ChangeMonitorSelect( objData.ConsoleID, UnitID, objData.ChArea, objData.Channel );
					}
					if ( bReqeustingMonitor != bRequestMonitor ) {
						// Brings the request in line with the status. This setter does not flag
						// the row for sending.
						objData.IsRequestingMonitor = bRequestMonitor;
					}
					// MonitorClear Enable/Disable検索用
					foreach ( ConsoleIDType nConsoleID in DataConst.ConsoleIDEnumeration() ) {
						// For each console, checks whether any object in the collection is
						// selecting a monitor. This is repeated on every row update.
						bool bAssigned = false;
						foreach ( MonitorSelectStatusObj statusObj in this ) {
							if ( statusObj != null ) {
								if ( statusObj.ConsoleID == nConsoleID ) {
									if ( statusObj.IsSelectingMonitor ) {
										bAssigned = true;
										break;
									}
								}
							}
						}
						if ( m_dicMonitorAssigned[nConsoleID] != bAssigned ) {
							m_dicMonitorAssigned[nConsoleID] = bAssigned;
							// Stops at the first existing unit whose ChangeMonitorClearBtnState
							// returns true.
							foreach ( UnitIDType nUnitID in DataConst.UnitIDEnumeration () ) {
								if ( DataStatic.IsExistingUnitID( nUnitID ) ) {
									if ( DataDynamic.GetDB( nUnitID ).ChangeMonitorClearBtnState( nConsoleID ) ) {
										break;
									}
								}
							}
						}
					}
				}
			}
			catch ( Exception ex ) {
				// Errors are logged and not passed on to the caller.
				LoggingHelper.ErrorLog( ex );
			}
		}
		//--------------------------------------------------
		// event procs
		//--------------------------------------------------
		private void OnNotifyDataAdapter( object sender, NotifyDataAdapterEventArgs e ) {
			try {
				if ( e.IsCreated ) {
					// Each created adapter gets the handler, and an adapter that is reported
					// otherwise has it removed.
					e.DataAdapter.RowUpdated += adpt_RowUpdated;
				}
				else {
					e.DataAdapter.RowUpdated -= adpt_RowUpdated;
				}
			}
			catch ( Exception ex ) {
				LoggingHelper.ErrorLog( ex );
			}
		}
		//--------------------------------------------------
		// public methods
		//--------------------------------------------------
		public void Attach() {
			if ( DBDynamic != null ) {
				DBDynamic.RegisterNotify( MonitorSelectStatusObj.TableName, OnNotifyDataAdapter );
			}
		}
		public void Detach() {
			if ( DBDynamic != null ) {
				DBDynamic.UnregisterNotify( MonitorSelectStatusObj.TableName, OnNotifyDataAdapter );
			}
		}
		/// <summary>
		/// Returns the first object matching console, area and channel, or null if there is none.
		/// </summary>
		public MonitorSelectStatusObj QueryMonitorSelectObj(ConsoleIDType nConsoleID, CHAREA nChArea, int nChannel) {
			foreach ( MonitorSelectStatusObj msso in this ) {
				if ( msso.ConsoleID == nConsoleID ) {
					if ( msso.ChArea == nChArea ) {
						if ( msso.Channel == nChannel ) {
							return msso;
						}
					}
				}
			}
			return null;
		}
	}
	#endregion

	#region MonitorClearBtnStateObj
	//-----------------------------------------------------
	// MonitorClearBtnStateObj
	//-----------------------------------------------------
	public class MonitorClearBtnStateObj : INotifyPropertyChanged {
		//--------------------------------------------------
		// constructor
		//--------------------------------------------------
		public MonitorClearBtnStateObj( MonitorIDType nMonitorID ) {
			try {
				MonitorID = nMonitorID;
				// Setting the property here raises PropertyChanged, but no handler can be attached
				// yet during construction.
				IsEnableMonitorClear = false;
			}
			catch ( Exception ex ) {
				// Unlike the other constructors, this one logs the error and does not pass it on.
				LoggingHelper.ErrorLog( ex ); 
			}
		}
		//--------------------------------------------------
		// properties
		//--------------------------------------------------
		protected MonitorIDType MonitorID { get; private set; }
		public bool IsEnableMonitorClear {
			get {
				return m_bSelecting;
			}
			set {
				// Every set raises the change event, even when the value is the same.
				m_bSelecting = value;
				if ( this._NotifyPropertyChanged != null ) {
					this._NotifyPropertyChanged( this, new PropertyChangedEventArgs( "IsEnableMonitorClear" ) );
				}
			}
		}
		//--------------------------------------------------
		// fields
		//--------------------------------------------------
		private bool								m_bSelecting;
		//--------------------------------------------------
		#region INotifyPropertyChanged members
		private event PropertyChangedEventHandler	_NotifyPropertyChanged;
		//--------------------------------------------------
		// public events
		//--------------------------------------------------
		public virtual event PropertyChangedEventHandler PropertyChanged {
			add { _NotifyPropertyChanged += value; }
			remove { _NotifyPropertyChanged -= value; }
		}
		#endregion
	}
	#endregion

	#region NotifyMonitorSelectChangedEventArgs
	//-----------------------------------------------------
	// NotifyMonitorSelectChangedEventArgs
	//-----------------------------------------------------
	public class NotifyMonitorSelectChangedEventArgs : EventArgs {
		public NotifyMonitorSelectChangedEventArgs( UnitIDType nUnitID, CHAREA nChArea, int nChannel ) {
			UnitID = nUnitID;
			ChArea = nChArea;
			Channel = nChannel;
		}
		public UnitIDType UnitID { get; private set; }
		public CHAREA ChArea { get; private set; }
		public int Channel { get; private set; }
	}
	#endregion
}
