/// 
///	@file	XoverCtrl.xaml.cs
/// 


using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Ink;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using MELDARIA.EQCtrl;
using MELDARIA.WPFHelper;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.XoverCtrl
{
    ///
    /// 曲線繪製視窗物件
    ///
    public partial class XoverCtrl : UserControl
    {
        #region CNTR/DSTR
        public XoverCtrl()
        {
            try
            {
                // A failure while loading the markup is logged and swallowed, so the constructor
                // still returns a control.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        public void UserControl_Loaded(object sender, EventArgs e)
        {
            try
            {
                // The created object is handed this control and is not kept in any field here.
                new ActiveXoverObject(this);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }
        #endregion

        #region EQCtrl Method
        public void Attach(List<XoverChnlObj> lstEQChnlData)
        {
            // Wraps the channel list in a new XoverWnd and sets it as the layout's graph window.
            // Detach sets m_layout to null, so Attach must come before Detach, not after it.
            m_layout.SetGraphWnd(new XoverWnd(lstEQChnlData));
        }
        
        /// <summary>
        /// 解除指定黏在EQCtrl上物件的Event監聽關係
        /// </summary>
        public void Detach()
        {
            m_layout.Detach();
            // Clearing the field leaves nothing on this control that refers to the detached
            // layout.
            m_layout = null;
        }
        #endregion
    }

}
