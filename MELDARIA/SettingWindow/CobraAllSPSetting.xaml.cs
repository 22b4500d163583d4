/*
 * Dialog that collects three Cobra settings in controls created in code: bit latency and
 * resolution, per-unit priority, and per-unit bundle numbers. The latency and priority controls go
 * into m_stackCtrl, and the matrix goes into m_gridCtrl. The priority control raises
 * CobraPriorityCheckOk, which runs CheckEntries to turn OK on or off from its EnableOK flag. On OK
 * the dialog walks every unit ID, writes that unit's bundle numbers and, where present, its
 * priority, saves latency and resolution, then closes with DialogResult true.
 */
#region Using Directives
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using MELDARIA.LANVEMEX.Data;
	using MELDARIA.WPFHelper;
#endregion
namespace MELDARIA.SettingWindow {
	public partial class CobraAllSPSetting:Window {
		/// <summary>
		/// Cobra的Bundle控制项
		/// </summary>
		private CobraMatrixCtrl m_ctrlCobraMatrix;
		/// <summary>
		/// 延迟位数设置控制项
		/// </summary>
		private CobraBitLatencyCtrl m_ctrlBitLatency;
		/// <summary>
		/// Priority控制项
		/// </summary>
		private CobraPriorityCtrl m_ctrlPriority;
		#region Constructer
		public CobraAllSPSetting(bool bEnabled) {
			try {
				// Required to initialize variables
				this.InitializeComponent();
				//--标题--//
				m_lbTitle.Content=MELDARIA.SettingWindow.Properties.Resources.CobraNetBundleMatrixSetting;
				m_btnOk.Content=MELDARIA.SettingWindow.Properties.Resources.OK;
				m_btnCancel.Content=MELDARIA.SettingWindow.Properties.Resources.Cancel;
				//设置延迟位数控制项
				int nLatency=DataStatic.GetCobraLatency();
				int nResolution=DataStatic.GetCobraResolution();
				// The control is seeded with the stored latency and resolution. bEnabled is handed
				// to the latency and priority controls only; the matrix control is built without
				// it.
				m_ctrlBitLatency=new CobraBitLatencyCtrl(nLatency,nResolution,bEnabled);
				m_ctrlBitLatency.HorizontalAlignment=HorizontalAlignment.Left;
				m_ctrlBitLatency.VerticalAlignment=VerticalAlignment.Top;
				m_ctrlBitLatency.Margin=new Thickness(5);
				m_stackCtrl.Children.Add(m_ctrlBitLatency);
				//设置Priority控制项
				m_ctrlPriority=new CobraPriorityCtrl(bEnabled);
				m_ctrlPriority.CobraPriorityCheckOk+=new RoutedEventHandler(m_ctrlPriority_CobraPriorityCheckOk);
				m_ctrlPriority.HorizontalAlignment=HorizontalAlignment.Left;
				m_ctrlPriority.VerticalAlignment=VerticalAlignment.Top;
				m_ctrlPriority.Margin=new Thickness(5);
				m_stackCtrl.Children.Add(m_ctrlPriority);
				//设置CobraSPMatrix控制项
				m_ctrlCobraMatrix=new CobraMatrixCtrl();
				m_ctrlCobraMatrix.Margin=new Thickness(5);
				// The matrix spans two rows of m_gridCtrl.
				Grid.SetRowSpan(m_ctrlCobraMatrix,2);
				m_gridCtrl.Children.Add(m_ctrlCobraMatrix);
			} catch(Exception ex) {
				LoggingHelper.ErrorLog(ex);
				throw ex;
			}
		}
		#endregion
		#region Event Handler
        /// <summary>
        /// 优先编号和外部机事件触发，开始检查
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        private void m_ctrlPriority_CobraPriorityCheckOk(object sender,RoutedEventArgs e)
        {
            try
            {
                // Failures are logged and not rethrown, so an error in the check does not escape
                // the event.
                CheckEntries();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        /// <summary>
		/// 按下Ok纽，执行储存工作
		/// </summary>
		/// <param name="sender">发送者</param>
		/// <param name="e">事件参数</param>
		private void m_btnOk_Click(object sender,RoutedEventArgs e) {
			try {
				//Priority设置
				Dictionary<UnitIDType,int> dicTarget=m_ctrlPriority.dicPriorityResult;
                //Cobra bundle设置
                Dictionary<PhysicalNo, int> dicBundleNo;
               
                foreach (UnitIDType eUnitID in DataConst.UnitIDEnumeration()) {
					// Bundle numbers are read from the matrix one unit at a time and written to
					// that unit's DB entry.
					dicBundleNo = m_ctrlCobraMatrix.GetBundleNoResult(eUnitID);
					DataStatic.GetDB(eUnitID).SetCobraBundleNo(dicBundleNo);
					//同时储存延迟设定
					DataStatic.SetCobraLatencyResolution(m_ctrlBitLatency.Latency, m_ctrlBitLatency.Resolution);
					// A unit missing from the priority result gets no SetCobraPriority call.
					if (dicTarget.ContainsKey(eUnitID))
					{
						DataStatic.GetDB(eUnitID).SetCobraPriority(dicTarget[eUnitID]);
					}
                }
				
				//关掉当前画面
				DialogResult=true;
				Close();
			} catch(Exception ex) {
				// If a write fails partway through the loop, the units already written stay
				// written, and the dialog stays open because Close is skipped.
				LoggingHelper.ErrorLog(ex);
			}
		}
		/// <summary>
		/// 拖移勾选框时，画面跟着移动
		/// </summary>
		/// <param name="sender">发送者</param>
		/// <param name="e">事件参数</param>
		private void NoneStyleWindow_MouseLeftButtonDown(object sender,MouseButtonEventArgs e) {
			try {
				// DragMove throws unless the left mouse button is down; the catch logs that case.
				this.DragMove();
			} catch(Exception ex) {
				LoggingHelper.ErrorLog(ex);
			}
		}
		#endregion
		#region Private Method
		/// <summary>
		/// 检查订定是否可以按OK按钮，可以传回true
		/// </summary>
		public void CheckEntries() {
			// The result is applied straight to the OK button and is not returned.
			bool bOK=true;
			//必须有至少一个不重复的号码
			if(!(m_ctrlPriority.EnableOK)) {
				bOK=false;
			}
			m_btnOk.IsEnabled=bOK;
		}
		#endregion
	}
}
