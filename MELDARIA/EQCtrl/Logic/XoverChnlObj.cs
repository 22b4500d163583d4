/*
 * Builds the crossover view of one output channel from database record IDs. Filter records become
 * XoverFltObj points placed in two high-pass and two low-pass slots, and each gain/delay record
 * yields one XoverGainObj followed by one XoverDelayObj. Every point is kept in a per-table list
 * for lookup by record ID, has the channel's DataDisposed, AddCoef and SubCoef handlers attached,
 * and is registered through AddEQPoint. Close detaches those handlers and empties the slots.
 * Recreate rebuilds the same lists in place. SetMinMaxFreq and GetCenterFreqGain derive frequency
 * limits and the band centre from the first high-pass and first low-pass slots.
 */
using System;
using System.Collections.Generic;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// <para>QueryEQData</para>
    /// <para>BoxEnumeration</para>
    /// </summary>
    public class XoverChnlObj : EQChnlObj
    {
        /// <summary>
        /// create <see cref="XoverChnlObj"/>
        /// </summary>
        /// <param name="nUnitID"></param>
        /// <param name="nChannel"></param>
        /// <param name="nBoxType"></param>
        /// <returns></returns>
        public static XoverChnlObj CreateXoverChnlObj(UnitIDType nUnitID, int nChannel, BOXTYPE nBoxType)
        {
            // An absent or empty result makes the factory return null instead of an empty channel,
            // so callers must check for null.
            int[] tbXoverData = EQChnlObj.QueryEQData(nUnitID, DataParam.TableName.DBEQ, CHAREA.Output, nChannel, nBoxType);
            if (tbXoverData != null && tbXoverData.Length > 0)
            {
                return new XoverChnlObj(nUnitID, nChannel, nBoxType, tbXoverData);
            }
            return null;
        }

        /// <summary>
        /// Maps a table name to its points. XoverGainObj.TableName and XoverDelayObj.TableName are
        /// the same string, so gain and delay points share one list.
        /// </summary>
        private Dictionary<string, List<EQPointObj>> m_dicMixedPointObj = new Dictionary<string, List<EQPointObj>>();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="nChannel"></param>
        /// <param name="nBoxType"></param>
        /// <param name="aryEQRID"></param>
        public XoverChnlObj(UnitIDType nUnitID, int nChannel, BOXTYPE nBoxType, int[] aryEQRID)
            : base(nUnitID, CHAREA.Output, nChannel, nBoxType)
        {
            // Both slot arrays must exist before CreateEQPoint runs, because it stores filters
            // into them.
            HPFObject = new XoverFltObj[2];
            LPFObject = new XoverFltObj[2];
            List<EQPointObj> tbXoverFilter = new List<EQPointObj>();
            // The list goes into the dictionary before it is filled, and Recreate later clears and
            // refills this same instance.
            m_dicMixedPointObj[EQPointObj.TableName] = tbXoverFilter;
            foreach (int nRID in aryEQRID)
            {
                tbXoverFilter.Add(CreateEQPoint(nUnitID, nRID));
            }
            {
                List<EQPointObj> tbXoverGainDelay = new List<EQPointObj>();
                m_dicMixedPointObj[XoverGainObj.TableName] = tbXoverGainDelay;
                {
                    // When this query returns null or nothing, the gain/delay list stays empty and
                    // Gain and Delay stay null.
                    int[] tbXoverGainDelayData = EQChnlObj.QueryEQData(nUnitID, DataParam.TableName.DBXoverGainDelay, nChannel, nBoxType);
                    if (tbXoverGainDelayData != null && tbXoverGainDelayData.Length > 0)
                    {
                        foreach (int nRID in tbXoverGainDelayData)
                        {
                            // Each record ID adds a gain point and then a delay point, so the list
                            // holds pairs in that order. Gain and Delay end up pointing at the
                            // pair for the last ID.
                            tbXoverGainDelay.Add(AddXoverGainPoint(nUnitID, nRID));
                            tbXoverGainDelay.Add(AddXoverDelayPoint(nUnitID, nRID));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~XoverChnlObj()
        {
            // Close guards on m_bClosed, so a finalizer run after an explicit Close does nothing
            // further.
            Close();
        }

        public override void Close()
        {
            if (!m_bClosed)
            {
                WatingDispose = false;
                // Undoes the three subscriptions made in CreateEQPoint, AddXoverGainPoint and
                // AddXoverDelayPoint.
                foreach (EQPointObj eqPoint in EQPointList)
                {
                    eqPoint.DataDisposed -= eqPoint_DataDisposed;
                    eqPoint.AddCoef -= eqPoint_AddCoef;
                    eqPoint.SubCoef -= eqPoint_SubCoef;
                }

                HPFObject[0] = null;
                HPFObject[1] = null;
                LPFObject[0] = null;
                LPFObject[1] = null;
                base.Close();
                // The flag is set only after base.Close has finished, so any later Close call
                // skips all of this work.
                m_bClosed = true;
            }
        }

        /// <summary>
        /// Slot 0 holds the filter whose EORDER % 4 is 0, and slot 1 the one whose result is 1. In
        /// LPFObject, slot 0 holds result 2 and slot 1 holds result 3.
        /// </summary>
        public XoverFltObj[] HPFObject { get; private set; }

        public XoverFltObj[] LPFObject { get; private set; }

        public XoverGainObj Gain { get; private set; }

        public XoverDelayObj Delay { get; private set; }

        /// <summary>
        /// Clears the closed flag so a later Close runs again, then tries every crossover box type
        /// in EQBoxEnumeration order. Each box type with filter data sets BoxType and refills the
        /// lists, so the last matching box type decides the final content.
        /// </summary>
        public override void Recreate(UnitIDType nUnitID)
        {
            m_bClosed = false;
            foreach (BOXTYPE nBoxType in EQBoxEnumeration())
            {
                int[] tbXoverData = EQChnlObj.QueryEQData(nUnitID, DataParam.TableName.DBEQ, Channel, nBoxType);
                if (tbXoverData != null && tbXoverData.Length > 0)
                {
                    BoxType = nBoxType;
                    List<EQPointObj> tbXoverFilter = m_dicMixedPointObj[EQPointObj.TableName];
                    tbXoverFilter.Clear();
                    foreach (int nRID in tbXoverData)
                    {
                        tbXoverFilter.Add(CreateEQPoint(nUnitID, nRID));
                    }

                    // The gain/delay list is cleared only when new data exists. Otherwise the
                    // points from the earlier build stay in place.
                    tbXoverData = EQChnlObj.QueryEQData(nUnitID, DataParam.TableName.DBXoverGainDelay, Channel, nBoxType);
                    if (tbXoverData != null && tbXoverData.Length > 0)
                    {
                        List<EQPointObj> tbXoverGainDelay = m_dicMixedPointObj[XoverGainObj.TableName];
                        tbXoverGainDelay.Clear();
                        foreach (int nRID in tbXoverData)
                        {
                            tbXoverGainDelay.Add(AddXoverGainPoint(nUnitID, nRID));
                            tbXoverGainDelay.Add(AddXoverDelayPoint(nUnitID, nRID));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads EORDER for this record, using -1 when it is missing, and picks a slot from EORDER
        /// % 4. For example, EORDER 6 gives 2, which is LPFObject[0]. C# % keeps the sign, so the
        /// -1 fallback gives -1, matches no case, and returns null without subscribing or
        /// registering anything. Two records with the same remainder both go into the list, but the
        /// second one replaces the first in the slot.
        /// </summary>
        protected override EQPointObj CreateEQPoint(UnitIDType nUnitID, int nRID)
        {
            string sTableName = DataParam.TableName.DBEQ.ToString();
            int nEOrder = DataParam.GetDB(nUnitID).GetInt32Value(sTableName, TableEQInParam.EORDER, -1, nRID);
            EQPointObj objRet = null;
            int i = nEOrder % 4;
            switch (i)
            {
                case 0:
                    objRet = HPFObject[0] = new XoverFltObj(nUnitID, nRID);
                    break;
                case 1:
                    objRet = HPFObject[1] = new XoverFltObj(nUnitID, nRID);
                    break;
                case 2:
                    objRet = LPFObject[0] = new XoverFltObj(nUnitID, nRID);
                    break;
                case 3:
                    objRet = LPFObject[1] = new XoverFltObj(nUnitID, nRID);
                    break;
            }
            if (objRet != null)
            {
                objRet.DataDisposed += eqPoint_DataDisposed;
                objRet.AddCoef += eqPoint_AddCoef;
                objRet.SubCoef += eqPoint_SubCoef;
                AddEQPoint(objRet);
            }

            return objRet;
        }

        /// <summary>
        /// Add eq point object: XoverGainObj
        /// </summary>
        /// <param name="nRID"></param>
        /// <returns></returns>
        protected EQPointObj AddXoverGainPoint(UnitIDType nUnitID, int nRID)
        {
            // Assigning here makes Gain always refer to the most recently added gain point.
            EQPointObj eqPoint = Gain = new XoverGainObj(nUnitID, nRID);
            if (eqPoint != null)
            {
                eqPoint.DataDisposed += eqPoint_DataDisposed;
                eqPoint.AddCoef += eqPoint_AddCoef;
                eqPoint.SubCoef += eqPoint_SubCoef;
                AddEQPoint(eqPoint);
            }
            return eqPoint;
        }

        /// <summary>
        /// Add eq point object: XoverDelayObj
        /// </summary>
        /// <param name="nRID"></param>
        /// <returns></returns>
        protected EQPointObj AddXoverDelayPoint(UnitIDType nUnitID, int nRID)
        {
            // Assigning here makes Delay always refer to the most recently added delay point.
            EQPointObj eqPoint = Delay = new XoverDelayObj(nUnitID, nRID);
            if (eqPoint != null)
            {
                eqPoint.DataDisposed += eqPoint_DataDisposed;
                eqPoint.AddCoef += eqPoint_AddCoef;
                eqPoint.SubCoef += eqPoint_SubCoef;
                AddEQPoint(eqPoint);
            }
            return eqPoint;
        }

        /// <summary>
        /// Keeps high-pass and low-pass a factor of √2 apart. Both HPF slots are capped at LPF slot
        /// 0's frequency divided by √2, and both LPF slots are floored at HPF slot 0's frequency
        /// times √2. For example, LPF0 at 2000 caps the HPFs at about 1414.2, and HPF0 at 100
        /// floors the LPFs at about 141.4. An empty slot 0 falls back to the global minimum or
        /// maximum frequency.
        /// </summary>
        public override void SetMinMaxFreq()
        {
            EQPointObj eqPointHPF0 = HPFObject[0];
            EQPointObj eqPointHPF1 = HPFObject[1];
            EQPointObj eqPointLPF0 = LPFObject[0];
            EQPointObj eqPointLPF1 = LPFObject[1];
            double dMinFreq = (eqPointHPF0 != null) ? eqPointHPF0.Freq : CONSTVALUE.g_dFreqMin;
            double dMaxFreq = (eqPointLPF0 != null) ? eqPointLPF0.Freq : CONSTVALUE.g_dFreqMax;
            double dQ = Math.Sqrt(2.0);
            if (eqPointHPF0 != null)
            {
                eqPointHPF0.SetMaxFreq(dMaxFreq / dQ);
            }
            if (eqPointHPF1 != null)
            {
                eqPointHPF1.SetMaxFreq(dMaxFreq / dQ);
            }
            if (eqPointLPF0 != null)
            {
                eqPointLPF0.SetMinFreq(dMinFreq * dQ);
            }
            if (eqPointLPF1 != null)
            {
                eqPointLPF1.SetMinFreq(dMinFreq * dQ);
            }
        }

        /// <summary>
        /// Get Center-Frequency-Gain
        /// </summary>
        /// <returns></returns>
        public override FREQGAIN GetCenterFreqGain(bool bOnLine)
        {
            FREQGAIN freqGain;
            freqGain = new FREQGAIN();

            EQPointObj eqPointHPF0 = HPFObject[0];
            EQPointObj eqPointLPF0 = LPFObject[0];
            EQPointObj eqPointGain = Gain;

            double dFreqMin = (eqPointHPF0 != null) ? eqPointHPF0.Freq : CONSTVALUE.g_dFreqMin;
            double dFreqMax = (eqPointLPF0 != null) ? eqPointLPF0.Freq : CONSTVALUE.g_dFreqMax;
            // The centre is the geometric mean of the band edges. For example, 100 and 10000 give
            // sqrt(1,000,000) = 1000.
            freqGain.dFreq = Math.Sqrt(dFreqMin * dFreqMax);
            // Online, the gain is read from the response curve at the centre, and it stays as
            // constructed when FqQuals is null. Offline, it comes from HPF0, then LPF0, then the
            // gain point, in that order of preference.
            if (bOnLine)
            {
                if (FqQuals != null)
                {
                    freqGain.dGain = FqQuals.GetAmplitude(freqGain.dFreq);
                }
            }
            else if (eqPointHPF0 != null)
            {
                freqGain.dGain = eqPointHPF0.Gain;
            }
            else if (eqPointLPF0 != null)
            {
                freqGain.dGain = eqPointLPF0.Gain;
            }
            else
            {
                freqGain.dGain = eqPointGain.Gain;
            }

            return freqGain;
        }

        /// <summary>
        /// Returns null for an unknown table name and an empty array when no point matches. For the
        /// gain/delay table, one record ID returns both its gain point and its delay point.
        /// </summary>
        public EQPointObj[] QueryEQPointObj(string sTableName, int nRID)
        {
            if (!m_dicMixedPointObj.ContainsKey(sTableName))
            {
                return null;
            }
            List<EQPointObj> listObjects = new List<EQPointObj>();
            foreach (EQPointObj squObj in m_dicMixedPointObj[sTableName])
            {
                if (squObj.RID == nRID)
                {
                    listObjects.Add(squObj);
                }
            }
            return listObjects.ToArray();
        }

        /// <summary>
        /// This order, 1 through 32, is the order Recreate tries box types, so higher-numbered
        /// boxes with data override lower ones.
        /// </summary>
        private static IEnumerable<BOXTYPE> EQBoxEnumeration()
        {
            yield return BOXTYPE.CMB_XOVER1;
            yield return BOXTYPE.CMB_XOVER2;
            yield return BOXTYPE.CMB_XOVER3;
            yield return BOXTYPE.CMB_XOVER4;
            yield return BOXTYPE.CMB_XOVER5;
            yield return BOXTYPE.CMB_XOVER6;
            yield return BOXTYPE.CMB_XOVER7;
            yield return BOXTYPE.CMB_XOVER8;
            yield return BOXTYPE.CMB_XOVER9;
            yield return BOXTYPE.CMB_XOVER10;
            yield return BOXTYPE.CMB_XOVER11;
            yield return BOXTYPE.CMB_XOVER12;
            yield return BOXTYPE.CMB_XOVER13;
            yield return BOXTYPE.CMB_XOVER14;
            yield return BOXTYPE.CMB_XOVER15;
            yield return BOXTYPE.CMB_XOVER16;
            yield return BOXTYPE.CMB_XOVER17;
            yield return BOXTYPE.CMB_XOVER18;
            yield return BOXTYPE.CMB_XOVER19;
            yield return BOXTYPE.CMB_XOVER20;
            yield return BOXTYPE.CMB_XOVER21;
            yield return BOXTYPE.CMB_XOVER22;
            yield return BOXTYPE.CMB_XOVER23;
            yield return BOXTYPE.CMB_XOVER24;
            yield return BOXTYPE.CMB_XOVER25;
            yield return BOXTYPE.CMB_XOVER26;
            yield return BOXTYPE.CMB_XOVER27;
            yield return BOXTYPE.CMB_XOVER28;
            yield return BOXTYPE.CMB_XOVER29;
            yield return BOXTYPE.CMB_XOVER30;
            yield return BOXTYPE.CMB_XOVER31;
            yield return BOXTYPE.CMB_XOVER32;
        }
    }
}
