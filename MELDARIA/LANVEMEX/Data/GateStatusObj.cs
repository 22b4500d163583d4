/*
 * Models the gate meter state of one channel on a unit and keeps bindings informed when it
 * changes. Each GateStatusObj stores a pre level, a reduction, a post level derived from those
 * two, and a gate flag. Update compares each incoming value with the stored one and writes only
 * the values that differ. It then raises GateClose for a flag change, and one GateStatus
 * notification for any change in the three levels. GateStatusObjCollection builds one object per
 * row that the status table returns, and it can look an object up by channel number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Data;

namespace MELDARIA.LANVEMEX.Data
{
    public class GateStatusObj: INotifyPropertyChanged
    {
        /// <summary>
        /// These bounds are in the same units as the RMS levels. Only MIN_METER_THRESH is applied
        /// in this file: it sets the starting value of both meters and the floor of the post level.
        /// </summary>
        public const int MAX_METER_THRESH = 20;
        public const int MIN_METER_THRESH = -60;

        protected UnitIDType UnitID { get; private set; }
        public int RID { get; private set; }
        public static readonly string TableName = DataDynamic.TableName.DBStatusGate.ToString();
        public int Channel { get; private set; }

        private int m_nPreRMSLevel;
        private int m_nPostRMSLevel;
        private int m_nReduction;
        private bool m_bGateClose;

        public GateStatusObj(UnitIDType nUnitID, int nRID, int nChannel)
        {
            try
            {
                UnitID = nUnitID;
                RID = nRID;
                Channel = nChannel;
                m_nPreRMSLevel = MIN_METER_THRESH;
                m_nPostRMSLevel = MIN_METER_THRESH;
                m_nReduction = 0;
                m_bGateClose = false;
            }
            catch (Exception e)
            {
                WPFHelper.LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        /// <summary>
        /// for metering, binding
        /// </summary>
        public int PreRMSLevel
        {
            get
            {
                return m_nPreRMSLevel;
            }
        }

        public int PostRMSLevel
        {
            get
            {
                return m_nPostRMSLevel;
            }
        }

        public bool GateClose
        {
            get
            {
                return m_bGateClose;
            }
        }

        /// <summary>
        /// This is a change counter, not a status value. Update adds one whenever the pre level,
        /// the reduction or the post level changes, so a binding on GateStatus can refresh every
        /// meter from one notification.
        /// </summary>
        public ulong GateStatus { get; private set; }

        /// <summary>
        /// A gate change on its own raises only GateClose and leaves the GateStatus counter
        /// unchanged.
        /// </summary>
        public void Update(int nNewRMSLevel, int nNewReduction, bool bGateOn)
        {
            bool bUpdatedGateStatus = false;
            if (m_nPreRMSLevel != nNewRMSLevel)
            {
                m_nPreRMSLevel = nNewRMSLevel;
                bUpdatedGateStatus = true;
            }
            if (m_nReduction != nNewReduction)
            {
                m_nReduction = nNewReduction;
                bUpdatedGateStatus = true;
            }
            
            // The post level is the pre level plus the reduction, floored at MIN_METER_THRESH but
            // never capped at MAX_METER_THRESH. For example, pre -10 with reduction -20 gives -30,
            // and pre -50 with reduction -30 gives -80, which is raised to -60.
            int nNewPostLevel = m_nPreRMSLevel + m_nReduction;
            if(nNewPostLevel < MIN_METER_THRESH)
            {
                nNewPostLevel = MIN_METER_THRESH;
            }
            if (m_nPostRMSLevel != nNewPostLevel)
            {
                m_nPostRMSLevel = nNewPostLevel;
                bUpdatedGateStatus = true;
            }
            // GateClose stores the third argument exactly as passed in.
            if (m_bGateClose != bGateOn)
            {
                m_bGateClose = bGateOn;
                NotifyPropertyChange("GateClose");
            }

            if (bUpdatedGateStatus)
            {
                GateStatus = GateStatus + 1;
                NotifyPropertyChange("GateStatus");
            }
        }

        public void NotifyPropertyChange(string sPropertyName)
        {
            PropertyChangedEventHandler eventPropertyChanged = PropertyChanged;
            if (eventPropertyChanged != null)
            {
                eventPropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;
    }

    public class GateStatusObjCollection : ObservableCollection<GateStatusObj>
    { 
        /// <summary>
        /// Each usable row becomes one object carrying that row's RID and CH. A null table leaves
        /// the collection empty, and items that are not a DataRow are skipped. A RID or CH value
        /// that Convert.ToInt32 cannot convert throws out of the constructor.
        /// </summary>
        public GateStatusObjCollection(UnitIDType nUnitID, DataDynamic dbDynamic)
        {
            Dictionary<string, object> dictParams = new Dictionary<string, object>();
            // The query is made with a single parameter, CH, set to 0; GetSelectedValues decides
            // which rows that selects.
            dictParams["CH"] = 0;
            DataTable dtRIDs = dbDynamic.GetSelectedValues(GateStatusObj.TableName, dictParams, null);
            if(dtRIDs != null)
            {
                foreach (var drObj in dtRIDs.Rows)
                {
                    DataRow dr = drObj as DataRow;
                    if (dr == null)
                    {
                        continue;
                    }
                    int nRID = Convert.ToInt32(dr["RID"]);
                    int nChannel = Convert.ToInt32(dr["CH"]);

                    Add(new GateStatusObj(nUnitID, nRID, nChannel));
                }
            }
        }

        /// <summary>
        /// A linear scan returns the first object whose Channel matches, so if channels repeat, the
        /// earliest one added wins. The method returns null when nothing matches.
        /// </summary>
        public GateStatusObj QueryGateStatusObj(int nChannel)
        {
            foreach (var inputGateStatusObj in this)
            {
                if (inputGateStatusObj.Channel == nChannel)
                {
                    return inputGateStatusObj;
                }
            }
            return null;
        }
    }
}
