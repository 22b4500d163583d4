/*
 * Shows one memory's change-safe flags as four check boxes under a "Memory N:" caption, and docks
 * itself to the top when placed in a DockPanel. The boxes stay unbound until
 * SetMemoryChangeSafeInfo is called. That call keeps the info object and binds each box's
 * IsChecked to one of its Safe_a..Safe_d properties. Ticking a box then goes through those
 * setters, which also update the info's ChangeSafe dictionary.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// ChangeSafeSelectionPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ChangeSafeSelectionPanel : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ChangeSafeSelectionPanel()
        {
            try
            {
                InitializeComponent();
                DockPanel.SetDock(this, Dock.Top);
            }
            catch (Exception e)
            {
                // Construction failures are logged and then rethrown, so the code creating the
                // panel still receives the exception.
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// ChangeSafe情報の設定
        /// </summary>
        /// <param name="infoChangeSafe">ChangeSafe情報</param>
        public void SetMemoryChangeSafeInfo(MemoryChangeSafeInfo infoChangeSafe)
        {
            ChangeSafeInfo = infoChangeSafe;
            m_lblName.Text = string.Format("Memory {0}:", ChangeSafeInfo.No);
            // The binding path is a property name string, so each name passed below must match a
            // property on MemoryChangeSafeInfo exactly or that box stays unbound.
            Action<CheckBox, string> setBinding
                = (chkSafe, sName) =>
                {
                    Binding bind = new Binding(sName);
                    bind.Source = ChangeSafeInfo;
                    bind.NotifyOnTargetUpdated = true;
                    chkSafe.DataContext = ChangeSafeInfo;
                    chkSafe.SetBinding(CheckBox.IsCheckedProperty, bind);
                };
            setBinding(m_chkSafe_a, "Safe_a");
            setBinding(m_chkSafe_b, "Safe_b");
            setBinding(m_chkSafe_c, "Safe_c");
            setBinding(m_chkSafe_d, "Safe_d");
        }

        /// <summary>
        /// ChangeSafe情報
        /// </summary>
        public MemoryChangeSafeInfo ChangeSafeInfo { get; private set; }
    }
}
