/*
 * Runs a WPF window that synchronizes data between the PC and a set of units, one DataSyncManager
 * per unit, and reacts to each manager's notification events as the sync moves through its states.
 * Most handlers act only when TrueForAllSyncStatus finds every manager in the matching state, so
 * whichever manager reports last triggers the next step. The chain runs OnConfirm (slot check,
 * then Continue), OnPrepared (direction setup, Update button), OnBulkReceived (edit managers),
 * OnFinalizeSync (FinalizeSyncAsync) and OnCompleted (completion UI and close). m_cmCurrent ties
 * the unit list to the memory list and to the direction radio buttons. Managers leave
 * m_lstCommManager through RemoveStatus or OnRecreated, and the window closes once that list is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Manager;
using MELDARIA.NetworkConfig;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;
using System.Windows.Threading;
using System.Windows.Input;
using System.Net;
using System.ComponentModel;

namespace MELDARIA.LANVEMEXNetwork
{
	/// <summary>
	/// DataSyncWnd.xaml の相互作用ロジック
	/// </summary>
	public partial class DataSyncWnd : Window
	{
		/// <summary>
		/// Unit ID checked in OnCompleted; when a manager for it is present, every other unit's ID
		/// is passed with it to DataStatic.CloneSetup.
		/// </summary>
		private const UnitIDType TRACE_UNIT_ID = (UnitIDType)1;

		/// <summary>
		/// Managers that have raised NotifySuccessionEvent since the last bulk receive; when its
		/// count reaches m_lstCommManager's count, NotifyBulkReceivedEvent is raised outward.
		/// OnBulkReceived clears it before re-subscribing.
		/// </summary>
		private List<DataSyncManager> m_lstWaitEditManConnect = new List<DataSyncManager>();

		// 再接続時に使う同期方向 (NONEなら毎回選ぶ) と、選んだ方向を呼び出し元に返す先
		private DIRECTION m_nForceDirection = DIRECTION.NONE;
		/// <summary>
		/// May be null, in which case m_rdbChecked does not report the chosen direction.
		/// </summary>
		private Action<DIRECTION> m_dlgChangeForceDirection;

		/// <summary>
		/// Chains to the list constructor first, so handlers and list views exist before the forced
		/// direction is stored; PrepareUpdating applies it to every manager when it is not NONE.
		/// </summary>
		public DataSyncWnd(List<DataSyncManager> lstCommManager, DIRECTION nForceDirection, Action<DIRECTION> dlgChangeForceDirection)
			: this(lstCommManager)
		{
			m_nForceDirection = nForceDirection;
			m_dlgChangeForceDirection = dlgChangeForceDirection;
		}

		/// <summary>
		/// D2000本体との通信処理管理の配列を指定してオブジェクトを初期化します。
		/// </summary>
		/// <param name="lstCommManager">D2000本体との通信処理管理の配列</param>
		public DataSyncWnd(List<DataSyncManager> lstCommManager)
		{
			try
			{
				InitializeComponent();

				// The window keeps its own list, so RemoveStatus and OnRecreated change only this
				// list and not the caller's; the managers themselves are shared.
				m_lstCommManager = new List<DataSyncManager>();
				foreach (DataSyncManager dm in lstCommManager)
				{
					// Events are hooked before the manager joins the list; DataSyncWnd_Closed
					// unhooks only the managers still in the list at that time.
					AddHandler(dm);

					m_lstCommManager.Add(dm);
				}

				// Stays hidden until CheckUpdateButton shows it from PrepareUpdating.
				m_btnUpdate.Visibility = Visibility.Hidden;
				// Built from the caller's list, which holds the same managers as m_lstCommManager
				// at this point.
				m_lvUnits.ItemsSource = new DataCommUnitStatusCollection(lstCommManager);

				Title = LANVEMEX.Data.Properties.Resources.SYNC_COMMUNICATION;
				m_gvhItem.Header = LANVEMEX.Data.Properties.Resources.SYNC_ITEM;
				m_gvhStatus.Header = LANVEMEX.Data.Properties.Resources.SYNC_STATUS;
				m_gvhDirection.Header = LANVEMEX.Data.Properties.Resources.SYNC_DIRECTION;
				m_gvhPCDate.Header = LANVEMEX.Data.Properties.Resources.SYNC_DATE_PC;
				m_gvhUnitDate.Header = LANVEMEX.Data.Properties.Resources.SYNC_DATE_UNIT;
				m_gvhProgress.Header = LANVEMEX.Data.Properties.Resources.SYNC_PROGRESS;
				
				m_expDetail.Header = LANVEMEX.Data.Properties.Resources.SYNC_DETAIL;
				m_gvhItem2.Header = LANVEMEX.Data.Properties.Resources.SYNC_ITEM;
				m_gvhStatus2.Header = LANVEMEX.Data.Properties.Resources.SYNC_STATUS;
				m_gvhDirection2.Header = LANVEMEX.Data.Properties.Resources.SYNC_DIRECTION;
				m_gvhPCDate2.Header = LANVEMEX.Data.Properties.Resources.SYNC_DATE_PC;
				m_gvhUnitDate2.Header = LANVEMEX.Data.Properties.Resources.SYNC_DATE_UNIT;

				m_rdbPC.Content = LANVEMEX.Data.Properties.Resources.SYNC_CHECK_PC;
				m_rdbUnit.Content = LANVEMEX.Data.Properties.Resources.SYNC_CHECK_UNIT;

				m_btnUpdate.Content = LANVEMEX.Data.Properties.Resources.SYNC_UPDATE;
				m_btnCancel.Content = LANVEMEX.Data.Properties.Resources.CANCEL;
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
				// Logs, then rethrows, so the caller still sees the construction fail.
				throw error;
			}
		}

		/// <summary>
		/// Raised, deferred through the dispatcher, once every manager has reported succession, and
		/// also with null arguments from FinalizeSyncAsync when a manager's ConfigDirection is
		/// SPtoPC; handlers must accept a null argument.
		/// </summary>
		public event EventHandler<NotifyDataSyncEventArgs> NotifyBulkReceivedEvent;

		/// <summary>
		/// Raised with null arguments from FinalizeSyncAsync when some manager's 0xFF memory status
		/// has direction SPtoPC.
		/// </summary>
		public event EventHandler<NotifyDataSyncEventArgs> NotifyReceivedStaticEvent;

		private void DataSyncWnd_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Selecting the first row raises m_lvUnits_SelectionChanged, which fills the
				// memory list and the direction group.
				m_lvUnits.SelectedIndex = 0;
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		private void DataSyncWnd_Closing(object sender, CancelEventArgs e)
		{
			try
			{
				// DataSyncWndの閉じるイベントは失敗を想定してない
				e.Cancel = false;

				// With an empty list this returns true, so once OnAborted or OnClosed has removed
				// every manager their Close call passes through here without being cancelled.
				bool bAllSucceed = TrueForAllSyncStatus(SyncStatus.Succeed);

				// 全て成功している場合はキャンセルしない
				if (!bAllSucceed)
				{
					// ×ボタンが押されたら全ての通信を終了
					foreach(DataSyncManager dsm in m_lstCommManager)
					{
						// Each abort is expected to end in OnAborted or OnClosed, which remove the
						// manager and close the window when the last one is gone.
						dsm.AbortSync();
					}

					// This close is cancelled and the controls are disabled so nothing can be
					// restarted while the aborts run.
					e.Cancel = true;
					m_btnUpdate.IsEnabled = false;
					m_btnCancel.IsEnabled = false;
					m_rdbPC.IsEnabled = false;
					m_rdbUnit.IsEnabled = false;
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		private void DataSyncWnd_Closed(object sender, EventArgs e)
		{
			try
			{
				// 閉じるときはイベントを解除する
				foreach (DataSyncManager dm in m_lstCommManager)
				{
					// Managers already dropped by RemoveStatus or replaced in OnRecreated are not
					// in the list and are not unhooked here.
					RemoveHandler(dm);
				}

				// スロット設定をチェックして通信しなかった場合
				if (m_bBadSlotConfig)
				{
					// m_bBadSlotConfig is set only in OnConfirm, when a Connect-type manager fails
					// its slot check.
					MessageBox.Show(this,
						LANVEMEX.Data.Properties.Resources.SYNC_MES_PRECONDITIONERROR + "\n" + LANVEMEX.Data.Properties.Resources.SYNC_MES_STOPCONNECT,
						"D-2000 Series",
						MessageBoxButton.OK,
						MessageBoxImage.Warning);
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		/// <summary>
		/// The button has two roles: it starts the sync while any manager has not succeeded, and
		/// after OnCompleted relabels it, it closes the window with DialogResult true.
		/// </summary>
		private void m_btnUpdate_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!TrueForAllSyncStatus(SyncStatus.Succeed))
				{
					// 最初にラジオボタンを操作不可能に
					m_rdbPC.IsEnabled = false;
					m_rdbUnit.IsEnabled = false;
					// Hidden until PrepareUpdating shows it again for the next decision.
					m_btnUpdate.Visibility = Visibility.Hidden;

					// Updateボタンを押した、次のステップので許可文待ち
					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						// The next step arrives through OnConfirm once every manager reaches
						// CheckedSlot.
						dsm.BeginSync();
					}
				}
				else
				{
					DialogResult = true;
					Close();
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		private void m_lvUnits_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// Events whose source is not a ListView are ignored.
				ListView lvUnits = e.OriginalSource as ListView;
				if (lvUnits == null)
				{
					return;
				}

				DataSyncStatusInfo dcsi = lvUnits.SelectedItem as DataSyncStatusInfo;
				if (dcsi == null)
				{
					return;
				}

				m_cmCurrent = null;
				foreach(DataSyncManager dm in m_lstCommManager)
				{
					// Matches the row's Selection value against each manager's local ID; a row
					// with Selection 2 picks the manager whose GetLocalID is 2. With no match,
					// m_cmCurrent stays null and the memory list is left as it was.
					if (dcsi.Selection == (int)dm.GetLocalID())
					{
						m_cmCurrent = dm;
						break;
					}
				}
				if (m_cmCurrent == null)
				{
					return;
				}
				
				// A new memory collection has no selection, so the current memory is cleared and
				// the direction group applies to the whole unit.
				m_lvParameters.ItemsSource = new DataCommMemoryStatusCollection(m_cmCurrent);
				m_dcsiCurrentParam = null;

				// 方向
				m_gbDirection.Header = String.Format(LANVEMEX.Data.Properties.Resources.SYNC_UNITNO_ALLMEMORY, (int)m_cmCurrent.GetLocalID());
				// Here MIXED falls into the default branch and hides both buttons, unlike
				// CheckRadioButtons, which shows them unchecked.
				switch (dcsi.Direction)
				{
					case DIRECTION.PCtoSP:
						m_rdbPC.IsChecked = true;
						m_rdbPC.Visibility = Visibility.Visible;
						m_rdbUnit.Visibility = Visibility.Visible;
						break;
					case DIRECTION.SPtoPC:
						m_rdbUnit.IsChecked = true;
						m_rdbPC.Visibility = Visibility.Visible;
						m_rdbUnit.Visibility = Visibility.Visible;
						break;
					default:
						m_rdbPC.Visibility = Visibility.Hidden;
						m_rdbUnit.Visibility = Visibility.Hidden;
						break;
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		private void m_lvParameters_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				ListView lvParams = e.OriginalSource as ListView;
				if (lvParams == null)
				{
					return;
				}

				DataSyncStatusInfo dcsi = lvParams.SelectedItem as DataSyncStatusInfo;
				if (dcsi == null)
				{
					// Relies on m_cmCurrent having been set by a unit selection.
					m_gbDirection.Header = String.Format(LANVEMEX.Data.Properties.Resources.SYNC_UNITNO_ALLMEMORY, (int)m_cmCurrent.GetLocalID());
					return;
				}
				m_dcsiCurrentParam = dcsi;

				// 方向
				if (dcsi.Selection == 0xFF)
				{
					m_gbDirection.Header = String.Format(LANVEMEX.Data.Properties.Resources.SYNC_UNITNO_NAME, (int)m_cmCurrent.GetLocalID());
				}
				else if (dcsi.Selection == 0)
				{
					m_gbDirection.Header = String.Format(LANVEMEX.Data.Properties.Resources.SYNC_UNITNO_EDITDATA, (int)m_cmCurrent.GetLocalID());
				}
				else
				{
					m_gbDirection.Header = String.Format(LANVEMEX.Data.Properties.Resources.SYNC_UNITNO_MEMORY, (int)m_cmCurrent.GetLocalID(), dcsi.Selection);
				}
				switch (m_dcsiCurrentParam.Direction)
				{
					case DIRECTION.PCtoSP:
						m_rdbPC.IsChecked = true;
						m_rdbPC.Visibility = Visibility.Visible;
						m_rdbUnit.Visibility = Visibility.Visible;
						break;
					case DIRECTION.SPtoPC:
						m_rdbUnit.IsChecked = true;
						m_rdbPC.Visibility = Visibility.Visible;
						m_rdbUnit.Visibility = Visibility.Visible;
						break;
					default:
						m_rdbPC.Visibility = Visibility.Hidden;
						m_rdbUnit.Visibility = Visibility.Hidden;
						break;
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		private void m_lvUnits_GotFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				// nID stays 0 when no memory row was selected, and then the header is not
				// rewritten.
				UnitIDType nID = 0;

				// フォーカスが当たったときの選択を無効に
				if (m_dcsiCurrentParam != null)
				{
					nID = m_cmCurrent.GetLocalID();
				}

				m_lvParameters.SelectedItem = null;
				m_dcsiCurrentParam = null;
				if (m_gbDirection.Header != null && nID != 0)
				{
					m_gbDirection.Header = String.Format(LANVEMEX.Data.Properties.Resources.SYNC_UNITNO_ALLMEMORY, (int)nID);
				}

				ListViewItem lvi = e.OriginalSource as ListViewItem;
				if (lvi != null)
				{
					// Queued rather than called directly, so the radio buttons are set after this
					// focus event has been handled.
					Dispatcher.CurrentDispatcher.BeginInvoke(new Action<DataSyncStatusInfo>(CheckRadioButtons),
						DispatcherPriority.Normal,
						lvi.Content as DataSyncStatusInfo);
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		/// <summary>
		/// Applies a direction chosen with a radio button to every unit row, every manager's
		/// memories and the caller's callback, then recomputes the selected unit's summary and
		/// copies its direction to the other units still needing a sync.
		/// </summary>
		private void m_rdbChecked(object sender, RoutedEventArgs e)
		{
			Action<DIRECTION> act = (nDirection) =>
				{
					m_cmCurrent.GetDataUnitCommStatus();

					// ユニットの状況
					foreach (DataSyncStatusInfo dcsi in m_lvUnits.ItemsSource as DataCommUnitStatusCollection)
					{
						// Rows whose ConfigDirection is NONE keep it, and only rows with an OK
						// connection take the new direction.
						if (dcsi.ConfigDirection != DIRECTION.NONE)
						{
							dcsi.ConfigDirection = nDirection;
						}
						if (dcsi.ConnectStatus == CONNECTSTATUS.OK)
						{
							dcsi.Direction = nDirection;
						}
					}
					
					foreach (DataSyncManager dm in m_lstCommManager)
					{
						dm.CheckAllDirection(nDirection);
					}

					if (m_dlgChangeForceDirection != null)
					{
						m_dlgChangeForceDirection(nDirection);
					}
				};

			try
			{
				RadioButton rdb = e.OriginalSource as RadioButton;
				// Compared by reference; a Checked event from any other source skips the direction
				// change but still runs the summary below.
				if (rdb == m_rdbPC)
				{
					act(DIRECTION.PCtoSP);
				}
				else if (rdb == m_rdbUnit)
				{
					act(DIRECTION.SPtoPC);
				}

				DataSyncStatusInfo lviSelect = m_lvUnits.SelectedItem as DataSyncStatusInfo;
				if (lviSelect != null)
				{
					// The summary is recomputed only when the unit reports a difference: all
					// memories PCtoSP gives PCtoSP, all SPtoPC gives SPtoPC, anything else MIXED.
					if (m_cmCurrent.HasDifferenceStatus())
					{
						if (m_cmCurrent.TrueForAllDirection(DIRECTION.PCtoSP))
						{
							lviSelect.Direction = DIRECTION.PCtoSP;
						}
						else if (m_cmCurrent.TrueForAllDirection(DIRECTION.SPtoPC))
						{
							lviSelect.Direction = DIRECTION.SPtoPC;
						}
						else
						{
							lviSelect.Direction = DIRECTION.MIXED;
						}
					}
				}
				// The selected unit's 0xFF status becomes the master for SyncDirection; if several
				// managers share the UnitID, the last one in the list wins.
				DataSyncStatusInfo dssiMaster = null;
				foreach (DataSyncManager dsm in m_lstCommManager)
				{
					if (dsm.UnitID == lviSelect.UnitID)
					{
						dssiMaster = dsm.GetDataMemoryCommStatus(0xFF);
					}
				}

				if (dssiMaster != null)
				{
					// 連動する機器を変更する
					SyncDirection(dssiMaster);
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		private void m_lvUnits_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				m_expDetail.IsExpanded = !m_expDetail.IsExpanded;
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}


		// データ同期開始時に呼ばれる
		private void OnConfirm(object sender, NotifyDataSyncEventArgs e)
		{
			try
			{
				// Acts only once every manager reports CheckedSlot, so the slot dialog appears
				// once for the whole set.
				if (TrueForAllSyncStatus(SyncStatus.CheckedSlot))
				{
					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						// A Connect-type manager with a bad slot configuration closes the window
						// at once; for other types the unit-to-PC choice is disabled and the loop
						// stops at that manager.
						if (!dsm.CheckSlotConfig())
						{
							if (dsm.DSType == DataSyncType.Connect)
							{
								// 事前にエラー。特殊な場合だが不正な状態で通信に入っていることになる
								m_bBadSlotConfig = true;
								Close();
								// 変更なし
								return;
							}
							else
							{
								// スロット設定が不正な場合、ユニットからパラメータをもらうことはできない
								m_rdbUnit.IsEnabled = false;
								break;
							}
						}
					}

					Dictionary<UnitIDType, MELDARIA.NetworkConfig.SlotStatusInfoCollection> dictionSlotStatus;
					// The direction comes from the manager that raised this event and chooses
					// which CreateSlotStatus overload builds the dictionary.
					if (e.DataSyncState.ConfigDirection == DIRECTION.PCtoSP)
					{
						dictionSlotStatus = SlotStatusDlg.CreateSlotStatus();
					}
					else
					{
						dictionSlotStatus = SlotStatusDlg.CreateSlotStatus(true);
					}
					
					// Starts as true so that with an empty dictionary no dialog is shown and every
					// manager continues.
					bool? bRet = true;
					if (dictionSlotStatus.Count > 0)
					{
						m_dlgSlotStatus = new SlotStatusDlg(dictionSlotStatus);
						m_dlgSlotStatus.Owner = this;
						bRet = m_dlgSlotStatus.ShowDialog();
					}
					// m_dlgSlotStatus is null here if OnClosed closed the dialog while ShowDialog
					// was running, and then nothing more is done.
					if (dictionSlotStatus.Count < 1 || m_dlgSlotStatus != null)
					{
						if (bRet == true)
						{
							foreach (DataSyncManager dsm in m_lstCommManager)
							{
								dsm.Continue();
							}
						}
						else
						{
							Close();
						}

						// Cleared so a later OnClosed does not try to close a dialog that has
						// already returned.
						m_dlgSlotStatus = null;
					}
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		// データ同期の準備ができたら呼ばれる
		private void OnPrepared(object sender, NotifyDataSyncEventArgs e)
		{
			try
			{
				PrepareUpdating();
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		private void OnNotifySuccessionEvent(object sender, NotifyDataSyncEventArgs e)
		{
			try
			{
				// The handler removes itself so each manager is counted once per subscription made
				// in OnBulkReceived.
				e.DataSyncState.NotifySuccessionEvent -= OnNotifySuccessionEvent;
				m_lstWaitEditManConnect.Add(e.DataSyncState);
				// With three managers, the third call makes both counts 3 and the outward event is
				// queued with that last manager's arguments.
				if (m_lstCommManager.Count == m_lstWaitEditManConnect.Count && NotifyBulkReceivedEvent != null)
				{
					// The delegate is bound to the handlers subscribed now; handlers added before
					// the queued call runs are not invoked.
					Dispatcher.CurrentDispatcher.BeginInvoke(
							(Action<object, NotifyDataSyncEventArgs>)NotifyBulkReceivedEvent.Invoke,
							DispatcherPriority.Normal,
							new object[] { this, e });
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		// バルクデータを受け取ったら呼ばれる
		private void OnBulkReceived(object sender, NotifyDataSyncEventArgs e)
		{
			try
			{
				// Acts only once every manager has received its bulk data.
				if (TrueForAllSyncStatus(SyncStatus.CompleteBulkRX))
				{
					m_lstWaitEditManConnect.Clear();
					
					// 接続中の装置毎に作成する場合
					UnitIDType nUnitID = 0;
					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						nUnitID = dsm.UnitID;
						break;					
					}
					// nUnitID stays 0 only when the list is empty, and then no edit manager is
					// started.
					if (nUnitID != 0)
					{
						// The document moves to the remote preset of the first manager's unit
						// before the edit managers begin.
						int nRemotePresetNo = DataStatic.GetDB(nUnitID).GetRemotePresetNo();
						LANVEMEXDocument.GetDocument().ChangeMemory(nRemotePresetNo, false, false, false);

						foreach (DataSyncManager dsm in m_lstCommManager)
						{
							dsm.BeginEditManager();

							// Subscribed after BeginEditManager; OnNotifySuccessionEvent
							// unsubscribes itself when it fires.
							dsm.NotifySuccessionEvent += OnNotifySuccessionEvent;
						}
					}
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		// 終了前の同期処理を行う
		private void FinalizeSyncAsync()
		{
			try
			{
				// Runs on the dispatcher queue from OnFinalizeSync; the wait cursor is restored
				// when the using block ends, even on an exception.
				using (ChangeCursor cc = new ChangeCursor(Cursors.Wait))
				{
					LANVEMEXDocument docLANVEMEX = LANVEMEXDocument.GetDocument();

					Dictionary<UnitIDType, IPAddress> dictUnit = new Dictionary<UnitIDType, IPAddress>();
					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						// Maps each connected unit to the address its manager talks to; a later
						// manager with the same UnitID overwrites the entry.
						dictUnit[dsm.UnitID] = dsm.TargetIPAddress;
					}

					Dictionary<UnitIDType, bool> dictionEnable = new Dictionary<UnitIDType, bool>();
					// Checks every possible unit ID against each connected unit's database; an ID
					// is recorded as enabled only when it is connected but that database does not
					// mark it enabled. If units 1 and 3 are connected and unit 1's database does
					// not enable 3, entry 3 becomes true.
					foreach (UnitIDType nIDMax in DataConst.UnitIDEnumeration())
					{

						foreach (UnitIDType nID in dictUnit.Keys)
						{
							// 台数を取得
							bool bMaxEnable = DataStatic.GetDB(nID).IsEnableUnitID(nIDMax);

							// 接続できた装置情報を更新
							bool bEnable = dictUnit.ContainsKey(nIDMax);
							if (bMaxEnable != bEnable)
							{
								if (bEnable)
								{
									dictionEnable[nIDMax] = bEnable;
								}
							}
						}
					}

					// 接続できた装置のみ
					foreach (KeyValuePair<UnitIDType, bool> kvp in dictionEnable)
					{
						if (kvp.Value == false)
						{
							// 削除するのはプロジェクトに無いものだけ
							if (docLANVEMEX.GetProcessor(kvp.Key) == null)
							{
								DataStatic.SetEnableProcessorID(kvp.Key, kvp.Value);
								DataStatic.SetProcessorIPAddress(kvp.Key, new IPAddress(new byte[] { 0, 0, 0, 0 }));
								IsUnitGlobalDataChanged = true;
							}
						}
						else
						{
							// Enables the processor ID in the shared data and marks the global
							// unit data as changed.
							DataStatic.SetEnableProcessorID(kvp.Key, kvp.Value);
							IsUnitGlobalDataChanged = true;
						}
					}

					// IPアドレスを更新
					{
						Dictionary<UnitIDType, IPAddress> dictionIP = new Dictionary<UnitIDType, IPAddress>();
						IPAddress ipade = new IPAddress(new byte[] { 0, 0, 0, 0 });
						// Compares, for each possible ID and each connected unit's database, the
						// stored address (all-zero when null) with the connected address (all-zero
						// when not connected); an ID is recorded only when they differ and the
						// connected address is not all-zero.
						foreach (UnitIDType nIDMax in DataConst.UnitIDEnumeration())
						{
							foreach (UnitIDType nID in dictUnit.Keys)
							{
								// 台数分をフィルタにかける
								IPAddress ipaddressMax = DataStatic.GetDB(nID).CheckProcessorIPAddress(nIDMax);
								if (ipaddressMax == null)
								{
									ipaddressMax = ipade;
								}
								IPAddress ipaddress = ipade;
								if (dictUnit.ContainsKey(nIDMax))
								{
									ipaddress = dictUnit[nIDMax];
								}

								if ((ipaddressMax.Equals(ipaddress) == false) && (ipaddress.Equals(ipade) == false))
								{
									dictionIP[nIDMax] = ipaddress;
								}
							}
						}

						foreach (KeyValuePair<UnitIDType, IPAddress> kvp in dictionIP)
						{
							if (kvp.Value.Equals(ipade))
							{
								// 削除するのはプロジェクトに無いものだけ
								if (docLANVEMEX.GetProcessor(kvp.Key) == null)
								{
									DataStatic.SetProcessorIPAddress(kvp.Key, kvp.Value);
									IsUnitGlobalDataChanged = true;
								}
							}
							else
							{
								// Stores the newly seen address for the unit and marks the global
								// unit data as changed.
								DataStatic.SetProcessorIPAddress(kvp.Key, kvp.Value);
								IsUnitGlobalDataChanged = true;
							}
						}
					}


					List<UnitIDType> lst = new List<UnitIDType>();
					foreach (UnitIDType nUintID in dictUnit.Keys)
					{
						lst.Add(nUintID);
					}

					// 同期動作のコンフィグに更新を要ける場合
					if (DataStatic.SyncUnitGlobalData(lst))
					{
						IsUnitGlobalDataChanged = true;
					}

					if (IsUnitGlobalDataChanged)
					{
						// Any change to the global unit data marks the document modified.
						docLANVEMEX.IsModified = true;
					}

					bool bErrorForbiddenOverWrite = false;
					bool bSyncDirectionR = false;
					bool bSyncDirectionW = false;
					// Read mode: at least one manager is configured to take data from its unit;
					// this later raises NotifyBulkReceivedEvent.
					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						if (dsm.ConfigDirection == DIRECTION.SPtoPC)
						{
							bSyncDirectionR = true;
							break;
						}
					}
					// Memory mode: at least one manager's 0xFF memory status is SPtoPC; this later
					// raises NotifyReceivedStaticEvent.
					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						DataSyncStatusInfo dssi1 = dsm.GetDataMemoryCommStatus(0xFF);
						if (dssi1.Direction == DIRECTION.SPtoPC)
						{
							bSyncDirectionW = true;
							break;
						}
					}

					// The edit connections read these flags when they are built: the other units
					// move to the first unit's preset, and a unit with no preset gets the parameters.
					UnitIDType nUnitID = m_lstCommManager.Count > 0 ? m_lstCommManager[0].UnitID : 0;
					if (nUnitID != 0)
					{
						// When the first unit's preset is 4 and another unit's is 2, the other
						// unit is set to 4 and flagged to load it.
						int nPresetNo = DataStatic.GetDB(nUnitID).GetRemotePresetNo();
						foreach (DataSyncManager dsm in m_lstCommManager)
						{
							if (dsm.UnitID != nUnitID)
							{
								int nCurrentRemotePresetNo = DataStatic.GetDB(dsm.UnitID).GetRemotePresetNo();
								if (nCurrentRemotePresetNo != nPresetNo)
								{
									DataStatic.GetDB(dsm.UnitID).SetRemotePresetNo(nPresetNo);
									dsm.IsMustLoadPreset = true;
								}
							}
						}

						foreach (DataSyncManager dsm in m_lstCommManager)
						{
							if (dsm.IsMustLoadInitialPreset)
							{
								// A unit that must load its initial preset has its safe-area flag
								// set for the current remote preset and is marked to receive the
								// parameters.
								DataParam.GetDB(dsm.UnitID).SetFlagChangeSafeArea(DataStatic.GetDB(dsm.UnitID).GetRemotePresetNo());
								dsm.IsMustSendParam = true;

								// ステータス更新
								DataSyncStatusInfo dssi = dsm.GetDataMemoryCommStatus(0);
								// Memory 0's status is shown as PC-to-unit with an OK connection,
								// so the list shows the parameters will be sent.
								dssi.Direction = DIRECTION.PCtoSP;
								dssi.ConnectStatus = CONNECTSTATUS.OK;
							}
						}
					}

					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						// Only managers that finished syncing are finalized; a Connect-type one
						// among them blocks both outward notifications below.
						if (dsm.SyncStatus == SyncStatus.CompleteSync)
						{
							if (dsm.DSType == DataSyncType.Connect)
							{
								// エラーが発生したら即処理を有効にしない(書き込まない)
								bErrorForbiddenOverWrite = true;
							}

							// Hooked before FinalizeSync, so the handler is already in place while
							// finalizing runs.
							dsm.NotifyDataEditConnectedEvent += OnNotifyDataEditConnected;

							dsm.FinalizeSync(true);
						}
					}

					if (!bErrorForbiddenOverWrite)
					{
						// コンフィグを変更することを通知
						if (bSyncDirectionR)
						{
							if (NotifyBulkReceivedEvent != null)
							{
								NotifyBulkReceivedEvent(this, null);
							}
						}
						if (bSyncDirectionW)
						{
							if (NotifyReceivedStaticEvent != null)
							{
								NotifyReceivedStaticEvent(this, null);
							}
						}
					}
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		/// <summary>
		/// Acts only once every manager is waiting in Connect mode. It then moves the document to
		/// the first manager's unit's preset when a manager other than Connect took the unit's
		/// data (FinalizeSyncAsync has already flagged the units to follow that preset).
		/// </summary>
		private void OnNotifyDataEditConnected(object sender, NotifyDataSyncEventArgs e)
		{
			try
			{
				// One-shot per subscription; FinalizeSyncAsync and OnCreatedNewSyncMan hook it
				// again.
				e.DataSyncState.NotifyDataEditConnectedEvent -= OnNotifyDataEditConnected;

				// 全て接続終了か確認
				foreach (DataSyncManager dsm in m_lstCommManager)
				{
					// Returns until every manager waits in Connect mode, so only the last one to
					// connect goes on.
					if (dsm.WaitMode != DataSyncManager.WAITMODE.Connect)
					{
						return;
					}
				}

				LANVEMEXDocument docLANVEMEX = LANVEMEXDocument.GetDocument();

				UnitIDType nUnitID = 0;
				foreach (DataSyncManager dsm in m_lstCommManager)
				{
					nUnitID = dsm.UnitID;
					break;
				}

				if (nUnitID != 0)
				{
					int nPresetNo = DataStatic.GetDB(nUnitID).GetRemotePresetNo();

					// 先に実施するプリセットを反映するかだが、真のプリセットを変更、副になってから転送する
					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						if (dsm.DSType != DataSyncType.Connect && dsm.IsMustApplyRemotePresetNo)
						{
							docLANVEMEX.ChangeMemory(nPresetNo, false, false, true);
							docLANVEMEX.IsModified = true;
							// break makes the document change memory only once, however many
							// managers qualify.
							break;
						}
					}
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		// すべてのデータの受信処理が終了したら呼ばれる
		private void OnFinalizeSync(object sender, NotifyDataSyncEventArgs e)
		{
			try
			{
				// Managers that already succeeded do not hold back finalization; each of the
				// others must be at CompleteSync.
				SyncStatus[] arySS = { SyncStatus.CompleteSync, SyncStatus.Succeed };
				if (TrueForAllSyncStatus(arySS))
				{
					// Queued so FinalizeSyncAsync runs after this event handler has returned.
					Dispatcher.CurrentDispatcher.BeginInvoke(
						new Action(FinalizeSyncAsync),
						DispatcherPriority.Normal);
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		// すべてのデータの受信処理が完了したら呼ばれる
		private void OnCompleted(object sender, NotifyDataSyncEventArgs e)
		{
			try
			{
				// Acts only once every manager has succeeded.
				if (TrueForAllSyncStatus(SyncStatus.Succeed))
				{
					// アプリケーションのプリセットを更新
					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						// The edit status is updated once if any unit had to load its initial
						// preset.
						if (dsm.IsMustLoadInitialPreset)
						{
							DataDynamic.SetEditStatus(false, true);
							break;
						}
					}

					// トレースユニットであるかどうか
					bool bTraceUnit = false;
					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						if (dsm.UnitID == TRACE_UNIT_ID)
						{
							bTraceUnit = true;
						}
					}
					if (bTraceUnit)
					{
						// The wait cursor is disposed in finally so it is restored even if
						// CloneSetup throws.
						ChangeCursor cs = new ChangeCursor(Cursors.Wait);
						try
						{
							foreach (DataSyncManager dsm in m_lstCommManager)
							{
								if (dsm.UnitID != TRACE_UNIT_ID)
								{
									DataStatic.CloneSetup(dsm.UnitID, TRACE_UNIT_ID);
								}
							}
						}
						finally
						{ cs.Dispose(); }
					}

					// Relabelled so the next click takes the closing branch of m_btnUpdate_Click.
					m_btnUpdate.Content = LANVEMEX.Data.Properties.Resources.SYNC_COMPLETED;
					m_btnUpdate.Visibility = Visibility.Visible;
					m_btnCancel.Visibility = Visibility.Hidden;

					// データ同期が終了して、グローバルデータに修正の必要が生じた場合
					if (IsUnitGlobalDataChanged)
					{
						MessageBoxResult mbr = MessageBox.Show(
						   this,
						   LANVEMEXNetwork.Properties.Resources.DIFFGLOBALUNITDATA,
						   "D-2000 Series",
						   MessageBoxButton.YesNo,
						   MessageBoxImage.Warning);
						// Yes closes the window with DialogResult true; No clears the flag and
						// leaves the window open.
						if (mbr == MessageBoxResult.Yes)
						{
							DialogResult = true;
							Close();
						}
						else
						{
							IsUnitGlobalDataChanged = false;
						}
					}
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		// データ同期が中断されたら呼ばれる
		private void OnAborted(object sender, NotifyDataSyncEventArgs e)
		{
			try
			{
				DataSyncManager dsm = e.DataSyncState;
				// RemoveStatus returns true only when the last manager has been removed, and only
				// then is the window closed.
				if (RemoveStatus(dsm))
				{
					Close();
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		// データ同期が終了したら呼ばれる
		private void OnClosed(object sender, NotifyDataSyncEventArgs e)
		{
			try
			{
				DataSyncManager dsm = e.DataSyncState;
				if (RemoveStatus(dsm))
				{
					// A slot dialog still open from OnConfirm is closed first; clearing the field
					// tells OnConfirm not to continue or close after ShowDialog returns.
					if (m_dlgSlotStatus != null)
					{
						m_dlgSlotStatus.Close();
						m_dlgSlotStatus = null;
					}

					Close();

					// 本体受信に失敗してがいたら
					ShowMessageAboutNetworkError(e.IsFirewallError);
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		private void OnRecreated(object sender, NotifyDataSyncEventArgs e)
		{
			try
			{
				// The manager that raised the event is the closed one; the replacement arrives in
				// the arguments.
				DataSyncManager dsmClosed = sender as DataSyncManager;
				DataSyncManager dsmFresh = e.DataSyncState;
				DataSyncManager dsmClosedInList = null;
				foreach (DataSyncManager dsm in m_lstCommManager)
				{
					// Matched by UnitID; if several share it, the last one found is removed.
					if (dsm.UnitID == dsmClosed.UnitID)
					{
						dsmClosedInList = dsm;
					}
				}

				if (dsmClosedInList != null)
				{
					m_lstCommManager.Remove(dsmClosedInList);
				}
				m_lstCommManager.Add(dsmFresh);

				dsmFresh.NotifyClosedEvent += OnClosed;
				dsmFresh.NotifyFinalizeSyncEvent += OnFinalizeSync;
				dsmFresh.NotifyCompletedEvent += OnCompleted;
				dsmFresh.NotifyAbortedEvent += OnAborted;
				dsmFresh.NotifyRecreatedEvent += OnRecreated;
				dsmFresh.NotifyBackGroundApplyEvent += OnBackGroundApply;

				// Rebuilt so the unit list shows the replacement manager.
				m_lvUnits.ItemsSource = new DataCommUnitStatusCollection(m_lstCommManager);

				// ユニットIDが一緒かつ現在表示されているものを差し替える
				if (m_cmCurrent != null && m_cmCurrent.GetLocalID() == dsmFresh.GetLocalID())
				{
					m_cmCurrent = dsmFresh;
					m_lvParameters.ItemsSource = new DataCommMemoryStatusCollection(m_cmCurrent);
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		private void OnBackGroundApply(object sender, NotifyDataSyncEventArgs e)
		{
			try
			{
				// Once a manager starts applying in the background the sync can no longer be
				// cancelled from this window.
				m_btnCancel.Visibility = Visibility.Hidden;
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		private void OnCreatedNewSyncMan(object sender, NotifyDataSyncEventArgs e)
		{
			try
			{
				// 作成元
				DataSyncManager dsmOld = sender as DataSyncManager;
				// One-shot: unsubscribes from the creating manager, then hooks the created
				// manager's edit-connected event so OnNotifyDataEditConnected also counts it.
				dsmOld.NotifyCreatedNewSyncManEvent -= OnCreatedNewSyncMan;

				// 作成した先
				e.DataSyncState.NotifyDataEditConnectedEvent += OnNotifyDataEditConnected;
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		// 通信エラーの理由に応じたメッセージを表示する
		private void ShowMessageAboutNetworkError(bool bFirewallError)
		{
			string str;
			if (bFirewallError)
			{
				str = LANVEMEX.Data.Properties.Resources.SYNC_MES_FIREWALLERROR;
			}
			else
			{
				str = LANVEMEX.Data.Properties.Resources.SYNC_MES_NETWORKERROR;
			}
			
			MessageBox.Show(
				Owner,
				str,
				"D-2000 Series",
				MessageBoxButton.OK,
				MessageBoxImage.Information);
		}

		/// <summary>
		/// Sets the radio buttons to a status's direction: PCtoSP or SPtoPC checks one and shows
		/// both, MIXED shows both unchecked, anything else hides both; null does nothing.
		/// </summary>
		private void CheckRadioButtons(DataSyncStatusInfo dcsi)
		{
			try
			{
				if (dcsi == null)
				{
					return;
				}

				DIRECTION nDirection = dcsi.Direction;
				switch (nDirection)
				{
					case DIRECTION.PCtoSP:
						// Checked only when not already checked, so no extra Checked event is
						// raised for a state that already holds.
						if (m_rdbPC.IsChecked == false)
						{
							m_rdbPC.IsChecked = true;
						}
						m_rdbPC.Visibility = Visibility.Visible;
						m_rdbUnit.Visibility = Visibility.Visible;
						break;
					case DIRECTION.SPtoPC:
						if (m_rdbUnit.IsChecked == false)
						{
							m_rdbUnit.IsChecked = true;
						}
						m_rdbPC.Visibility = Visibility.Visible;
						m_rdbUnit.Visibility = Visibility.Visible;
						break;
					case DIRECTION.MIXED:
						if (m_rdbPC.IsChecked == true)
						{
							m_rdbPC.IsChecked = false;
						}
						if (m_rdbUnit.IsChecked == true)
						{
							m_rdbUnit.IsChecked = false;
						}
						m_rdbPC.Visibility = Visibility.Visible;
						m_rdbUnit.Visibility = Visibility.Visible;
						break;
					default:
						m_rdbPC.Visibility = Visibility.Hidden;
						m_rdbUnit.Visibility = Visibility.Hidden;
						break;
				}
			}
			catch (Exception error)
			{
				LoggingHelper.ErrorLog(error);
			}
		}

		/// <summary>
		/// Shows Update and Cancel and enables the PC-to-unit choice; the unit-to-PC choice is
		/// enabled only when the manager's slot configuration passes, matching OnConfirm's rule.
		/// </summary>
		private void CheckUpdateButton(DataSyncManager dsState)
		{
			m_btnUpdate.Visibility = Visibility.Visible;
			m_btnCancel.Visibility = Visibility.Visible;
			m_rdbPC.IsEnabled = true;
			if (dsState.CheckSlotConfig())
			{
				m_rdbUnit.IsEnabled = true;
			}
		}

		/// <summary>
		/// Set by FinalizeSyncAsync, read and possibly cleared in OnCompleted; public so the caller
		/// can read it after the window closes.
		/// </summary>
		public bool IsUnitGlobalDataChanged;
		private List<DataSyncManager> m_lstCommManager;
		/// <summary>
		/// The manager whose memories fill m_lvParameters; null until a unit row is matched.
		/// </summary>
		private DataSyncManager m_cmCurrent;
		private DataSyncStatusInfo m_dcsiCurrentParam;
		/// <summary>
		/// Non-null only while the slot dialog opened by OnConfirm is showing.
		/// </summary>
		private SlotStatusDlg m_dlgSlotStatus = null;
		private bool m_bBadSlotConfig;

		/// <summary>
		/// Walks unit IDs in DataConst.UnitIDEnumeration order and returns the 0xFF status of the
		/// first unit whose manager is in NeedToSync, or null when none is. If units 2 and 5 both
		/// need a sync and the enumeration yields 2 first, unit 2's status is returned.
		/// </summary>
		private DataSyncStatusInfo SearchMostTopStatusInfo()
		{
			Func<UnitIDType, DataSyncManager> f = (nUnitID) =>
				{
					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						if (dsm.UnitID == nUnitID)
						{
							if (dsm.SyncStatus == SyncStatus.NeedToSync)
							{
								return dsm;
							}
						}
					}
					return null;
				};

			DataSyncManager dm1;

			foreach (UnitIDType nID in DataConst.UnitIDEnumeration())
			{
				dm1 = f(nID);
				if (dm1 != null)
				{
					DataSyncStatusInfo dssiParent = dm1.GetDataMemoryCommStatus(0xFF);
					return dssiParent;
				}
			}

			return null;
		}

		/// <summary>
		/// Copies the master's direction to every other unit still in NeedToSync whose 0xFF status
		/// differs; a master of NONE or null changes nothing.
		/// </summary>
		private void SyncDirection(DataSyncStatusInfo dssiMaster)
		{
			if (dssiMaster != null)
			{
				// 何故か本当の値ではない場合がある
				if (dssiMaster.Direction != DIRECTION.NONE)
				{
					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						if (dsm.SyncStatus == SyncStatus.NeedToSync)
						{

							if (dsm.UnitID != dssiMaster.UnitID)
							{
								// 連動する対象のユニットがメモリ全部の方向を何も決められない場合
								DataSyncStatusInfo dssiAll = dsm.GetDataMemoryCommStatus(0xFF);

								// 配下の最低機能のUNITのステータスでさえも異なる
								if (dssiAll.Direction != dssiMaster.Direction)
								{
									// 配下の一番大本なユニットのステータスを取得
									DataSyncStatusInfo dssiUnit = dsm.GetDataUnitCommStatus();

									// 配下の最低機能のステータスを変更する
									if (dsm.ConfigDirection != DIRECTION.NONE)
									{
										dssiUnit.Direction = dssiMaster.Direction;
										dsm.ConfigDirection = dssiMaster.Direction;
										dsm.CheckAllDirection(dssiMaster.Direction);
									}
									else
									{
										dssiAll.Direction = dssiMaster.Direction;
										// ユニットの状況も連携させる
										if (dsm.TrueForAllDirection(dssiAll.Direction))
										{
											dssiUnit.Direction = dssiAll.Direction;
										}
										else
										{
											dssiUnit.Direction = DIRECTION.MIXED;
										}
									}


								}
							}
						}
					}
				}
			}
		}

		private void PrepareUpdating()
		{
			SyncStatus[] allsClear = { SyncStatus.NeedToSync, SyncStatus.Connecting, SyncStatus.CompleteSync };
			// Runs only when no manager is past CompleteSync or in any other state, so a prepared
			// event arriving mid-sync does nothing.
			if (TrueForAllSyncStatus(allsClear))
			{
				if (m_nForceDirection != DIRECTION.NONE)
				{
					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						dsm.ConfigDirection = m_nForceDirection;
						dsm.CheckAllDirection(m_nForceDirection);
					}
				}

				// The first unit in ID order that needs a sync sets the direction for the rest.
				SyncDirection(SearchMostTopStatusInfo());

				if (m_cmCurrent != null)
				{
					// データ確認中の装置があればラジオボタンを操作可能に
					bool bCheckDataCheck = false;
					foreach (DataSyncManager dsm in m_lstCommManager)
					{
						if (dsm.SyncStatus == SyncStatus.NeedToSync)
						{
							bCheckDataCheck = true;
						}
					}

					// Controls are offered only if some manager still needs the user's decision.
					if (bCheckDataCheck)
					{
						CheckRadioButtons(m_cmCurrent.GetDataUnitCommStatus());
						CheckUpdateButton(m_cmCurrent);
					}
				}
			}
		}

		/// <summary>
		/// Drops a manager from the list and returns true when none remain, so the caller can close
		/// the window. Otherwise the unit list is rebuilt and, if the removed manager was on
		/// display, the first remaining one is shown.
		/// </summary>
		private bool RemoveStatus(DataSyncManager dsState)
		{
			if (m_lstCommManager.Contains(dsState))
			{
				m_lstCommManager.Remove(dsState);
			}

			if (m_lstCommManager.Count == 0)
			{
				return true;
			}

			// リストコントロールを更新
			m_lvUnits.ItemsSource = new DataCommUnitStatusCollection(m_lstCommManager);

			// アクティブだったら切り替える
			if (m_cmCurrent == dsState)
			{
				m_cmCurrent = m_lstCommManager[0];
				m_lvParameters.ItemsSource = new DataCommMemoryStatusCollection(m_cmCurrent);
			}

			return false;
		}

		/// <summary>
		/// True when every manager has exactly this status; an empty list gives true.
		/// </summary>
		private bool TrueForAllSyncStatus(SyncStatus nStatus, bool bWithTrace)
		{
			foreach (DataSyncManager dsm in m_lstCommManager)
			{
				if (dsm.SyncStatus != nStatus)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// True when each manager's status is one of the given values; with {CompleteSync,
		/// Succeed}, a set at CompleteSync and Succeed passes, while one manager at Connecting
		/// fails it.
		/// </summary>
		private bool TrueForAllSyncStatus(SyncStatus[] aryStatus, bool bWithTrace)
		{
			// コンパレータで比較した方がいいかもしれないが、SyncStatusは性質上添字でもOKと思われる
			foreach (DataSyncManager dsm in m_lstCommManager)
			{
				bool bRet = false;
				foreach (SyncStatus nStatus in aryStatus)
				{
					if (dsm.SyncStatus == nStatus)
					{
						bRet = true;
						break;
					}
				}

				if (!bRet)
				{
					return false;
				}
			}

			return true;
		}

		private bool TrueForAllSyncStatus(SyncStatus nStatus)
		{
			return TrueForAllSyncStatus(nStatus, false);
		}

		private bool TrueForAllSyncStatus(SyncStatus[] aryStatus)
		{
			return TrueForAllSyncStatus(aryStatus, false);
		}

		/// <summary>
		/// Subscribes one manager to every notification this window handles.
		/// </summary>
		private void AddHandler(DataSyncManager dsm)
		{
			dsm.NotifyClosedEvent += OnClosed;
			dsm.NotifyConfirmEvent += OnConfirm;
			dsm.NotifyPreparedEvent += OnPrepared;
			dsm.NotifyBulkReceivedEvent += OnBulkReceived;
			dsm.NotifyFinalizeSyncEvent += OnFinalizeSync;
			dsm.NotifyCompletedEvent += OnCompleted;
			dsm.NotifyAbortedEvent += OnAborted;
			dsm.NotifyRecreatedEvent += OnRecreated;
			dsm.NotifyBackGroundApplyEvent += OnBackGroundApply;
			dsm.NotifyCreatedNewSyncManEvent += OnCreatedNewSyncMan;
		}

		/// <summary>
		/// Unsubscribes the manager's handlers when the window closes.
		/// </summary>
		private void RemoveHandler(DataSyncManager dsm)
		{
			dsm.NotifyClosedEvent -= OnClosed;
			dsm.NotifyConfirmEvent -= OnConfirm;
			dsm.NotifyPreparedEvent -= OnPrepared;
			dsm.NotifyBulkReceivedEvent -= OnBulkReceived;
			dsm.NotifyFinalizeSyncEvent -= OnFinalizeSync;
			dsm.NotifyCompletedEvent -= OnCompleted;
			dsm.NotifyAbortedEvent -= OnAborted;
			dsm.NotifyRecreatedEvent -= OnRecreated;
			dsm.NotifyBackGroundApplyEvent -= OnBackGroundApply;
		}
	}
}
