/*
 * Builds a graph window holding one EQChnl for each channel object passed in, and resizes each of
 * them when the window's rectangle changes. The list is filled once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.RespCtrl
{
    public class TotalRespWnd : GraphWnd
    {
        protected List<EQChnl> m_lstEQChnl;

        public TotalRespWnd(List<EQChnlObj> lstEQChnlData)
        {
            try
            {
                m_lstEQChnl = new List<EQChnl>();

                // Fills the channel list right after the list is created, which SetRect depends
                // on.
                Setup(lstEQChnlData);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void Setup(List<EQChnlObj> lstEQChnlData)
        {
            try
            {
                // An exception from any channel stops the loop, so the channels after it are never
                // added. The error is only logged.
                foreach (EQChnlObj eqChnlObj in lstEQChnlData)
                {
                    EQChnl eqChnl = new EQChnl(this, eqChnlObj);

                    Setup(eqChnl);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        protected void Setup(EQChnl eqChnl)
        {
            // Adds each channel to the list at most once, as judged by List.Contains.
            if (!m_lstEQChnl.Contains(eqChnl)) m_lstEQChnl.Add(eqChnl);

            eqChnl.Focusable = true;
        }

        public override void SetRect(Rect rect)
        {
            base.SetRect(rect);

            // Guards against SetRect running before the constructor has created the list.
            if (m_lstEQChnl != null)
            {
                foreach (EQChnl eqChnl in m_lstEQChnl)
                {
                    eqChnl.ChangeGraphSize();
                }
            }
        }
    }
}
