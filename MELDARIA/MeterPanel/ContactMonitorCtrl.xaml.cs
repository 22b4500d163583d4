/*
 * Shows one tab of contact monitors. The constructor titles the tab, and BindObjects fills its
 * stack with one ContactMonitorModule per contact status object, in array order, guarded by the
 * field declared in ContactMonitorCtrl_Member.cs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.MeterPanel
{
	/// <summary>
	/// ContactMonitorCtrl.xaml の相互作用ロジック
	/// </summary>
	public partial class ContactMonitorCtrl : IBindContactStatusObjects
    {
		#region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ContactMonitorCtrl(string sName, bool IsControlModule)
        {
            try
            {
                InitializeComponent();

                m_tabItem.Header = sName;

                // For modules other than control modules the tab control is collapsed, so it takes
                // no layout space.
                if (!IsControlModule)
                {
                    m_tabCtrl.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        #endregion

        #region IBindContactStatusObjects メンバ

        public void BindObjects(ContactStatusObj[] objects)
        {
            // Only the first non-empty array is bound; a null or empty array leaves the control
            // untouched and still bindable.
            if (m_aryContactObj != null) return;

            if (objects != null && objects.Length > 0)
            {
                m_aryContactObj = objects;
                m_stack.Children.Clear();

                ContactMonitorModule module;
                foreach (ContactStatusObj obj in m_aryContactObj)
                {
                    module = new ContactMonitorModule();
                    module.BindObject(obj);
                    m_stack.Children.Add(module);
                }
            }
        }
        #endregion
	}
}
