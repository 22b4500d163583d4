/*
 * Supplies the selector window and its flow-view box button for one channel. Each created control
 * is bound to that channel's selector object once the control has loaded. The selector object is
 * looked up from the shared collection by channel on every access, so both the binding and the box
 * title reflect the collection's current entry. Detach drops the collection reference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.FlowView;
using MELDARIA.MatrixCtrl;
using MELDARIA.MatrixCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Manager {
	/// <summary>
	/// 打開視窗所使用的功能
	/// 1.Detach() 執行設定Window中物件為Null
	/// 2.CreateView() 建立視窗
	/// </summary>
	public class SelectorManager : WindowManagerBase, IWindowManager, IBoxButtonWindowManager {

	    private SelectorObjCollection m_lstSelectorObj;

		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="nChannel">CH值</param>
        public SelectorManager(int nChannel, SelectorObjCollection lstSelectorObj) {
			try {
                this.Channel = nChannel;
                m_lstSelectorObj = lstSelectorObj;
			} catch (System.Exception ex) {
				MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
                throw ex;
			}
		}

        #region Public Properties

        public int Channel {
            get;
            private set;
        }

        /// <summary>
        /// Queried from the collection on each read rather than stored.
        /// </summary>
        public SelectorObj SelectorObject {
            get {
                return m_lstSelectorObj.QuerySelectorObj(Channel);
            }
        }

        /// <summary>
        /// Box的標題名稱
        /// </summary>
        public string BoxName {
            // Places the channel-type text for the object's ChArea, followed by its channel
            // number, inside "Selector (...)".
            get {
                return string.Format("Selector ({0} {1})", DataConst.GetChannelTypeString(this.SelectorObject.ChArea), this.SelectorObject.Channel);
            }
        }

        #endregion

        #region View Loaded/Unloaded

		/// <summary>
		/// 載入畫面後
		/// </summary>
		protected override void ViewLoaded(object sender, RoutedEventArgs e) {
			// Binds to the element that raised Loaded, taken from OriginalSource; a source that is
			// not a FrameworkElement is ignored.
			try {
				FrameworkElement View = e.OriginalSource as FrameworkElement;
				if (View != null) {
					BindSelectorObject.Bind(this.SelectorObject, View);
				}
			} catch (System.Exception ex) {
				MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
			}
		}
		#endregion

		/// <summary>
		/// 關閉視窗
		/// </summary>
		public void Detach() {
            if (m_lstSelectorObj != null) {
                m_lstSelectorObj = null;
			}
		}

		/// <summary>
		/// 打開視窗內容
		/// </summary>
		public UserControl CreateView() {
			// If building the control throws, the error is logged and null is returned.
			SelectorAssign View = null;
			try {
				View = new SelectorAssign(UnitIDType.LANVEMEX_Console);
				View.Loaded += new RoutedEventHandler(ViewLoaded);
				View.Unloaded += new RoutedEventHandler(ViewUnloaded);
			} catch (System.Exception ex) {
				MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
			}
			return View;
		}

        /// <summary>
        /// 創造Flow View BoxButton
        /// </summary>
        public UserControl CreateBoxButton(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder) {
            // Same pattern as CreateView for the box control, which is built with the caller's
            // unit, channel area and order; it returns null on a construction error.
            SelectorBox View = null;
            try {
                View = new SelectorBox(nUnitID, cai, nOrder);
                View.Loaded += new RoutedEventHandler(ViewLoaded);
                View.Unloaded += new RoutedEventHandler(ViewUnloaded);
            } catch (System.Exception ex) {
                MELDARIA.WPFHelper.LoggingHelper.ErrorLog(ex);
            }
            return View;
        }
    }
}
