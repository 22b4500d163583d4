using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Net;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.NetworkConfig;
using MELDARIA.FirmUpdate;
using MELDARIA.LANVEMEX.Manager;
using System.IO;

namespace MELDARIA.LANVEMEXNetwork
{
	public partial class VersionCheck : UserControl, IPropertyPage
	{
		#region Member Variables

		private const string m_sKeyNameForSettings = "DocumentSettings";
		private static readonly string m_sAppNameForSettings = Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
		private TCPIPSettingCollection m_tscDraft;
		private TCPIPSettingCollection m_tscTarget;
		private TCPIPSettingCollection m_tscValid;
		private TCPIPSettingCollection m_tscInvalid;
		private TCPIPSettingInfo m_tsiActive;
		private WaitForFinish m_dlgWaitForFinish;
		private int m_nStoredDataNo;
		private string m_sBackupFilePath;
		private TimerHelper m_thTimeout;
		private List<DataConnectManager> m_lstDataConnectManager = new List<DataConnectManager>();
		private List<DataSyncManager> m_lstDataSyncManager = new List<DataSyncManager>();
		private List<FirmUpdateManagerFor2008SP> m_lstFirmUpdateManagerFor2008SP = new List<FirmUpdateManagerFor2008SP>();
		private List<FirmUpdateManagerFor2012C> m_lstFirmUpdateManagerFor2012C = new List<FirmUpdateManagerFor2012C>();
		private List<VersionConfig> m_lstQueryVersion = new List<VersionConfig>();
		private List<ConsoleVersionConfig> m_lstQueryConsoleVersion = new List<ConsoleVersionConfig>();
		private List<string> m_lstDataFilePath = new List<string>();

		#endregion

		#region Constractor Destractor Finalizer

		/// <summary>
		/// Constractor
		/// </summary>
		/// <param name="tscDraft">Connect setting data for calling source</param>
		/// <param name="tscTarget">Connect setting data for setting results</param>
		public VersionCheck( TCPIPSettingCollection tscDraft, TCPIPSettingCollection tscTarget )
		{
			try
			{
				InitializeComponent();

				m_tscDraft = tscDraft;
				m_tscTarget = tscTarget;
				m_tscValid = new TCPIPSettingCollection();
				m_tscInvalid = new TCPIPSettingCollection();
				m_lvValid.ItemsSource = m_tscValid;
				m_lvInvalid.ItemsSource = m_tscInvalid;
				m_tsiActive = null;
				m_btnAdd.IsEnabled = false;
				m_thTimeout = new TimerHelper();
				// Timer id 1 must match the id used in m_thTimeout.Start in OnNotifyDisconnect.
				m_thTimeout.RegisterTimer( 1, OnRefreshTimeout );

				// Set UI Text
				m_btnRefresh.Content = LANVEMEX.Data.Properties.Resources.NW_REFRESH_A;
				m_tbFoundUnit.Text = LANVEMEX.Data.Properties.Resources.NW_FOUNDUNIT;
				m_btnAdd.Content = LANVEMEX.Data.Properties.Resources.NW_ADD_A;
				m_btnRemove.Content = LANVEMEX.Data.Properties.Resources.NW_REMOVE_A;
				m_btnBackup.Content = LANVEMEX.Data.Properties.Resources.BU_BACKUPDATA_A;
				m_btnUpdate.Content = LANVEMEX.Data.Properties.Resources.BU_FIRMWARE_A;
				m_tbControllable.Text = LANVEMEX.Data.Properties.Resources.NW_CONTROLLABLE_UNIT;
				m_gvhProductName.Header = LANVEMEX.Data.Properties.Resources.NW_PRODUCTNAME;
				m_tbUncontrollable.Text = LANVEMEX.Data.Properties.Resources.NW_UNCONTROLLABLE_UNIT;
				m_gvhProductName2.Header = LANVEMEX.Data.Properties.Resources.NW_PRODUCTNAME;
				m_gvhStatus2.Header = LANVEMEX.Data.Properties.Resources.NW_STATUS;
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
				// Logged and then rethrown so that the page is not created half-initialised.
				throw excep;
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// The eventhandler called when the selection of the target listview is changed.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void m_lvValid_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			try
			{
				OnListViewSelectionChanged( m_lvValid, m_lvInvalid, false );
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// The eventhandler called when the selection of the deriving listview is changed.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void m_lvInvalid_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			try
			{
				OnListViewSelectionChanged( m_lvInvalid, m_lvValid, true );
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// The eventhandler called when the add Button is clicked.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event argument</param>
		private void m_btnAdd_Click( object sender, RoutedEventArgs e )
		{
			try
			{
				IPSettingDlg ipSettingDlg = new IPSettingDlg( m_tscTarget );
				ipSettingDlg.Title = LANVEMEX.Data.Properties.Resources.IP_ADD_TARGETUNIT;
				ipSettingDlg.Owner = ParentSheet;
				if( true == ipSettingDlg.ShowDialog() )
				{
					m_lstQueryVersion.Add( new VersionConfig( ipSettingDlg.HostAddress, DoResultVersionConfig ) );

					m_dlgWaitForFinish = new WaitForFinish( LANVEMEX.Data.Properties.Resources.MES_GETTINGINFO );
					m_dlgWaitForFinish.Owner = ParentSheet;
					// Blocks until the version callback for the added address closes the dialog.
					m_dlgWaitForFinish.ShowDialog();
				}
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// The eventhandler called when the remove Button is clicked.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event argument</param>
		private void m_btnRemove_Click( object sender, RoutedEventArgs e )
		{
			// Returns true only when tisi was found in the given collection and removed from it
			// and from m_tscTarget.
			Func<TCPIPSettingInfo, TCPIPSettingCollection, ListView, bool> function = (tisi, collection, lv) =>
			{
				bool ret = false;
				if (tisi != null)
				{
					int index = collection.IndexOf( tisi );
					if (0 <= index)
					{
						ret = true;
						collection.Remove( tisi );
						m_tscTarget.Remove( tisi );
						// Keeps the selection on the neighbouring row. With 3 items and index 2
						// removed, 2 items remain, so the selection moves to index 1. When the
						// list becomes empty the index is -1 and the buttons are disabled instead.
						if (index >= collection.Count)
						{
							index = collection.Count - 1;
						}
						if (0 <= index)
						{
							lv.SelectedIndex = index;
						}
						else
						{
							m_btnRemove.IsEnabled = false;
							m_btnUpdate.IsEnabled = false;
						}
					}
				}
				return ret;
			};

			try
			{
				bool isExistD2100 = false;
				// Removing a unit from the valid list rebuilds both lists only when that list
				// becomes empty. Removing from the invalid list always rebuilds them.
				if (function( m_tsiActive, m_tscValid, m_lvValid ) && (m_tscValid.Count < 1))
				{
					isExistD2100 = true;
				}

				if (function( m_tsiActive, m_tscInvalid, m_lvInvalid ))
				{
					isExistD2100 = true;
				}

				if(isExistD2100)
				{
					// Both lists are rebuilt from m_tscTarget, which the lambda has already
					// pruned, so the removed unit does not reappear.
					m_tscValid.Clear();
					m_tscInvalid.Clear();
					CheckOlderVersion( m_tscValid, m_tscInvalid );

					RefreshListControl();
				}
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// 指定のアドレスから、非対応TCPIPSettingInfoを取得する。
		/// </summary>
		/// <param name="ipaTarget">対象アドレス</param>
		/// <returns>対応TCPIPSettingInfoオブジェクト</returns>
		private TCPIPSettingInfo GetInfoFromIPAddress( IPAddress ipaTarget )
		{
			// Only the unsupported list is searched, so a status text is set only for units in
			// that list. For any other address this returns null and the caller skips the update.
			foreach (TCPIPSettingInfo tisi in m_tscInvalid)
			{
				if (tisi.HostAddress.Equals( ipaTarget ))
				{
					return tisi;
				}
			}

			return null;
		}

		/// <summary>
		/// Events called when the Backup button is clicked.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void m_btnBackup_Click( object sender, RoutedEventArgs e )
		{
			try
			{
				TCPIPSettingInfo tisi = m_tsiActive;
				if (tisi.SystemName.CompareTo( LabeledEnumAttribute.GetLabel( MODELNAME.D_2008SP ) ) == 0)
				{
					DoBackup2008SP( tisi );
				}
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// Events called when the Firmware Update button is clicked.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void m_btnUpdate_Click( object sender, RoutedEventArgs e )
		{
			try
			{
				TCPIPSettingInfo tisi = m_tsiActive;
				if (tisi.SystemName.CompareTo( LabeledEnumAttribute.GetLabel( MODELNAME.D_2008SP ) ) == 0)
				{
					ConfirmBackup dlgConfirmBackup = new ConfirmBackup();
					dlgConfirmBackup.Owner = ParentSheet;
					if (true == dlgConfirmBackup.ShowDialog())
					{
						if (dlgConfirmBackup.ResultAction == ConfirmBackup.ResultActionType.Update)
						{
							DoUpdate2008SP( tisi );
						}
						else if (dlgConfirmBackup.ResultAction == ConfirmBackup.ResultActionType.Backup)
						{
							DoBackup2008SP( tisi );
						}
					}
				}
				else if (tisi.SystemName.CompareTo( LabeledEnumAttribute.GetLabel( MODELNAME.D_2012C ) ) == 0)
				{
					DoUpdate2012C( tisi );
				}
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// Event called when the updated Configuration Data is received.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnNotifyReceivedConfigData( object sender, NotifyDataSyncEventArgs e )
		{
			try
			{
				m_lstDataFilePath.Add( e.FilePath );
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// Event called when connected to unit side and negotiated environment.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnNotifyPrepared( object sender, NotifyDataSyncEventArgs e )
		{
			try
			{
				// The sync must be told to continue before the status is updated. Here the counter
				// restarts at 1, the base for the percentages in OnNotifyReceivedStoredData.
				e.DataSyncState.Continue();
				TCPIPSettingInfo tisi = GetInfoFromIPAddress(e.DataSyncState.TargetIPAddress);
				if(null != tisi)
				{
					tisi.StatusString = string.Format( "{0}(3%)", LANVEMEX.Data.Properties.Resources.MES_INBACKUP );
					m_nStoredDataNo = 1;
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		/// <summary>
		/// Event called when the backup Data is received.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnNotifyReceivedStoredData( object sender, NotifyDataSyncEventArgs e )
		{
			try
			{
				m_lstDataFilePath.Add( e.FilePath );

				// Set Progress rate
				TCPIPSettingInfo tisi = GetInfoFromIPAddress( e.DataSyncState.TargetIPAddress );
				if (null != tisi)
				{
					// Progress is an estimate from the file count: OnNotifyPrepared shows 3% and
					// sets the counter to 1, so the first stored file shows 6% and the tenth shows
					// 33%. Any count of 33 or more would give 102% or more, so it is capped at
					// 100.
					int nProgress = ((m_nStoredDataNo + 1) * 3);
					if (nProgress > 100)
					{
						nProgress = 100;
					}

					tisi.StatusString = string.Format( "{0}({1}%)", LANVEMEX.Data.Properties.Resources.MES_INBACKUP, nProgress );
					m_nStoredDataNo++;
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		/// <summary>
		/// Event called when all of the backup Data is received.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnNotifyBulkReceived( object sender, NotifyDataSyncEventArgs e )
		{
			try
			{
				// Disconnecting after the bulk receive raises the disconnected event, which
				// completes the backup in EndBackup.
				e.DataSyncState.Disconnect( true );
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		/// <summary>
		/// Event called when connection between PC side client and the server becomes disconnected.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnNotifyBulkRxDisconnected( object sender, NotifyDataSyncEventArgs e )
		{
			try
			{
				EndBackup( e.DataSyncState );
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		/// <summary>
		/// Event called when the Socket is closed.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnNotifyBulkRxClosed( object sender, NotifyDataSyncEventArgs e )
		{
			try
			{
				// Enable Button again
				m_btnUpdate.IsEnabled = true;
				TCPIPSettingInfo tisi = GetInfoFromIPAddress( e.DataSyncState.TargetIPAddress );
				if (null != tisi)
				{
					tisi.StatusString = LANVEMEX.Data.Properties.Resources.VER_MES_NOREPLY;
				}
				// A closed socket ends the backup without writing a file. The temporary files are
				// still deleted.
				AbortBackup( e.DataSyncState );
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		/// <summary>
		/// Event called when the firmware update is in progress on the 2008SP.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">>Event arguments</param>
		private void OnNotifyUpdateProgress( object sender, NotifyFirmUpdateFor2008SPEventArgs e )
		{
			try
			{
				TCPIPSettingInfo tisi;
				tisi = GetInfoFromIPAddress( e.DataTransferState.TargetIPAddress );
				if (tisi != null && e.DataTransferState.WaitMode == WAITMODE.Reboot)
				{
					tisi.StatusString = LANVEMEX.Data.Properties.Resources.VER_MES_RESTARTING;
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		/// <summary>
		/// The eventhandler when reboot of the 2008SP is completed.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnNotifyUpdateCompleted( object sender, NotifyFirmUpdateFor2008SPEventArgs e )
		{
			try
			{
				EndUpdate( e.DataTransferState );
				// After a 2008SP update, a connection is opened to finish the reboot sequence.
				BeginFinalize( e.DataTransferState.TargetIPAddress );
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		/// <summary>
		/// The eventhandler when Firmware is updated, but completion of a reboot of the 2008SP is lost.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnNotifyAbortedEvent( object sender, NotifyFirmUpdateFor2008SPEventArgs e )
		{
			try
			{
				if (null != m_tsiActive)
				{
					m_tsiActive.StatusString = "";
				}
				string strMessage = null;
				switch (e.DataTransferState.ErrorCode)
				{
					case ERRORCODE.BADREPLY:
						strMessage = Properties.Resources.BADREPLY;
						break;
					case ERRORCODE.CHECKERROR:
						strMessage = Properties.Resources.CHECKERROR;
						break;
					case ERRORCODE.CONNECTERROR:
						strMessage = Properties.Resources.CONNECTERROR_2008SP;
						break;
					case ERRORCODE.CONNECTRESET:
						strMessage = Properties.Resources.CONNECTRESET_2008SP;
						break;
					case ERRORCODE.FTPERROR:
						strMessage = Properties.Resources.FTPERROR_2008SP;
						break;
					case ERRORCODE.FIREWALLERROR:
						strMessage = Properties.Resources.FIREWALLERROR_2008SP;
						break;
					case ERRORCODE.NOREPLY:
						strMessage = Properties.Resources.NOREPLY_2008SP;
						break;
					case ERRORCODE.REBOOTERROR:
						strMessage = Properties.Resources.REBOOTERROR_2008SP;
						break;
					case ERRORCODE.WRITEERROR:
						strMessage = Properties.Resources.WRITEERROR_2008SP;
						break;
				}
				// The wait dialog is closed before the error message is shown. Error codes that
				// are not listed show no message.
				EndUpdate( e.DataTransferState );
				if (null != strMessage)
				{
					MessageBox.Show(ParentSheet, strMessage, "D-2000 Series", MessageBoxButton.OK, MessageBoxImage.Information);
				}
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// The eventhandler called when the firmware update is in progress on the 2012C.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">>Event arguments</param>
		private void OnNotifyUpdateProgress( object sender, NotifyFirmUpdateFor2012CEventArgs e )
		{
			try
			{
				TCPIPSettingInfo tisi;
				tisi = GetInfoFromIPAddress( e.DataTransferState.TargetIPAddress );
				if (tisi != null && e.DataTransferState.WaitMode == WAITMODE.Reboot)
				{
					tisi.StatusString = LANVEMEX.Data.Properties.Resources.VER_MES_RESTARTING;
				}
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// The eventhandler when reboot of the 2012C is completed.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnNotifyUpdateCompleted( object sender, NotifyFirmUpdateFor2012CEventArgs e )
		{
			try
			{
				EndUpdate( e.DataTransferState );

				TCPIPSettingInfo tisi = GetInfoFromIPAddress( e.DataTransferState.TargetIPAddress );
				if (null != tisi)
				{
					tisi.StatusString = LANVEMEX.Data.Properties.Resources.VER_MES_COMPLETED;
				}
				// After a 2012C update, all units are queried again so the lists show the new
				// version.
				BeginSearch();
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		/// <summary>
		/// The eventhandler when Firmware is updated, but completion of a reboot of the 2012C is lost.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnNotifyAbortedEvent( object sender, NotifyFirmUpdateFor2012CEventArgs e )
		{
			try
			{
				if (null != m_tsiActive)
				{
					m_tsiActive.StatusString = "";
				}
				string strMessage = null;
				switch (e.DataTransferState.ErrorCode)
				{
					case ERRORCODE.BADREPLY:
						strMessage = Properties.Resources.BADREPLY;
						break;
					case ERRORCODE.CHECKERROR:
						strMessage = Properties.Resources.CHECKERROR;
						break;
					case ERRORCODE.CONNECTERROR:
						strMessage = Properties.Resources.CONNECTERROR_2008SP;
						break;
					case ERRORCODE.CONNECTRESET:
						strMessage = Properties.Resources.CONNECTRESET_2008SP;
						break;
					case ERRORCODE.FTPERROR:
						strMessage = Properties.Resources.FTPERROR_2012C;
						break;
					case ERRORCODE.FIREWALLERROR:
						strMessage = Properties.Resources.FIREWALLERROR_2012C;
						break;
					case ERRORCODE.NOREPLY:
						strMessage = Properties.Resources.NOREPLY_2012C;
						break;
					case ERRORCODE.REBOOTERROR:
						strMessage = Properties.Resources.REBOOTERROR_2012C;
						break;
					case ERRORCODE.WRITEERROR:
						strMessage = Properties.Resources.WRITEERROR_2012C;
						break;
				}
				// The wait dialog is closed before the error message is shown. Error codes that
				// are not listed show no message.
				EndUpdate( e.DataTransferState );
				if (null != strMessage)
				{
					MessageBox.Show( ParentSheet, strMessage, "D-2000 Series", MessageBoxButton.OK, MessageBoxImage.Information );
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		/// <summary>
		/// Event called when the reboot of the 2012C is complete.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnNotifyRestartClose( object sender, NotifyDataConnectEventArgs e )
		{
			try
			{
				RemoveHandler( e.DataConnectState );
				// When the connection closes before the restart completes, the manager is
				// discarded and a new finalize connection is opened to the same address.
				m_lstDataConnectManager.Remove( e.DataConnectState );

				EndFinalize( e.DataConnectState, false );
				BeginFinalize( e.DataConnectState.IpaTarget );
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// Event called when we act with KA and the 2012C is complete.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnNotifyRestartComplete( object sender, NotifyDataConnectEventArgs e )
		{
			try
			{
				// Disconnects and marks the unit as completed, then re-enables Update.
				EndFinalize( e.DataConnectState, true );
				m_btnUpdate.IsEnabled = true;
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// Event called when DataConnectState become disconnected.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnNotifyDisconnect( object sender, NotifyDataConnectEventArgs e )
		{
			try
			{
				RemoveHandler( e.DataConnectState );
				m_lstDataConnectManager.Remove( e.DataConnectState );

				// The 2012C reboots because the 2012C does not restore the socket when reboot, and when reboot is complete, beginning the socket becomes unrested.
				// To reboot 2008SP first, for retrying the search even if raise a Disconnect event.
				m_thTimeout.Start( 1, 1000 );
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// Event called when the search button is clicked.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void m_btnRefresh_Click( object sender, RoutedEventArgs e )
		{
			try
			{
				BeginSearch();
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// Called when the version query of a unit has finished.
		/// </summary>
		/// <param name="cfgVersion">The information requested</param>
		/// <param name="bSuccess">Whether or not the confirmation has been completed</param>
		private void DoResultVersionConfig( VersionConfig cfgVersion, bool bSuccess )
		{
			try
			{
				if (true == bSuccess)
				{
					// The availability of the communication is distinguished in the Version of d2100
					TCPIPSettingInfo tsiResult = new TCPIPSettingInfo( cfgVersion.ResultConfig );
					tsiResult.VersionNo = cfgVersion.VersionNo;
					m_tscTarget.Add( tsiResult );
				}
				else
				{
					// 中止は、現時点で、リストに掲載する情報は、無い。
				}
				// Failed queries are removed from the list as well. Otherwise the pending count
				// would never reach zero and the wait dialog would never close.
				m_lstQueryVersion.Remove( cfgVersion );
				// The page finishes only after both the firmware-version queries and the
				// console-version queries have reported. Whichever callback runs last refreshes
				// the lists and closes the wait dialog.
				if (0 == m_lstQueryVersion.Count)
				{
					// Old version check
					CheckOlderVersion( m_tscValid, m_tscInvalid );

					if (0 == m_lstQueryConsoleVersion.Count)
					{
						RefreshListControl();
						if (null != m_dlgWaitForFinish)
						{
							m_dlgWaitForFinish.Close();
							m_dlgWaitForFinish = null;
						}

						// Newer version check
						if (CheckNewerVersion())
						{
							// The sheet is closed first. The notice is then queued on the
							// dispatcher with the sheet's owner window, so it is shown after the
							// close has been processed.
							ParentSheet.Close();
							Dispatcher.CurrentDispatcher.BeginInvoke(
								new Action<Window>( DispDetectNewerVersionMsgAsync ),
								DispatcherPriority.Normal,
								ParentSheet.Owner);
						}
					}
				}
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		private void DispDetectNewerVersionMsgAsync( Window wndOwner )
		{
			try
			{
				DetectNewerVersionMsg msg = new DetectNewerVersionMsg();
				msg.Owner = wndOwner;
				msg.ShowDialog();
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		/// <summary>
		/// Called when the console version query of a unit has finished.
		/// </summary>
		/// <param name="cfgVersion">The information requested</param>
		/// <param name="bSuccess">Whether or not the confirmation has been completed</param>
		private void DoResultConsoleVersionConfig( ConsoleVersionConfig cfgVersion, bool bSuccess )
		{
			try
			{
				if (true == bSuccess)
				{
					// The availability of the communication is distinguished in the Version of the d2100
					TCPIPSettingInfo tsiResult = new TCPIPSettingInfo( cfgVersion.ResultConfig );
					tsiResult.VersionNo = cfgVersion.VersionNo;
					m_tscTarget.Add( tsiResult );
				}
				else
				{
					// 中止は、現時点で、リストに掲載する情報は、無い。
				}
				m_lstQueryConsoleVersion.Remove( cfgVersion );
				if (0 == m_lstQueryConsoleVersion.Count)
				{
					// Old version check
					CheckOlderVersion( m_tscValid, m_tscInvalid );

					if (0 == m_lstQueryVersion.Count)
					{
						RefreshListControl();
						if (null != m_dlgWaitForFinish)
						{
							m_dlgWaitForFinish.Close();
							m_dlgWaitForFinish = null;
						}
					}
				}
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		/// <summary>
		/// Event called when the timeout is elapsed.
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="e">Event arguments</param>
		private void OnRefreshTimeout( object sender, EventArgs e )
		{
			try
			{
				DispatcherTimer timer = sender as DispatcherTimer;
				if (timer != null)
				{
					// The timer is stopped so the search runs only once for each disconnect.
					m_thTimeout.Stop( timer.Tag );
				}
				// The search is queued rather than called directly, because BeginSearch blocks on
				// a modal dialog and this handler should return first.
				Dispatcher.CurrentDispatcher.BeginInvoke( DispatcherPriority.Normal, new Action( BeginSearch ) );
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog( ex );
			}
		}

		#endregion

		#region Others subroutine

		/// <summary>
		/// Event called when selecting items in the list view.
		/// </summary>
		/// <param name="lvCurrent">List view object of the event publishing source</param>
		/// <param name="lvOther">Another list view object</param>
		/// <param name="bEnabled">The Boolean value expressing whether or not, button is enabled</param>
		private void OnListViewSelectionChanged( ListView lvCurrent, ListView lvOther, bool bEnabled )
		{
			Action<bool, bool, bool> setButtonEnabled = (bBackup, bUpdate, bRemove) =>
			{
				m_btnBackup.IsEnabled = bBackup;
				m_btnUpdate.IsEnabled = bUpdate;
				m_btnRemove.IsEnabled = bRemove;
			};

			if (null != lvCurrent.SelectedItem)
			{
				// bEnabled is true only when the selection is in the unsupported list. As a
				// result, Backup and Update can only be used on units from that list, while Remove
				// depends only on the version.
				m_tsiActive = lvCurrent.SelectedItem as TCPIPSettingInfo;
				if (m_tsiActive.SystemName.CompareTo( LabeledEnumAttribute.GetLabel( MODELNAME.D_2008SP ) ) == 0)
				{
					// A 2008SP unit at 0x02000000 or higher can be updated and removed. An older
					// one can be backed up only.
					if (m_tsiActive.VersionNo >= 0x02000000u)
					{
						setButtonEnabled( bEnabled, bEnabled, true );
					}
					else
					{
						setButtonEnabled( bEnabled, false, false );
					}
				}
				else if (m_tsiActive.SystemName.CompareTo( LabeledEnumAttribute.GetLabel( MODELNAME.D_2012C ) ) == 0)
				{
					// A 2012C unit below 0x03000000 cannot be changed here, and the user is told
					// to update the console.
					if (m_tsiActive.VersionNo >= 0x03000000u)
					{
						setButtonEnabled( false, bEnabled, true );
					}
					else
					{
						setButtonEnabled( false, false, false );
						MessageBox.Show( ParentSheet, Properties.Resources.CONSOLEUPDATE, "D-2000 Series", MessageBoxButton.OK, MessageBoxImage.Exclamation );
					}
				}
				else
				{
					setButtonEnabled( false, false, false );
				}

				// Cancels the selection of the price of the other side
				lvOther.SelectedIndex = -1;
			}
			else
			{
				// Buttons are disabled only when neither list has a selection.
				if (lvOther.SelectedItem == null)
				{
					setButtonEnabled( false, false, false );
				}
			}
		}

		/// <summary>
		/// Start communication with connected device.
		/// </summary>
		private void BeginSearch()
		{
			try
			{
				// All three collections are cleared before the new queries are queued, so results
				// are not mixed with the previous search.
				m_tscValid.Clear();
				m_tscInvalid.Clear();
				m_tscTarget.Clear();
				m_btnRemove.IsEnabled = false;
				m_btnUpdate.IsEnabled = false;

				// I send the information request to the D2008SP and D2012C one by one, wait and receive the reply.
				foreach (TCPIPSettingInfo tisi in m_tscDraft)
				{
					if (tisi.SystemName.CompareTo( LabeledEnumAttribute.GetLabel( MODELNAME.D_2008SP ) ) == 0)
					{
						m_lstQueryVersion.Add( new VersionConfig( tisi.meldariaIPCFG, DoResultVersionConfig ) );
					}
					else if (tisi.SystemName.CompareTo( LabeledEnumAttribute.GetLabel( MODELNAME.D_2012C ) ) == 0)
					{
						m_lstQueryConsoleVersion.Add( new ConsoleVersionConfig( tisi.meldariaIPCFG, DoResultConsoleVersionConfig ) );
					}
				}

				if (0 == m_lstQueryVersion.Count && 0 == m_lstQueryConsoleVersion.Count)
				{
					RefreshListControl();
					return;
				}

				m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.VER_MES_GETTINGVERSION;
				m_dlgWaitForFinish = new WaitForFinish( LANVEMEX.Data.Properties.Resources.MES_GETTINGINFO );
				m_dlgWaitForFinish.Owner = ParentSheet;
				// This call blocks until the last version callback closes the dialog. It is
				// shown only when at least one query is pending.
				m_dlgWaitForFinish.ShowDialog();
			}
			catch (System.Exception excep)
			{
				LoggingHelper.ErrorLog( excep );
			}
		}

		#endregion

		#region IPropertyPage Members

		public PropertySheet ParentSheet
		{
			get;
			set;
		}

		public string SheetTitle
		{
			get
			{
				return LANVEMEX.Data.Properties.Resources.VER_CHECK_FIRMWAREVERSION;
			}
		}

		/// <summary>
		/// Handling of ok for Next button on wizard.
		/// </summary>
		/// <returns>The Boolean value showing the results of a previous screen's exit process</returns>
		public bool OnSetActive()
		{
			// Deferred so the page is shown before the modal wait dialog opens.
			Dispatcher.CurrentDispatcher.BeginInvoke( DispatcherPriority.Normal, new Action( BeginSearch ) );

			return true;
		}

		/// <summary>
		/// Handling of active deactivate on wizard.
		/// </summary>
		/// <returns>The Boolean value showing the results of the current screen's exit process</returns>
		private bool OnSetInactive()
		{
			// 進捗UIが存在するので表示される寸前で処理を終わらせます。
			foreach( DataConnectManager dm in m_lstDataConnectManager )
			{
				if( null != dm )
				{	// Disconnecting Event handlers
					RemoveHandler( dm );
				}
			}
			m_lstDataConnectManager.Clear();

			foreach( DataSyncManager ds in m_lstDataSyncManager )
			{
				if( null != ds )
				{	// Disconnecting Event handlers
					RemoveHandler( ds );
				}
			}
			m_lstDataSyncManager.Clear();
			
			foreach(FirmUpdateManagerFor2008SP fm in m_lstFirmUpdateManagerFor2008SP)
			{
				if( null != fm )
				{	// Disconnecting Event handlers
					RemoveHandler( fm );
				}
			}
			m_lstFirmUpdateManagerFor2008SP.Clear();

			foreach (FirmUpdateManagerFor2012C fm in m_lstFirmUpdateManagerFor2012C)
			{
				if (null != fm)
				{	// Disconnecting Event handlers
					RemoveHandler( fm );
				}
			}
			m_lstFirmUpdateManagerFor2012C.Clear();

			return true;
		}

		/// <summary>
		/// Refresh of list control.
		/// </summary>
		private void RefreshListControl()
		{
			// Any unsupported unit blocks Next, even if supported units are also present.
			if (0 < m_tscInvalid.Count)
			{
				// There is a D2008SP old version. I can not use even one D2012C.
				m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.VER_MES_UNSUPPORTED_FIRMWARE;
				ParentSheet.EnableNextButton( false );
			}
			else if (1 > m_tscValid.Count)
			{
				m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.IP_MES_NOTFOUND_UNIT;
				ParentSheet.EnableNextButton( false );
			}
			else
			{
				bool bD2008SPExist = false;
				foreach (TCPIPSettingInfo tisi in m_tscValid)
				{
					if (tisi.SystemName.CompareTo( LabeledEnumAttribute.GetLabel( MODELNAME.D_2008SP ) ) == 0)
					{
						bD2008SPExist = true;
						break;
					}
				}
				// Next is allowed only when at least one supported 2008SP unit is present.
				// Supported 2012C units alone are not enough.
				if (bD2008SPExist)
				{
					// There is a D2008SP new version. Without including the 2100, can only update all units.
					m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.VER_MES_CONTROLLABLE_ALL;
					ParentSheet.EnableNextButton( true );
				}
				else
				{
					// There is only the 2012C or 2100.
					m_lblMessage.Text = LANVEMEX.Data.Properties.Resources.IP_MES_NOTFOUND_D2008SP;
					ParentSheet.EnableNextButton( false );
				}
			}
			m_tscValid.NotifyChange();
			m_tscInvalid.NotifyChange();
		}

		/// <summary>
		/// Handling of OnWizardBack on Property Sheet.
		/// </summary>
		/// <returns>OnWizardBack stopping message Boolean</returns>
		public bool OnWizardBack()
		{
			// Must do, for progress UI event not called since it is called by asynchronous event.
			return OnSetInactive();
		}

		/// <summary>
		/// Handling of OnWizardNext on Property Sheet.
		/// </summary>
		/// <returns>OnWizardNext stopping message Boolean</returns>
		public bool OnWizardNext()
		{
			// Must do, for progress UI event not called since it is called by asynchronous event.
			return OnSetInactive();
		}

		/// <summary>
		/// Handling of OnWizardFinish on Property Sheet.
		/// </summary>
		/// <returns>OnWizardFinish stopping message Boolean</returns>
		public bool OnWizardFinish()
		{
			return true;
		}

		public bool IsPageEnabled()
		{
			return true;
		}

		#endregion

		#region DataSyncManager Management

		/// <summary>
		/// Register event.
		/// </summary>
		/// <param name="ds">DataSyncManager object</param>
		private void AddHandler(DataSyncManager ds)
		{
			ds.NotifyBulkReceivedEvent += OnNotifyBulkReceived;
			ds.NotifyPreparedEvent += OnNotifyPrepared;
			ds.NotifyReceivedConfigDataEvent += OnNotifyReceivedConfigData;
			ds.NotifyReceivedStoredDataEvent += OnNotifyReceivedStoredData;
			ds.NotifyDisconnectedEvent += OnNotifyBulkRxDisconnected;
			ds.NotifyClosedEvent += OnNotifyBulkRxClosed;
		}

		/// <summary>
		/// Deregister event.
		/// </summary>
		/// <param name="ds">DataSyncManager object</param>
		private void RemoveHandler(DataSyncManager ds)
		{
			ds.NotifyBulkReceivedEvent -= OnNotifyBulkReceived;
			ds.NotifyPreparedEvent -= OnNotifyPrepared;
			ds.NotifyReceivedConfigDataEvent -= OnNotifyReceivedConfigData;
			ds.NotifyReceivedStoredDataEvent -= OnNotifyReceivedStoredData;
			ds.NotifyDisconnectedEvent -= OnNotifyBulkRxDisconnected;
			ds.NotifyClosedEvent -= OnNotifyBulkRxClosed;
		}

		/// <summary>
		/// To start a backup.
		/// </summary>
		/// <param name="ipaTarget">Backup Destination IP</param>
		private void BeginBackup( IPAddress ipaTarget, uint nFileVersion )
		{
			DataSyncManager ds = new DataSyncManager( ipaTarget, DataSyncType.TX_FOR_VER, nFileVersion );
			m_lstDataSyncManager.Add( ds );
			ds.IsInOrderToBackup = true;
			AddHandler( ds );
			ds.BeginConnect(); 

			TCPIPSettingInfo tisi = GetInfoFromIPAddress( ipaTarget );
			if (null != tisi)
			{
				tisi.StatusString = LANVEMEX.Data.Properties.Resources.MES_INBACKUP;
			}
		}

		/// <summary>
		/// To end a backup.
		/// </summary>
		/// <param name="ds">DataSyncManager object</param>
		private void EndBackup(DataSyncManager ds)
		{
			if (null != m_tsiActive)
			{
				m_tsiActive.StatusString = "";
			}
			if (null != ds)
			{	// Disconnecting Event handlers
				RemoveHandler( ds );
				m_lstDataSyncManager.Remove( ds );
			}

			// The wait dialog is closed before the completion message box, so the message box is
			// not hidden behind the modal dialog.
			if (null != m_dlgWaitForFinish)
			{
				m_dlgWaitForFinish.Close();
				m_dlgWaitForFinish = null;
			}

			// Restore the database with downloaded data and create a backup file
			LANVEMEXDocument lanvemexDocument = LANVEMEXDocument.GetDocument();
			// For 2008SP connect PC only
			lanvemexDocument.CreateBackupFile( m_sBackupFilePath, ds.GetTempDirectory(), ds.TargetIPAddress,ds.FileVersion );

			MessageBox.Show( ParentSheet, LANVEMEX.Data.Properties.Resources.VER_MES_COMPLETE_BACKUP, LANVEMEX.Data.Properties.Resources.VER_BACKUP_DATA, MessageBoxButton.OK );
			ds.DeleteTempFiles();
		}

		/// <summary>
		/// To end a backup.
		/// </summary>
		/// <param name="ds">DataSyncManager object</param>
		private void AbortBackup(DataSyncManager ds)
		{
			if (null != ds)
			{
				// Disconnecting Event handlers
				ds.NotifyBulkReceivedEvent -= OnNotifyBulkReceived;
				ds.NotifyPreparedEvent -= OnNotifyPrepared;
				ds.NotifyReceivedConfigDataEvent -= OnNotifyReceivedConfigData;
				ds.NotifyReceivedStoredDataEvent -= OnNotifyReceivedStoredData;
				ds.NotifyDisconnectedEvent -= OnNotifyBulkRxDisconnected;
				ds.NotifyClosedEvent -= OnNotifyBulkRxClosed;
			}

			if( null != m_dlgWaitForFinish )
			{
				m_dlgWaitForFinish.Close();
				m_dlgWaitForFinish = null;
			}

			ds.DeleteTempFiles();
		}

		#endregion

		#region FirmUpdateManager Management

		/// <summary>
		/// Register event.
		/// </summary>
		/// <param name="dm">FirmUpdateManagerFor2008SP object</param>
		private void AddHandler( FirmUpdateManagerFor2008SP dm )
		{
			dm.NotifyProgressEvent += OnNotifyUpdateProgress;
			dm.NotifyCompletedEvent += OnNotifyUpdateCompleted;
			dm.NotifyAbortedEvent += OnNotifyAbortedEvent;
		}

		/// <summary>
		/// Register event2012.
		/// </summary>
		/// <param name="dm">FirmUpdateManagerFor2012C object</param>
		private void AddHandler( FirmUpdateManagerFor2012C dm )
		{
			dm.NotifyProgressEvent += OnNotifyUpdateProgress;
			dm.NotifyCompletedEvent += OnNotifyUpdateCompleted;
			dm.NotifyAbortedEvent += OnNotifyAbortedEvent;
		}

		/// <summary>
		/// Deregister event.
		/// </summary>
		/// <param name="dm">FirmUpdateManagerFor2008SP object</param>
		private void RemoveHandler( FirmUpdateManagerFor2008SP dm )
		{
			dm.NotifyProgressEvent -= OnNotifyUpdateProgress;
			dm.NotifyCompletedEvent -= OnNotifyUpdateCompleted;
			dm.NotifyAbortedEvent -= OnNotifyAbortedEvent;
		}

		/// <summary>
		/// Deregister event2012.
		/// </summary>
		/// <param name="dm">FirmUpdateManagerFor2012C object</param>
		private void RemoveHandler( FirmUpdateManagerFor2012C dm )
		{
			dm.NotifyProgressEvent -= OnNotifyUpdateProgress;
			dm.NotifyCompletedEvent -= OnNotifyUpdateCompleted;
			dm.NotifyAbortedEvent -= OnNotifyAbortedEvent;
		}

		/// <summary>
		/// To start a update.
		/// </summary>
		/// <param name="ipaTarget">IP of update target</param>
		private void BeginUpdate2008SP( IPAddress ipaTarget )
		{
			FirmUpdateManagerFor2008SP fm = new FirmUpdateManagerFor2008SP( ipaTarget, 2011 );
			m_lstFirmUpdateManagerFor2008SP.Add( fm );

			// update start
			AddHandler( fm );
			fm.BeginConnect();

			TCPIPSettingInfo tisi = GetInfoFromIPAddress( ipaTarget );
			if (null != tisi)
			{
				tisi.StatusString = LANVEMEX.Data.Properties.Resources.VER_MES_UPDATE_FIRMWARE;
			}
		}

		/// <summary>
		/// To start a update2012.
		/// </summary>
		/// <param name="ipaTarget">IP of update target</param>
		private void BeginUpdate2012C( IPAddress ipaTarget )
		{
			FirmUpdateManagerFor2012C fm = new FirmUpdateManagerFor2012C( ipaTarget, 2011 );
			m_lstFirmUpdateManagerFor2012C.Add( fm );

			// update start
			AddHandler( fm );
			fm.BeginConnect();

			TCPIPSettingInfo tisi = GetInfoFromIPAddress( ipaTarget );
			if (null != tisi)
			{
				tisi.StatusString = LANVEMEX.Data.Properties.Resources.VER_MES_UPDATE_FIRMWARE;
			}
		}
		/// <summary>
		/// To end a update.
		/// </summary>
		/// <param name="dm">FirmUpdateManagerFor2008SP object</param>
		private void EndUpdate( FirmUpdateManagerFor2008SP dm )
		{
			if( null != dm )
			{	// Disconnecting Event handlers
				RemoveHandler( dm );
				m_lstFirmUpdateManagerFor2008SP.Remove( dm );
			}

			if( null != m_dlgWaitForFinish )
			{
				m_dlgWaitForFinish.Close();
				m_dlgWaitForFinish = null;
			}
		}

		/// <summary>
		/// To end a update2012.
		/// </summary>
		/// <param name="dm">FirmUpdateManagerFor2012C object</param>
		private void EndUpdate(FirmUpdateManagerFor2012C dm)
		{
			if (null != dm)
			{	// Disconnecting Event handlers
				RemoveHandler( dm );
				m_lstFirmUpdateManagerFor2012C.Remove( dm );
			}

			if (null != m_dlgWaitForFinish)
			{
				m_dlgWaitForFinish.Close();
				m_dlgWaitForFinish = null;
			}
		}

		#endregion

		#region DataConnectManager Management

		/// <summary>
		/// Register event.
		/// </summary>
		/// <param name="dc">DataConnectManager object</param>
		private void AddHandler(DataConnectManager dc)
		{
			dc.NotifyCloseEvent += OnNotifyRestartClose;
			dc.NotifyCompleteEvent += OnNotifyRestartComplete;
			dc.NotifyDisconnectEvent += OnNotifyDisconnect;
		}

		/// <summary>
		/// Deregister event.
		/// </summary>
		/// <param name="dc">DataConnectManager object</param>
		private void RemoveHandler(DataConnectManager dc)
		{
			dc.NotifyCloseEvent -= OnNotifyRestartClose;
			dc.NotifyCompleteEvent -= OnNotifyRestartComplete;
			dc.NotifyDisconnectEvent -= OnNotifyDisconnect;
		}

		/// <summary>
		/// To start a reboot.
		/// </summary>
		/// <param name="ipaTarget">IP of reboot target</param>
		private void BeginFinalize(IPAddress ipaTarget)
		{
			// The connection is opened for no unit of the document (NONE), whichever update path
			// called this.
			DataConnectManager dc = new DataConnectManager( UnitIDType.NONE, ipaTarget);
			m_lstDataConnectManager.Add( dc );
			AddHandler( dc );
			dc.BeginConnect();
		}

		/// <summary>
		/// To end a reboot.
		/// </summary>
		/// <param name="dc">DataConnectManager object</param>
		/// <param name="bWithDisconnect">The Boolean value showing whether or not, disconnect</param>
		private void EndFinalize(DataConnectManager dc, bool bWithDisconnect)
		{
			if (null != dc)
			{
				// update termination
				if (bWithDisconnect)
				{
					dc.ReleasePCConnection();
					dc.Disconnect( true );

					// The end of the 'completed' display
					TCPIPSettingInfo tisi = GetInfoFromIPAddress( dc.IpaTarget );
					if (null != tisi)
					{
						tisi.StatusString = LANVEMEX.Data.Properties.Resources.VER_MES_COMPLETED;
					}
				}
			}
		}

		#endregion

		#region 2008SP/2012C Management

		/// <summary>
		/// For 2008SP and 2012C update process.
		/// </summary>
		/// <param name="tisi">Update TCPIP setting information</param>
		private void DoUpdate2008SP( TCPIPSettingInfo tisi )
		{
			BeginUpdate2008SP( tisi.HostAddress );
			m_dlgWaitForFinish = new WaitForFinish( LANVEMEX.Data.Properties.Resources.MES_INFIRMUPDATE );
			m_dlgWaitForFinish.Owner = ParentSheet;
			// Blocks until EndUpdate closes the dialog from a completed or aborted event.
			m_dlgWaitForFinish.ShowDialog();
		}

		/// <summary>
		/// For 2008SP and 2012C update process.
		/// </summary>
		/// <param name="tisi">Update TCPIP setting information</param>
		private void DoUpdate2012C(TCPIPSettingInfo tisi)
		{
			BeginUpdate2012C( tisi.HostAddress );
			m_dlgWaitForFinish = new WaitForFinish( LANVEMEX.Data.Properties.Resources.MES_INFIRMUPDATE );
			m_dlgWaitForFinish.Owner = ParentSheet;
			m_dlgWaitForFinish.ShowDialog();
		}

		/// <summary>
		/// For 2008SP backup process.
		/// </summary>
		/// <param name="tisi">Update TCPIP setting information</param>
		private void DoBackup2008SP( TCPIPSettingInfo tisi )
		{
			// Open a save dialog box
			System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
			string strFilter = "D-2000 Files (*.d8t)|*.d8t|";
			string strAll = "|";
			string strDefaultExt = "d8t";
			dlg.Filter = (strFilter + strAll);
			dlg.DefaultExt = strDefaultExt;
			// Starts in the last folder stored in the profile and falls back to the personal
			// directory.
			dlg.InitialDirectory = ProfileHelper.GetProfileString( m_sAppNameForSettings, m_sKeyNameForSettings, "LastSelectedFolderName", ProfileHelper.GetPersonalDirectory() );
			dlg.FilterIndex = 0;

			// Upload or download by the specified 2008SP and Database and take over the setting value
			if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// Path and directory of first saved file
				m_sBackupFilePath = dlg.FileName;

				// Get version to be backup depending on the version of the firmware
				uint nVersion = DataConst.FileVersion;
				// Picks the backup file format from the unit's firmware version. Below 0x01010000
				// gives format 2, below 0x02000000 gives 3, below 0x02010000 gives 5, and below
				// 0x04000000 gives 8. At 0x04000000 or above, DataConst.FileVersion is kept.
				if (tisi.VersionNo < 0x01010000u)
				{
					nVersion = 2u;
				}
				else if (tisi.VersionNo < 0x02000000u)
				{
					nVersion = 3u;
				}
				else if (tisi.VersionNo < 0x02010000u)
				{
					nVersion = 5u;
				}
				else if (tisi.VersionNo < 0x04000000u)
				{
					nVersion = 8u;
				}

				BeginBackup( tisi.HostAddress, nVersion );
				m_dlgWaitForFinish = new WaitForFinish( LANVEMEX.Data.Properties.Resources.MES_INBACKUP );
				m_dlgWaitForFinish.Owner = ParentSheet;
				// Blocks until EndBackup or AbortBackup closes the dialog.
				m_dlgWaitForFinish.ShowDialog();
			}
		}

		#endregion

		#region Check version

		/// <summary>
		/// Determine if there is a call for a upgrade procedure.
		/// </summary>
		/// <param name="lstAvailable">Respond to a newer version</param>
		/// <param name="lstUnavailable">Respond to the old version</param>
		/// <returns>True of the target unit of old version does not exist, false is exist</returns>
		public bool CheckOlderVersion( TCPIPSettingCollection lstAvailable ,TCPIPSettingCollection lstUnavailable )
		{
			bool bRet = true;
			foreach(TCPIPSettingInfo tisi in m_tscTarget)
			{
				if (tisi.SystemName.CompareTo( LabeledEnumAttribute.GetLabel( MODELNAME.D_2008SP ) ) == 0)
				{
					// d2008say
					if (tisi.VersionNo < DataConst.VersionOf2008SP)
					{
						if( false == lstUnavailable.Contains( tisi ) )
						{
							lstUnavailable.Add( tisi );
						}
						bRet = false;
					}
					else
					{
						// It exists it without a doubt
						if( false == lstAvailable.Contains( tisi ) )
						{
							lstAvailable.Add( tisi );
						}
					}
				}
				else if (tisi.SystemName.CompareTo( LabeledEnumAttribute.GetLabel( MODELNAME.D_2012C ) ) == 0)
				{
					// d2012say
					if (tisi.VersionNo < DataConst.VersionOf2012C)
					{
						if (false == lstUnavailable.Contains( tisi ))
						{
							lstUnavailable.Add( tisi );
						}
						bRet = false;
					}
					else
					{
						// It exists it without a doubt
						if (false == lstAvailable.Contains( tisi ))
						{
							lstAvailable.Add( tisi );
						}
					}
				}
			}
			// The lists are notified here only when an unsupported unit was found. Otherwise
			// RefreshListControl raises the notification.
			if( false == bRet )
			{
				lstAvailable.NotifyChange();
				lstUnavailable.NotifyChange();
			}
			return bRet;
		}

		/// <summary>
		/// Check if there is a unit that requires the prompt for an upgrade of the application.
		/// </summary>
		/// <returns>True means a mismatch, false means a match</returns>
		public bool CheckNewerVersion()
		{
			bool ret = false;

			foreach (TCPIPSettingInfo tisi in m_tscTarget)
			{
				// Only a 2008SP unit whose version is strictly above the supported version counts
				// as newer. 2012C units are not checked.
				if (tisi.SystemName.CompareTo( LabeledEnumAttribute.GetLabel( MODELNAME.D_2008SP ) ) == 0 &&
					tisi.VersionNo > DataConst.VersionOf2008SP)
				{
					ret = true;
					break;
				}
			}

			return ret;
		}
		#endregion
	}
}
