/*
 * Builds one channel's row in the flow view: a canvas holding a transparent hit rectangle, a
 * horizontal line and one box button per window manager, with the channel label docked beside it
 * according to the panel type. The constructor docks the labels, then calls CreateFlow, which lays
 * the buttons out by order and swaps the per-type meter orders for MeterBox instances. BindObject
 * later points those meter boxes at level and monitor-select status read through DataDynamic for
 * the current channel. BoxButtonEntity identifies a button by packing area, channel and order into
 * one 64-bit key that drives equality and hashing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Input;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.FlowView
{
	/// <summary>
	/// ChannelFlow.xaml の相互作用ロジック
	/// </summary>
	public partial class ChannelFlow : UserControl, IBindChannelDataObject
	{
		/// <summary>
		/// Set in the constructor and replaced by BindObject, each time also assigned to
		/// DataContext; Detach sets it to null.
		/// </summary>
		public ChannelDataObj ActiveObject
		{
			get;
			private set;
		}
		public FlowPanelType FlowPanelType
		{
			get;
			private set;
		}
		/// <summary>
		/// Window managers in display order; a manager's index becomes its button's order and
		/// canvas column. Each one is cast to IBoxButtonWindowManager when buttons are built.
		/// </summary>
		private List<MELDARIA.LANVEMEX.Wnd.WindowManagerBase> m_lstWndMan;
		/// <summary>
		/// Buttons indexed by order. Meter orders hold the substituted MeterBox rather than the
		/// manager's button.
		/// </summary>
		private List<BoxButton> m_BBList = new List<BoxButton>();
		/// <summary>
		/// Receives the hit rectangle, the line and every button; it is added to the dock panel
		/// after the labels.
		/// </summary>
		private Canvas m_ChPanel = new Canvas();

		/// <summary>
		/// Any exception here is logged and rethrown, so a failed construction still reaches the
		/// caller.
		/// </summary>
		public ChannelFlow(FlowPanelType nFlowPanelType, ChannelDataObj chdata, List<MELDARIA.LANVEMEX.Wnd.WindowManagerBase> lstWndMan,
						ChannelLabel cl)
		{
			try
			{
				InitializeComponent();
				FlowPanelType = nFlowPanelType;

				ActiveObject = chdata;
				this.DataContext = ActiveObject;

				m_lstWndMan = lstWndMan;
				if (FlowPanelType == FlowPanelType.Input)
				{// Input時,左側にチャンネル名を表示.
					DockPanel.SetDock(cl, Dock.Left);
					m_dpChannelFlow.Children.Add(cl);
					// The control width depends on the panel type: 650 for Input, 705 for Bus with
					// its two labels, and 725 otherwise.
					this.Width = 650;
				}
				else if (FlowPanelType == FlowPanelType.Bus)
				{// Bus時、左右にチャンネル名を表示.
					DockPanel.SetDock(cl, Dock.Left);
					// One WPF element can have only one parent panel, so the right side needs its
					// own label instance.
					ChannelLabel clRight = cl.CloneForBusRight();
					DockPanel.SetDock(clRight, Dock.Right);
					m_dpChannelFlow.Children.Add(cl);
					m_dpChannelFlow.Children.Add(clRight);
					this.Width = 705;
				}
				else
				{// その他の時、右側にチャンネル名を表示.
					DockPanel.SetDock(cl, Dock.Right);
					m_dpChannelFlow.Children.Add(cl);
					this.Width = 725;
				}

				m_dpChannelFlow.Children.Add(m_ChPanel);
				CreateFlow();

				// Runs after CreateFlow, so the substituted MeterBoxes get the stereo size too;
				// BT_DONTCARE buttons keep their size.
				foreach (var bb in m_BBList)
				{
					if (bb.BoxType != BOXTYPE.BT_DONTCARE)
					{
						bb.SetStereoSize(chdata.IsStereo);
					}
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}

		}

		// すべてのFlowViewの全体に作用するイベント.
		// 何れかから通知すれば全部のハンドラが呼ばれる.
		// MainFlowView等でハンドルしてFlow間連携を図る.
		public static readonly RoutedEvent SelectedChannelPanelOpenEvent =
			EventManager.RegisterRoutedEvent("SelectedChannelPanelOpen",
			RoutingStrategy.Bubble,
			typeof(RoutedEventHandler),
			typeof(ChannelFlow));

		public event RoutedEventHandler SelectedChannelPanelOpen
		{
			add { AddHandler(SelectedChannelPanelOpenEvent, value); }
			remove { RemoveHandler(SelectedChannelPanelOpenEvent, value); }
		}
		private void Channel_MouseWClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Single clicks do nothing; a double click raises the bubbling event with this
				// control as its source, so ancestors can tell which channel was opened.
				if (e.ClickCount == 2)
				{
					RoutedEventArgs rea =
						new RoutedEventArgs(ChannelFlow.SelectedChannelPanelOpenEvent, this);
					this.RaiseEvent(rea);
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		/// <summary>
		/// 外部からも呼べるデストラクタ
		/// </summary>
		public void Detach()
		{
			// Drops the data and manager references and empties the dock panel. m_BBList is left
			// as it is, so GetBoxButton still returns the old buttons.
			ActiveObject = null;
			this.DataContext = null;
			m_lstWndMan = null;
			m_dpChannelFlow.Children.Clear();
		}

		/// <summary>
		/// 各ウィンドウマネージャーのDisplay属性によりチャンネルのフローを作成.
		/// </summary>
		private void CreateFlow()
		{
			// 不透明な矩形をBB郡の下層に設置しておき、マウスイベントをとらえてチャンネル選択に使用.
			Rectangle rect = new Rectangle();
			// A Transparent fill still takes hits in WPF, unlike a null fill, so clicks on the
			// gaps between buttons are caught. The width comes from GetSelectRectangleWidth.
			rect.Height = 65;
			rect.Width = GetSelectRectangleWidth(FlowPanelType);
			rect.Fill = Brushes.Transparent;
			rect.Opacity = 0;
			m_ChPanel.Children.Add(rect);
			m_ChPanel.Children.Add(CreateLine());

			int nOrder = 0;
			// nOrder advances once per manager, so it matches both the manager index and the list
			// index.
			foreach (var wnd in m_lstWndMan)
			{
				IBoxButtonWindowManager wm = wnd as IBoxButtonWindowManager;
				BoxButton bb = wm.CreateBoxButton(ActiveObject.UnitID, ActiveObject.ChAreaInfo, nOrder) as BoxButton;
				bb.WindowManager = wnd as IBoxButtonWindowManager;
				m_BBList.Add(bb);

				// Only the first Input button gets a connector frame. Order 0 never becomes a
				// MeterBox, so the frame is not lost by the replacement below.
				if (FlowPanelType == FlowPanelType.Input && nOrder == 0)
				{
					ConnectorBox cb = bb as ConnectorBox;
					if (cb != null)
					{
						SetupConnectorFrame(cb);
					}
				}

				// A meter order replaces the manager's button in the list. For example, Bus order
				// 3 becomes a BUS_PFMETER box, and the replaced button is never added to the
				// canvas.
				BOXTYPE nBT = GetMeterBoxType(FlowPanelType, ActiveObject.ChArea, nOrder);
				if (nBT != BOXTYPE.NONE)
				{
					m_BBList[nOrder] = new MeterBox(ActiveObject.UnitID, nBT, ActiveObject.ChAreaInfo, nOrder);
				}
				if (m_BBList.Count > nOrder)
				{
					// Buttons sit 75 px apart after a 2 px margin, so order 5 is placed at x =
					// 377.
					Canvas.SetLeft(m_BBList[nOrder], 2 + 75 * nOrder);
					m_ChPanel.Children.Add(m_BBList[nOrder]);
				}
				nOrder++;
			}
		}
		/// <summary>
		/// Types without a case get width 0, which leaves the rectangle with no hit area.
		/// </summary>
		private int GetSelectRectangleWidth(FlowPanelType nTypeFlow)
		{
			switch (nTypeFlow)
			{
				case FlowPanelType.Input:
					return 530;
				case FlowPanelType.Bus:
					return 465;
				case FlowPanelType.Output:
					return 605;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Connectorボタンの接続表示
		/// </summary>
		public void SetupConnectorFrame(ConnectorBox cb)
		{
			// OffsetNo * 2 is even, so the parity of nSide follows the channel. With OffsetNo 3,
			// channel 5 gives 7, odd, and a Top frame; channel 4 gives 8, even, and a Bottom
			// frame.
			int nSide = ActiveObject.OffsetNo * 2 + ((ActiveObject.ChAreaInfo.Channel % 2) == 1 ? 1 : 2);
			if ( (nSide % 2) == 1 )
			{//-- 奇 --//
				cb.SetConnectorFrame(FRAMEPOS.Top, 0);
			}
			else if ( (nSide % 2) == 0 )
			{//-- 偶 --//
				cb.SetConnectorFrame(FRAMEPOS.Bottom, 1);
			}
			else
			{//-- 他 --//
				cb.SetConnectorFrame(FRAMEPOS.Middle, nSide - 1);
			}
		}

		// WindowSettingに合わせて、ラインの高さ、幅をここでコントロールしてもよい.
		/// <summary>
		/// フローにおけるライン作成
		/// </summary>
		/// <returns></returns>
		private Rectangle CreateLine()
		{
			Rectangle rectLine = new Rectangle();
			// FindResource throws when the key cannot be found, and CreateFlow runs inside the
			// constructor.
			rectLine.Fill = FindResource("Free_Black") as Brush;
			rectLine.Height = 3;
			rectLine.Width = 600;

			if (FlowPanelType == FlowPanelType.Input)
			{
				Canvas.SetLeft(rectLine, 25);
			}
			else if (FlowPanelType == FlowPanelType.Bus)
			{
				rectLine.Width = 450;
				Canvas.SetLeft(rectLine, 7);
			}
			else
			{
				Canvas.SetLeft(rectLine, 0);
				rectLine.Width = 600;
			}
			// Every line sits at y = 32 inside the 65 px tall row.
			Canvas.SetTop(rectLine, 32);
			// The negative Z-index keeps the line beneath both the buttons and the hit rectangle.
			Panel.SetZIndex(rectLine, -5); //v3.3 タッチパネルの邪魔にならないように

			return rectLine;
		}

		/// <summary>
		/// MeterBoxとなるべき制御タイプの判定
		/// </summary>
		private static BOXTYPE GetMeterBoxType(FlowPanelType typePanel, CHAREA nChArea, int nOrder)
		{
			// Returns the meter kind for each meter order. The CobraNet input and output areas
			// skip Input order 5 and Output order 7, which then keep the manager's button.
			switch (typePanel)
			{
				case FlowPanelType.Input:
					if (nOrder == 5 && nChArea != CHAREA.COBRAInput) return BOXTYPE.IN_METER;
					break;
				case FlowPanelType.Bus:
					if (nOrder == 3) return BOXTYPE.BUS_PFMETER;
					if (nOrder == 5) return BOXTYPE.BUS_AFMETER;
					break;
				case FlowPanelType.Output:
					if (nOrder == 1) return BOXTYPE.OUT_METER;
					if (nOrder == 7 && nChArea != CHAREA.COBRAOutput) return BOXTYPE.TG_METER;
					break;
			}
			return BOXTYPE.NONE;
		}

		/// <summary>
		/// ウインドウマネージャリストの取得
		/// </summary>
		public List<WindowManagerBase> GetChannelFlowWndManList()
		{
			return m_lstWndMan;
		}

		/// <summary>
		/// 指定のオーダーに対応するボタンを取得.
		/// </summary>
		public BoxButton GetBoxButton(int nOrder)
		{
			if (m_BBList.Count > nOrder)
			{
				return m_BBList[nOrder];
			}
			return null;
		}

		/// <summary>
		/// 指定オブジェクトに対応するボタンを取得.
		/// </summary>
		public BoxButton GetBoxButton(BoxButtonEntity entBoxButton)
		{
			foreach (var boxbutton in m_BBList)
			{
				// Matches on the entity key only, which leaves unit and box type out.
				if ( boxbutton.ButtonEntity.Equals(entBoxButton) )
				{
					return boxbutton;
				}
			}
			return null;
		}

		/// <summary>
		/// データバインディング用実態関数
		/// </summary>
		/// <param name="nButtonOrder"></param>
		private void SubBindObject(int nButtonOrder)
		{
			if (m_BBList.Count <= nButtonOrder)
			{
				return;
			}
			LEVELAREA nLevelArea = LEVELAREA.None;
			// Input and COBRAOutput take the non-paired level area at whatever order is asked for.
			switch (ActiveObject.ChAreaInfo.ChArea)
			{
				case CHAREA.Input:
				case CHAREA.COBRAOutput:
					nLevelArea = DataConst.GetRelationLevelArea(ActiveObject.ChAreaInfo.ChArea, false);
					break;
				case CHAREA.AudioBus:
				case CHAREA.ExtInBus:
				case CHAREA.CobraBus:
				case CHAREA.COBRAInput:
					// In these areas order 3 binds the non-paired level area and order 5 the
					// paired one. Any other order leaves None, so nothing is bound.
					if (nButtonOrder == 3)
					{
						nLevelArea = DataConst.GetRelationLevelArea(ActiveObject.ChAreaInfo.ChArea, false);
					}
					else if (nButtonOrder == 5)
					{
						nLevelArea = DataConst.GetRelationLevelArea(ActiveObject.ChAreaInfo.ChArea, true);
					}
					break;
				case CHAREA.Output:
					if (nButtonOrder == 1)
					{
						nLevelArea = DataConst.GetRelationLevelArea(ActiveObject.ChAreaInfo.ChArea, false);
					}
					else if (nButtonOrder == 7)
					{
						nLevelArea = DataConst.GetRelationLevelArea(ActiveObject.ChAreaInfo.ChArea, true);
					}
					break;
			}
			if (nLevelArea != LEVELAREA.None)
			{
				// If the unit's database has no status for this level, nothing is bound.
				var levelinfo = LevelAreaInfo.GetLevelAreaInfo(nLevelArea, ActiveObject.Channel);

				var status = DataDynamic.GetDB(ActiveObject.UnitID).GetLevelStatusObj(levelinfo);
				if (status != null)
				{
					MeterBox mb = m_BBList[nButtonOrder] as MeterBox;
					if (mb != null)
					{
						LevelStatusObj status2 = null;
						// A stereo meter on an odd channel also binds the next channel, so channel
						// 3 pairs with 4. In every other case status2 stays null.
						if (mb.ButtonEntity.IsStereo && !mb.ButtonEntity.IsEven)
						{
							var levelinfo2 = LevelAreaInfo.GetLevelAreaInfo(nLevelArea, ActiveObject.Channel + 1);
							status2 = DataDynamic.GetDB(ActiveObject.UnitID).GetLevelStatusObj(levelinfo2);
						}
						var montype = DataDynamic.GetMonitorIDType();
						var mon = DataDynamic.GetDB(ActiveObject.UnitID).GetMonitorSelectStatusObj((ConsoleIDType)montype, ActiveObject.ChArea, ActiveObject.Channel);
						// Without a monitor-select status the meter is left unbound, even when
						// level status was found.
						if (mon != null)
						{
							mb.BindObject(status, status2, mon);
						}
					}
				}
			}
		}

		/// <summary>
		/// データバインド即時呼び出し
		/// </summary>
		public void BindObject(ChannelDataObj objChannelData)
		{
			// The buttons themselves are not rebuilt; only the meter orders of this panel type are
			// rebound to the new channel's data.
			ActiveObject = objChannelData;
			this.DataContext = ActiveObject;
			switch (FlowPanelType)
			{
				case FlowPanelType.Input:   
					SubBindObject(5);	
					break;
				case FlowPanelType.Bus:  
					SubBindObject(3);   
					SubBindObject(5);   
					break;
				case FlowPanelType.Output:
					SubBindObject(1);	
					SubBindObject(7);	
					break;
			}
		}

		/// <summary>
		/// 特定のメーターの可視属性を変更する
		/// </summary>
		public void ChangeMeterBoxVisibility(Visibility visible)
		{
			// Visibility is set only on the meter orders that GetMeterBoxType turns into
			// MeterBoxes for the current area.
			switch (FlowPanelType)
			{
				case FlowPanelType.Input:
					// On CobraNet inputs, order 5 stays a plain button (see GetMeterBoxType), so its
					// visibility is left alone.
					if (ActiveObject.ChAreaInfo.ChArea != CHAREA.COBRAInput &&
						m_BBList != null && m_BBList.Count > 5) m_BBList[5].Visibility = visible;
					break;
				case FlowPanelType.Bus:
					if (m_BBList != null)
					{
						if (m_BBList.Count > 3) m_BBList[3].Visibility = visible;
						if (m_BBList.Count > 5) m_BBList[5].Visibility = visible;
					}
					break;
				case FlowPanelType.Output:
					if (m_BBList != null)
					{
						if (m_BBList.Count > 1) m_BBList[1].Visibility = visible;
						if (ActiveObject.ChAreaInfo.ChArea == CHAREA.Output &&
							m_BBList.Count > 7) m_BBList[7].Visibility = visible;
					}
					break;
			}
		}

		/// <summary>
		/// Gives the order of the meter that carries the monitor-select binding, or -1 for any
		/// other panel type.
		/// </summary>
		private int GetMonitorableMeterBoxButtonOrder()
		{
			switch (FlowPanelType)
			{
				case FlowPanelType.Input:
					return 5;
				case FlowPanelType.Bus:
					return 5;
				case FlowPanelType.Output:
					return 1;
			}
			return -1;
		}
		public void MonitorDestinationChange()
		{
			int nOrder = GetMonitorableMeterBoxButtonOrder();
			// Fetches the monitor-select status again using the current monitor ID type and
			// rebinds only that part of the meter.
			var mb = m_BBList[nOrder] as MeterBox;
			if (mb != null)
			{
				var montype = DataDynamic.GetMonitorIDType();
				var mon = DataDynamic.GetDB(ActiveObject.UnitID).GetMonitorSelectStatusObj((ConsoleIDType)montype, ActiveObject.ChArea, ActiveObject.Channel);
				if (mon != null)
				{
					mb.RebindMonitorSelectStatuObject(mon);
				}
			}
		}
	}


	/// <summary>
	/// FlowView用箱ボタン固有エンティティクラス.参照等比較用.
	/// </summary>
	public class BoxButtonEntity
	{
		/// <summary>
		/// Builds the key from three fields: ChArea in bits 32 and up, Channel in bits 16 to 31 and
		/// Order in bits 0 to 15. For example, area value 2, channel 5 and order 3 give
		/// 0x0002_0005_0003. Convert.ToUInt64 throws on a negative value, and the catch logs it and
		/// rethrows.
		/// </summary>
		public BoxButtonEntity(BOXTYPE nBoxType, UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
		{
			try
			{
				BoxType = nBoxType;
				UnitID = nUnitID;
				ChArea = cai.ChArea;
				Channel = cai.Channel;
				Order = nOrder;

				UInt64 nU64 = 0;
				nU64 |= System.Convert.ToUInt64(ChArea);
				nU64 <<= 16;
				nU64 |= System.Convert.ToUInt64(Channel);
				nU64 <<= 16;
				nU64 |= System.Convert.ToUInt64(Order);
				m_nUniqueID = nU64;
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}
		/// <summary>
		/// Copies the flags and the key as well, so the clone compares equal to the original.
		/// </summary>
		public BoxButtonEntity(BoxButtonEntity org)
		{
			try
			{
				UnitID = org.UnitID;
				ChArea = org.ChArea;
				Channel = org.Channel;
				Order = org.Order;
				BoxType = org.BoxType;
				IsStereo = org.IsStereo;
				IsActive = org.IsActive;
				IsCover = org.IsCover;
				m_nUniqueID = org.m_nUniqueID;
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}
		public UnitIDType UnitID
		{ get; private set; }
		public CHAREA ChArea
		{ get; private set; }
		public int Channel
		{ get; private set; }
		public int Order
		{ get; private set; }
		public BOXTYPE BoxType
		{ get; set; }
		/// <summary>
		/// Even channels, 0 included, return true; odd ones return false.
		/// </summary>
		public bool IsEven
		{
			get {
				if ((Channel % 2) == 0) return true;
				else return false;
			}
		}
		public bool IsStereo
		{ get; set; }
		public bool IsActive
		{ get; set; }
		public bool IsCover
		{ get; set; }
		private UInt64 m_nUniqueID = 0;
		public BoxButtonEntity Clone()
		{
			return new BoxButtonEntity(this);
		}
		/// <summary>
		/// Two entities are equal when their packed keys match, whatever their box type, unit or
		/// flags.
		/// </summary>
		public override bool Equals(object obj)
		{
			BoxButtonEntity boxobj = obj as BoxButtonEntity;
			if (boxobj == null) return false;
			if (m_nUniqueID != boxobj.m_nUniqueID) return false;
			return true;
		}
		public override int GetHashCode()
		{
			// XORs the high and low 32 bits of the key. For the key 0x0002_0005_0003 that is 0x2 ^
			// 0x50003 = 0x50001.
			return System.Convert.ToInt32(((m_nUniqueID >> 32) & 0xFFFFFFFF) ^ (m_nUniqueID & 0xFFFFFFFF));
		}
	}
}
