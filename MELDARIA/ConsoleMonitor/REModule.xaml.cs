/*
 * Drives one console channel strip as a rotary encoder whose LED segments show and adjust a fader
 * level, together with a numeric fader box, a button label and a level meter. BindConsoleFaderObj
 * attaches the channel info and fader status object. DisableEncoders and then
 * ModuleStateExpression use the channel, its enabled flag and setting mode to decide whether the
 * encoder is live. While it is live, REFaderPos is two-way bound to the status object's FaderPos.
 * Drags, wheel and arrow keys that set RELEDPos therefore go through FaderPositionTable into that
 * object, and incoming changes repaint the LEDs through DrawREMeter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using MELDARIA.LANVEMEX;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.FlowView;
using MELDARIA.WPFHelper;

namespace MELDARIA.ConsoleMonitor
{
	/// <summary>
	/// REModule の相互作用ロジック
	/// </summary>
	public partial class REModule : UserControl, IConsoleModule
	{
		/// <summary>
		/// Registered without metadata, so it has no change callback. When a binding writes the
		/// value, WPF bypasses the CLR setter, so RECtrl_TargetUpdated repaints the LEDs in that
		/// case.
		/// </summary>
		static readonly public DependencyProperty REFaderPosProperty = DependencyProperty.Register("REFaderPos", typeof(Int32), typeof(REModule));

		#region Private Fields

		// RELED メーターの色
		private Brush _REOn = Brushes.Transparent;
		private Brush _REOff = Brushes.Transparent;
		// RE
		private Brush _RECenter = Brushes.Transparent;
		/// <summary>
		/// Put into Path_66 while the encoder is pressed outside setting mode, and replaced by
		/// _RECenter on release.
		/// </summary>
		private Brush _RECenterOn = Brushes.Transparent;

		// マウスが押下状態か
		private bool _isMouseDown;
		// 前回マウス押下時の座標
		private Point _lastPosition;
		// 前回マウス押下時のRELEDPos
		private Int32 _beforeRELEDPos;
		// 設定モード
		private Boolean m_bSettingMode;

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// FindResource throws if a resource key is absent. Any failure here is logged and rethrown
		/// to the caller.
		/// </summary>
		public REModule(Int32 nModulePos)
		{
			try
			{
				InitializeComponent();

				ModulePos = nModulePos;
				m_ctrlButtonLabel.ModulePos = ModulePos;
				// モジュール番号を表示
				m_tbChNo.Text = DataConst.GetConsoleModuleNo(ModulePos).ToString();

				// デフォルトのRELEDの色を取得して保持しておく
				_REOn = FindResource("RE_LED_ON_Brush") as Brush;
				_REOff = FindResource("RE_LED_OFF_Brush") as Brush;
				// デフォルトのREEventの色を取得して保持しておく
				_RECenter = FindResource("RE_CenterCircle_Brush") as Brush;
				_RECenterOn = FindResource("Button_Background_On_Brush") as Brush;

				KeyDown += new KeyEventHandler(RECtrl_KeyDown);

				RE_EVENTCIRCLE.MouseWheel += new MouseWheelEventHandler(RE_EVENTCIRCLE_MouseWheel);
				RE_EVENTCIRCLE.MouseLeftButtonDown += new MouseButtonEventHandler(RE_EVENTCIRCLE_MouseLeftButtonDown);

				m_nudFaderValue.MouseLeftButtonDown += new MouseButtonEventHandler(m_nudFaderValue_MouseLeftButtonDown);
				// This event only reaches the handler for REFaderPos because BindREFaderPos sets
				// NotifyOnTargetUpdated.
				TargetUpdated += new EventHandler<DataTransferEventArgs>(RECtrl_TargetUpdated);

				m_nudFaderValue.BindParameter("FaderGain", "FaderValue");
				// DisableEncoderControl parks the box at this same -700 minimum.
				m_nudFaderValue.SetValueMinMaxSmallChange(-700.0d, 100.0d, 1.0d);
				m_nudFaderValue.SetToolTipText("FaderValue(dB)");
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

		#endregion Public Constructors

		#region Public Properties

		public Int32 ModulePos
		{
			get;
			set;
		}
		public ConsoleChInfo ActiveConsoleChInfo
		{
			get;
			set;
		}
		public ChannelDataObj ActiveChannelDataObject
		{
			get;
			set;
		}
		public ConsoleFaderStatusObj ActiveStatusObject
		{
			get;
			set;
		}
		#region IConsoleModule メンバ

		public Boolean IsSettingMode
		{
			get
			{
				return m_bSettingMode;
			}
			set
			{
				// Acts only on a real toggle. DisableEncoders runs before ModuleStateExpression,
				// and both end in DisableEncoderControl, so the encoder keeps the second call's
				// decision.
				if (m_bSettingMode != value)
				{
					m_bSettingMode = value;
					DisableEncoders();
					ModuleStateExpression();
					m_ctrlButtonLabel.IsSettingMode = value;
					m_LEDMeter.IsSettingMode = value;
				}
			}
		}

		#endregion

		public Int32 REFaderPos
		{
			get
			{
				return Convert.ToInt32(GetValue(REFaderPosProperty));
			}
			set
			{
				SetValue(REFaderPosProperty, value);
				// Only direct assignments through this wrapper repaint here. Updates that come
				// through the binding repaint via TargetUpdated.
				DrawREMeter();
			}
		}

		public Int32 RELEDPos
		{
			get
			{
				// Converts the position to dB and counts the table entries lying strictly below
				// it, giving 0 to 20. For example, -20 dB passes seven entries and stops at -18.4,
				// so the result is 7.
				Double gain = FaderPositionTable.ToGain(REFaderPos) / 10.0d;
				Int32 n = 0;
				foreach (Double vv in tbRETable)
				{
					if (gain <= vv)
					{
						break;
					}
					n++;
				}
				return n;
			}
			set
			{
				// Clamps to 0..19 and writes the table's dB times ten as a position. For example,
				// index 7 gives ToPos(-184). Because the getter stops at an equal entry, reading
				// back returns the same index if ToGain inverts ToPos.
				Int32 index = value;
				if (index <= 0)
				{
					index = 0;
				}
				else if (index > 19)
				{
					index = 19;
				}

				REFaderPos = FaderPositionTable.ToPos(Convert.ToInt32(tbRETable[index] * 10.0d));
			}
		}

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Ascending dB thresholds, one per LED segment.
		/// </summary>
		private static readonly Double[] tbRETable = new Double[] { -60.0d, -48.0d, -37.0d, -32.0d, -28.4d, -25.4d, -22.2d, -18.4d, -15.0d, -12.0d, -8.4d, -5.8d, -3.4d, -0.4d, 1.4d, 3.4d, 5.8d, 7.8d, 9.8d, 10.0d };
		private static readonly Double[] tbRETable2 = new Double[] { -2048.0d, -48.0d, -37.0d, -32.0d, -28.4d, -25.4d, -22.2d, -18.4d, -15.0d, -12.0d, -8.4d, -5.8d, -3.4d, -0.4d, 1.4d, 3.4d, 5.8d, 7.8d, 9.8d, 10.0d };

		/// <summary>
		/// モジュールに対しステータスやチャンネルデータオブジェクトを割り当てます。
		/// <para>メインウィンドウから直接呼び出します。</para>
		/// </summary>
		/// <param name="infoConsoleCh"></param>
		/// <param name="objFaderStatus"></param>
		public void BindConsoleFaderObj(ConsoleChInfo infoConsoleCh, ConsoleFaderStatusObj objFaderStatus)
		{

			ChannelDataObj co = null;

			// With no target unit, the Active properties are cleared and objFaderStatus is
			// ignored. The name border still receives a placeholder ChannelDataObj in CHAREA.None.
			if (infoConsoleCh.CCA.TargetUnitID != UnitIDType.NONE)
			{
				ActiveConsoleChInfo = infoConsoleCh;
				// アクティブChannelDataObject作成
				co = new ChannelDataObj(infoConsoleCh.CCA.TargetUnitID, infoConsoleCh.CCA.ChAreaInfo);
				ActiveChannelDataObject = co;
				ActiveStatusObject = objFaderStatus;
			}
			else
			{
				ActiveConsoleChInfo = null;
				co = new ChannelDataObj(UnitIDType.NONE, ChannelAreaInfo.GetChannelAreaInfo(CHAREA.None, 0));
				ActiveChannelDataObject = null;
				ActiveStatusObject = null;
			}

			m_ctrlButtonLabel.m_bdChName.DataContext = co;
			m_ctrlButtonLabel.Bind(ActiveChannelDataObject);

			// Must come after the Active properties are assigned, because both calls read them to
			// choose between binding and disabling.
			DisableEncoders();
			ModuleStateExpression();

			LevelStatusObj lo = null;
			if (ActiveChannelDataObject != null)
			{
				// Fetches the channel's level status from the unit's dynamic database using the
				// console channel's meter area. The meter is unbound when no status is found.
				lo = DataDynamic.GetDB(ActiveChannelDataObject.UnitID).GetLevelStatusObj(LevelAreaInfo.GetLevelAreaInfo(ActiveConsoleChInfo.CCA.MeterArea, ActiveChannelDataObject.Channel));
			}
			if (lo != null)
			{
				m_LEDMeter.BindObject(lo);
			}
			else
			{
				m_LEDMeter.BindObject(null);
			}
		}
		#endregion Public Methods


		#region Private Methods
		/// <summary>
		/// REの状態によるモジュールの装飾変更
		/// </summary>
		private void ModuleStateExpression()
		{
			Boolean isOff = false;
			// A channel counts as off when it is unassigned, in CHAREA.None, or flagged disabled.
			// A null status object alone does not make it off.
			if (ActiveConsoleChInfo == null || ActiveConsoleChInfo.CCA.ChAreaInfo.ChArea == CHAREA.None)
			{
				isOff = true;
			}
			if (ActiveStatusObject != null)
			{
				if (ActiveStatusObject.IsChannelEnabled == false)
				{
					isOff = true;
				}
			}

			// In setting mode, SELMONI stays usable and ON is locked, whatever the channel state.
			if (IsSettingMode)
			{
				m_ctrlButtonLabel.m_btnSELMONI.IsEnabled = true;
				m_ctrlButtonLabel.m_btnON.IsEnabled = false;
			}
			else
			{
				if (isOff)
				{
					m_ctrlButtonLabel.m_btnSELMONI.IsEnabled = false;
					m_ctrlButtonLabel.m_btnON.IsEnabled = false;
				}
				else
				{
					m_ctrlButtonLabel.m_btnSELMONI.IsEnabled = true;
					m_ctrlButtonLabel.m_btnON.IsEnabled = true;
				}
			}


			// The encoder uses the same off test but is also locked for the whole of setting mode.
			Boolean isDisabled = false;
			if (ActiveConsoleChInfo == null || ActiveConsoleChInfo.CCA.ChAreaInfo.ChArea == CHAREA.None)
			{
				isDisabled = true;
			}
			if (IsSettingMode)
			{
				isDisabled = true;
			}

			if (ActiveStatusObject != null)
			{
				if (ActiveStatusObject.IsChannelEnabled == false)
				{
					isDisabled = true;
				}
			}

			DisableEncoderControl(isDisabled);
		}


		/// <summary>
		/// REの値を反映します。
		/// </summary>
		private void DrawREMeter()
		{
			// Segments are counted from 1 in child order, so RELEDPos 0 darkens them all. Every
			// child of RE_LED is cast to Path.
			Int32 n = 1;
			foreach (Path path in RE_LED.Children)
			{
				if (n <= RELEDPos)
				{
					path.Fill = _REOn;
				}
				else
				{
					path.Fill = _REOff;
				}
				n++;
			}
		}

		#endregion Private Methods

		private void RE_EVENTCIRCLE_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (ActiveConsoleChInfo == null)
				{
					return;
				}

				UIElement uie = sender as UIElement;

				if (uie != null)
				{
					// Capturing the mouse keeps move and up events coming to this element after
					// the pointer leaves it.
					uie.CaptureMouse();
					_isMouseDown = true;
					if (IsSettingMode == false)
					{
						Path_66.Fill = _RECenterOn;
					}
					// The press point and starting index form the drag anchor. MouseMove measures
					// each step count from this anchor rather than from the previous move, so
					// rounding does not accumulate.
					_lastPosition = e.GetPosition(RE_LED);
					_beforeRELEDPos = RELEDPos;
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}
		private void RE_EVENTCIRCLE_MouseUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				UIElement uie = sender as UIElement;

				if (uie != null)
				{
					uie.ReleaseMouseCapture();
					_isMouseDown = false;
					Path_66.Fill = _RECenter;
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}
		private void RE_EVENTCIRCLE_MouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				Point target = e.GetPosition(this.RE_LED);

				if (_isMouseDown)
				{

					Double oTop = 0;
					Double oHeight = this.RE_LED.Height;
					Point center = new Point();
					center.Y = oTop + oHeight / 2.0d;

					// The center cancels out, so rot is how far the pointer has moved up from the
					// press point. For example, pressing at Y=100 and moving to Y=73 gives rot 27
					// and lo 5, five segments above the start.
					Double a = _lastPosition.Y - center.Y;
					Double b = target.Y - center.Y;
					Double rot = a - b;

					Int32 rotv = 5;
					// The cast truncates and the integer division rounds toward zero, so a drag of
					// under 5 pixels changes nothing.
					Int32 lo = (Int32)rot / rotv;

					// Moves more than 20 steps from the anchor are ignored.
					if (Math.Abs(lo) > 20)
						return;

					RELEDPos = _beforeRELEDPos + lo;
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}
		private void RE_EVENTCIRCLE_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			try
			{
				if (IsSettingMode)
				{
					return;
				}
				if (ActiveConsoleChInfo == null)
				{
					return;
				}
				if (e != null)
				{
					// A delta of zero or less steps down. The RELEDPos setter clamps the result to
					// 0..19.
					if (e.Delta > 0)
					{
						RELEDPos++;
					}
					else
					{
						RELEDPos--;
					}
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		/// <summary>
		/// キー押下
		/// </summary>
		private void RECtrl_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				// Arrow keys step only while the encoder is held, and every key pressed during
				// that time is marked handled.
				if (_isMouseDown)
				{
					if (e.Key.Equals(Key.Up))
					{
						RELEDPos++;
					}
					else if (e.Key.Equals(Key.Down))
					{
						RELEDPos--;
					}

					e.Handled = true;
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		/// <summary>
		/// ターゲットアップデート
		/// </summary>
		private void RECtrl_TargetUpdated(object sender, DataTransferEventArgs e)
		{
			try
			{
				// TargetUpdated can also arrive from other bindings, so only REFaderPos changes
				// trigger a repaint.
				if (e.Property.Name == REFaderPosProperty.Name)
				{
					DrawREMeter();
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		/// <summary>
		/// CTRLキー押下中の回転ボタンのダブルクリックで0dbに設定
		/// </summary>
		private void RE_EVENTCIRCLE_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// CTRLキーが押されていないときは何もしない
				if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0)
				{
					return;
				}

				// A ClickCount of 2 is the second press of a double-click. Setting FaderGain to 0
				// means 0 dB, since gains are held in tenths.
				if (e.ClickCount != 2)
				{
					return;
				}

				if (ActiveStatusObject != null)
				{
					ActiveStatusObject.FaderGain = 0;
				}

			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				// Unlike the other handlers, this one rethrows failures after logging them.
				throw ex;
			}
		}

		private void m_nudFaderValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Only clicks that land on a TextBlock inside the box open the dialog.
				if (e.OriginalSource is TextBlock)
				{
					ConsoleFaderStatusObj ss = this.ActiveStatusObject;

					if (ss != null)
					{
						SingleValueDlg dlg = new SingleValueDlg("Fader Setting", "Fader (dB)", ((Double)ss.FaderGain) / 10.0d);
						dlg.Owner = Window.GetWindow(this);
						Boolean? result = dlg.ShowDialog();

						if (result.HasValue && result.Value)
						{
							// The entered dB is stored in tenths, truncated toward zero. For
							// example, -12.35 becomes -123.
							ss.FaderGain = (Int32)(dlg.Value * 10.0d);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
			}
		}

		private void DisableEncoderControl(Boolean bDisabled)
		{
			// When enabled, REFaderPos is bound to the status object's FaderPos and the overlay is
			// made nearly transparent. When disabled, the overlay is darkened and the display is
			// reset.
			if (bDisabled == false)
			{
				BindREFaderPos("FaderPos", ActiveStatusObject);
				RE_EVENTCIRCLE.Fill = new SolidColorBrush(Color.FromArgb(0x03, 0xFF, 0xFF, 0xFF));
			}
			else
			{
				// The binding is cleared before RELEDPos is set to 0. Otherwise that reset would
				// be written back to FaderPos through the two-way binding.
				BindingOperations.ClearBinding(this, REFaderPosProperty);
				RE_EVENTCIRCLE.Fill = new SolidColorBrush(Color.FromArgb(0x63, 0x00, 0x00, 0x00));
				RELEDPos = 0;
				m_nudFaderValue.Value = -700.0d;
			}

			RE_EVENTCIRCLE.IsEnabled = !bDisabled;
			m_nudFaderValue.IsEnabled = !bDisabled;
		}


		private void DisableEncoders()
		{
			Boolean isDisabled = false;

			// Unlike ModuleStateExpression, setting mode here skips the unassigned-channel check.
			// The controls therefore keep the status object as DataContext unless it reports the
			// channel disabled.
			if (IsSettingMode == false)
			{
				if (ActiveConsoleChInfo == null || ActiveConsoleChInfo.CCA.ChAreaInfo.ChArea == CHAREA.None)
				{
					isDisabled = true;
				}
			}

			if (ActiveStatusObject != null)
			{
				if (ActiveStatusObject.IsChannelEnabled == false)
				{
					isDisabled = true;
				}
			}
			if (isDisabled == false)
			{
				m_ctrlButtonLabel.DataContext = ActiveStatusObject;
				m_tbChNo.DataContext = ActiveStatusObject;
				m_nudFaderValue.DataContext = ActiveStatusObject;
			}
			else
			{
				m_ctrlButtonLabel.DataContext = null;
				m_tbChNo.DataContext = null;
				m_nudFaderValue.DataContext = null;
			}

			DisableEncoderControl(isDisabled);
		}

		private void BindREFaderPos(String bindPath, Object objSource)
		{
			// The path is resolved against objSource rather than the DataContext.
			// NotifyOnTargetUpdated is what lets RECtrl_TargetUpdated repaint when the source
			// changes.
			Binding newBinding = new Binding(bindPath);
			newBinding.Mode = BindingMode.TwoWay;
			newBinding.NotifyOnTargetUpdated = true;
			newBinding.Source = objSource;
			BindingOperations.SetBinding(this, REFaderPosProperty, newBinding);
		}

		private void UnbindREFaderPos()
		{
			BindingOperations.ClearBinding(this, REFaderPosProperty);
		}
	}
}
