/*
 * Builds a total channel whose FqQuals is the sum of the FqQuals of the given channels. The
 * constructor adds each source's data and subscribes to its AddFqQuals and SubFqQuals events. The
 * handlers then add or subtract the sending FqQuals so that the total tracks the sources, and
 * Close removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.EQCtrl.Logic
{
    public class SynthesisChnlObj : EQChnlObj
    {
        private List<EQChnlObj> m_lstEQChnlData;

        public SynthesisChnlObj(List<EQChnlObj> lstEQChnlData) : base(CHAREA.None, 0)
        {
            if (FqQuals != null)
            {
                FqQuals.AllClear();
            }

            m_lstEQChnlData = lstEQChnlData;
            // Channels without FqQuals are skipped and never subscribed.
            foreach (var eqPtA in m_lstEQChnlData)
            {
                if (eqPtA.FqQuals != null)
                {
                    eqPtA.FqQuals.AddFqQuals += FqQuals_AddFqQuals;
                    eqPtA.FqQuals.SubFqQuals += FqQuals_SubFqQuals;
                    FqQuals.Add(eqPtA.FqQuals);
                }
            }
        }

        ~SynthesisChnlObj()
        {
            Close();
        }

        public override void Close()
        {
            if (!m_bClosed)
            {
                foreach (EQChnlObj eqPtA in m_lstEQChnlData)
                {
                    if (eqPtA.FqQuals != null)
                    {
                        eqPtA.FqQuals.AddFqQuals -= FqQuals_AddFqQuals;
                        eqPtA.FqQuals.SubFqQuals -= FqQuals_SubFqQuals;
                    }
                }
                m_lstEQChnlData = null;

                base.Close();
            }
        }

        /// <summary>
        /// Each handler treats the sender as the changed source and notifies listeners after
        /// updating the total. Senders that are not FqQuals are ignored.
        /// </summary>
        private void FqQuals_AddFqQuals(object sender, EventArgs e)
        {
            FqQuals pFqQuals = sender as FqQuals;
            if (pFqQuals != null)
            {
                FqQuals.Add(pFqQuals);
                FqQuals.NotifyPropertyChanged();
            }
        }

        private void FqQuals_SubFqQuals(object sender, EventArgs e)
        {

            FqQuals pFqQuals = sender as FqQuals;
            if (pFqQuals != null)
            {
                FqQuals.Sub(pFqQuals);
                FqQuals.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Marks this channel as the total of several channels.
        /// </summary>
        public override bool IsTotalChnl()
        {
            return true;
        }
    }
}
