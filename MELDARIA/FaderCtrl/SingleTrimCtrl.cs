/*
 * Shows one channel's trim: a slider, a numeric value box, a polarity toggle, and the channel
 * number and name, all fed from the TrimObj passed to BindObject. That call also binds
 * ProtectionLevel to the box protection level for the object's unit, area and channel. Each change
 * of that level enables or disables the three editing controls by comparing it with the logged-on
 * user's level. Clicking the value box's text opens a dialog for entering a gain in dB, and the
 * parent panel calls SetActiveExpression to frame the control while its channel is active.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELDARIA.LANVEMEX;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.WPFHelper;
using MELDARIA.FaderCtrl.Logic;

namespace MELDARIA.FaderCtrl
{
    /// <summary>
    /// SingleTrimCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class SingleTrimCtrl : UserControl, IBindTrimObject, ISetActiveExpression
    {
        #region Member

        /// <summary>
        /// 保護レベルプロパティ
        /// 10/80/100など
        /// </summary>
        private static readonly
        DependencyProperty ProtectionLevelProperty =
            DependencyProperty.Register("ProtectionLevel",
                                        typeof(ProtectionLevel), typeof(SingleTrimCtrl),
                                        new FrameworkPropertyMetadata(OnProtectionLevelChanged));

        #endregion Member

        #region Constructor

        /// <summary>
        /// 構造体
        /// </summary>
        public SingleTrimCtrl()
        {
            try
            {
                InitializeComponent();

                // The slider and the value box share the range -150 to 150. The value box is bound
                // to TrimGain, which the dialog handler treats as tenths of a dB, so that span is
                // -15.0 to +15.0 dB.
                m_Fader.Maximum = 150;
                m_Fader.Minimum = -150;
                m_Fader.LargeChange = 1;

                this.m_nudFaderValue.BindParameter("TrimGain", "TrimGainString");
                this.m_nudFaderValue.SetValueMinMaxSmallChange(-150, 150, 1);
                this.m_nudFaderValue.SetToolTipText("Gain(dB)");

                m_txtChannel.SetBinding(TextBlock.TextProperty, "Channel");

                m_Fader.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(Fader_MouseDoubleClick);
                m_nudFaderValue.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(m_nudFaderValue_MouseLeftButtonDown);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        } 
        #endregion Constructor


        #region Property


        /// <summary>
        /// アクティブのオブジェクト
        /// </summary>
        public TrimObj ActiveObject
        {
            get;
            private set;
        }


        /// <summary>
        /// 保護レベル
        /// 10/80/100など
        /// </summary>
        public ProtectionLevel ProtectionLevel
        {
            get { return (ProtectionLevel)GetValue(ProtectionLevelProperty); }
            set { SetValue(ProtectionLevelProperty, value); }
        } 
        #endregion

        #region Function

		/// <summary>
		/// [CTRL＋左ボタンダブルクリック]でConversionValue＝ゼロリセット
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void Fader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
				{
					this.m_Fader.Value = 0;
				}
			}
			catch (Exception ex)
			{
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}

        private void m_nudFaderValue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a press whose original source is a TextBlock opens the dialog; clicks
                // elsewhere in the value box keep their normal behaviour.
                if (e.OriginalSource is System.Windows.Controls.TextBlock)
                {
                    TrimObj obj = ActiveObject;
                    if (obj != null && obj.IsEnabled)
                    {
                        // TrimGain is held in tenths of a dB, so a stored 125 appears in the
                        // dialog as 12.5.
                        SingleValueDlg dlg = new SingleValueDlg("Gain Setting", "Gain (dB)", obj.TrimGain / 10d);
                        dlg.Owner = Window.GetWindow(this);
                        if (dlg.ShowDialog() == true)
                        {
                            // The cast drops the fraction toward zero: 1.27 dB becomes 12, and
                            // -1.27 dB becomes -12.
                            obj.TrimGain = (int)(dlg.Value * 10);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged and not rethrown, so they do not propagate out of the
                // mouse handler.
                LoggingHelper.ErrorLog(ex);
            }
        }

		/// <summary>
        /// プロテクトレベル変更時処理
		/// 10/80/100など
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
        private static void OnProtectionLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The callback is static and shared by every instance, so it recovers the owning
                // control from d and forwards the call to the instance method.
                SingleTrimCtrl _this = d as SingleTrimCtrl;
                if (_this != null)
                {
                    _this.OnProtectionLevelChanged();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

		/// <summary>
		/// 編集可能か判定
		/// </summary>
		/// <returns></returns>
		protected bool IsEnableEdit()
		{
			//ログオンしているよりレベルが低かったら編集可能。
			if (this.ProtectionLevel <= DataDynamic.UserLogonLevel)
			{
				return true;
			}

			return false;
		}

        public void BindObject(TrimObj objTrim)
        {
            this.ActiveObject = objTrim;

            // Each call replaces the previous protection-level binding. objTrim must not be null,
            // because its members are read here.
            this.SetBinding(ProtectionLevelProperty,
                            BoxProtectionManager.CreateBinding(objTrim.UnitID, objTrim.ChArea,
                                                               objTrim.Channel,
                                                               Convert.ToInt32(InputBoxOrder.IN_TRIM)));

            m_Fader.DataContext = this.ActiveObject;
            m_nudFaderValue.DataContext = this.ActiveObject;
            m_tbtnPolarity.DataContext = this.ActiveObject;
            m_bdChannel.DataContext = this.ActiveObject;
            this.m_lblName.SetBinding(TextBlock.TextProperty, "Name");
            // The name label reads Name from the object's NameObj, not from the trim object
            // itself.
            this.m_lblName.DataContext = this.ActiveObject.NameObj;
            
            this.m_bdChannel.Background = ColorAttribute.GetAttribute(this.ActiveObject.ChArea);
        }

        public void SetActiveExpression(bool bActive)
        {
            // An inactive control gets a transparent stroke, which hides the frame.
            System.Windows.Media.Brush brush = bActive ? ColorAttribute.GetAttribute(BoxButtonParts.ActiveBorder) : System.Windows.Media.Brushes.Transparent;
            this.m_rectFrame.Stroke = brush;
        }

		/// <summary>
		/// プロテクレベルプロパティ変更時実行
		/// 10/80/100など
		/// </summary>
		protected void OnProtectionLevelChanged()
		{
			// One check drives all three editing controls, so they are enabled or disabled
			// together.
			this.m_Fader.IsEnabled = this.IsEnableEdit();
            this.m_nudFaderValue.IsEnabled = this.IsEnableEdit();
            this.m_tbtnPolarity.IsEnabled = this.IsEnableEdit();
		}
        #endregion Function

    }
}
