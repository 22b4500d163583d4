/*
 * Holds one input channel's automix settings as ints and bools and converts them to and from table
 * rows and `DBAutomixEnt` records. `CopyTo` copies all values into another object for stereo
 * linking. `Verify` checks incoming column values against the held ones, before `DBAutomix`
 * reports a difference.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBAutomixParam
    {
        #region Initialize
        /// <summary>
        /// constructor with default values
        /// </summary>
        /// <param name="bEnabled"></param>
        public DBAutomixParam(bool bEnabled)
        {
            // Default state for a new or reset channel. Only the enabled flag comes from the
            // caller; the other values are fixed here.
            m_bEnabled = bEnabled;
            m_nGroupingNo = 0;
            m_nAutomixGroup = 0;
            m_nGThresh = -40;
            m_nGHysteresis = 0;
            m_nGDepth = -20;
            m_nGHold = 0;
            m_nGAttack = 0;
            m_nGRelease = 0;
            m_bGOn = false;
            m_bNOMOn = false;
            m_nDPriority = 8;
            m_nDDepth = -20;
            m_nDAttack = 0;
            m_nDRelease = 0;
            m_bDOn = false;
        }
        #endregion

        #region Initialize
        public DBAutomixParam(DataRow dr)
        {
            // Any nonzero value in the flag columns counts as true, not only 1.
            m_bEnabled = (Convert.ToInt32(dr["ENABLED"]) == 0) ? false : true;
            m_nGroupingNo = Convert.ToInt32(dr["GROUPINGNO"]);
            m_nAutomixGroup = Convert.ToInt32(dr["AUTOMIXGROUP"]);

            m_nGThresh = Convert.ToInt32(dr["G_THRESH"]);
            m_nGHysteresis = Convert.ToInt32(dr["G_HYSTERESIS"]);
            m_nGDepth = Convert.ToInt32(dr["G_DEPTH"]);
            m_nGHold = Convert.ToInt32(dr["G_HOLD"]);
            m_nGAttack = Convert.ToInt32(dr["G_ATTACK"]);
            m_nGRelease = Convert.ToInt32(dr["G_RELEASE"]);
            m_bGOn = (Convert.ToInt32(dr["G_ON"]) == 0) ? false : true;
            m_bNOMOn = (Convert.ToInt32(dr["NOM_ON"]) == 0) ? false : true;

            m_nDPriority = Convert.ToInt32(dr["D_PRIORITY"]);
            m_nDDepth = Convert.ToInt32(dr["D_DEPTH"]);
            m_nDAttack = Convert.ToInt32(dr["D_ATTACK"]);
            m_nDRelease = Convert.ToInt32(dr["D_RELEASE"]);
            m_bDOn = (Convert.ToInt32(dr["D_ON"]) == 0) ? false : true;
        }

        /// <summary>
        /// Widens the entity's byte and `Int16` fields back to int. The `Int16` fields keep their
        /// sign, so a stored -40 comes back as -40.
        /// </summary>
        public DBAutomixParam(DBAutomixEnt entity)
        {
            m_bEnabled = (entity.ENABLED == 0) ? false : true;
            m_nGroupingNo = (Int32)Convert.ToInt64(entity.GROUPINGNO);
            m_nAutomixGroup = (Int32)Convert.ToInt64(entity.AUTOMIXGROUP);

            m_nGThresh = (Int32)Convert.ToInt64(entity.G_THRESH);
            m_nGHysteresis = (Int32)Convert.ToInt64(entity.G_HYSTERESIS);
            m_nGDepth = (Int32)Convert.ToInt64(entity.G_DEPTH);
            m_nGHold = (Int32)Convert.ToInt64(entity.G_HOLD);
            m_nGAttack = (Int32)Convert.ToInt64(entity.G_ATTACK);
            m_nGRelease = (Int32)Convert.ToInt64(entity.G_RELEASE);
            m_bGOn = (entity.G_ON == 0) ? false : true;
            m_bNOMOn = (entity.NOM_ON == 0) ? false : true;

            m_nDPriority = (Int32)Convert.ToInt64(entity.D_PRIORITY);
            m_nDDepth = (Int32)Convert.ToInt64(entity.D_DEPTH);
            m_nDAttack = (Int32)Convert.ToInt64(entity.D_ATTACK);
            m_nDRelease = (Int32)Convert.ToInt64(entity.D_RELEASE);
            m_bDOn = (entity.D_ON == 0) ? false : true;
        }
        #endregion

        #region attribute
        /// <summary>
        /// Controls which channels `DBAutomix` writes when not reloading all of them, and which
        /// rows `Store` reads back.
        /// </summary>
        public bool m_bEnabled;
        public int m_nGroupingNo;
        public int m_nAutomixGroup;

        public int m_nGThresh;
        public int m_nGHysteresis;
        public int m_nGDepth;
        public int m_nGHold;
        public int m_nGAttack;
        public int m_nGRelease;
        public bool m_bGOn;
        public bool m_bNOMOn;

        public int m_nDPriority;
        public int m_nDDepth;
        public int m_nDAttack;
        public int m_nDRelease;
        public bool m_bDOn;
        #endregion

        #region method
        /// <summary>
        /// copy this parameter into new channel
        /// </summary>
        public void CopyTo(DBAutomixParam param)
        {
            // The enabled flag is copied along with the settings, so the target channel's
            // enablement follows the source.
            param.m_bEnabled = m_bEnabled;
            param.m_nGroupingNo = m_nGroupingNo;
            param.m_nAutomixGroup = m_nAutomixGroup;

            param.m_nGThresh = m_nGThresh;
            param.m_nGHysteresis = m_nGHysteresis;
            param.m_nGDepth = m_nGDepth;
            param.m_nGHold = m_nGHold;
            param.m_nGAttack = m_nGAttack;
            param.m_nGRelease = m_nGRelease;
            param.m_bGOn = m_bGOn;
            param.m_bNOMOn = m_bNOMOn;

            param.m_nDPriority = m_nDPriority;
            param.m_nDDepth = m_nDDepth;
            param.m_nDAttack = m_nDAttack;
            param.m_nDRelease = m_nDRelease;
            param.m_bDOn = m_bDOn;
        }

        /// <summary>
        /// Compares 14 of the 16 values, skipping ENABLED and GROUPINGNO, and returns false at the
        /// first mismatch. Each compared key must be present in the dictionary, or its indexer
        /// throws `KeyNotFoundException`.
        /// </summary>
        public bool Verify(Dictionary<string, object> dicParam)
        {
            if (m_nAutomixGroup != Convert.ToInt32(dicParam["AUTOMIXGROUP"])) { return false; }
            if (m_nGThresh != Convert.ToInt32(dicParam["G_THRESH"])) { return false; }
            if (m_nGHysteresis != Convert.ToInt32(dicParam["G_HYSTERESIS"])) { return false; }
            if (m_nGDepth != Convert.ToInt32(dicParam["G_DEPTH"])) { return false; }
            if (m_nGHold != Convert.ToInt32(dicParam["G_HOLD"])) { return false; }
            if (m_nGAttack != Convert.ToInt32(dicParam["G_ATTACK"])) { return false; }
            if (m_nGRelease != Convert.ToInt32(dicParam["G_RELEASE"])) { return false; }
            // Flags are compared as 1 or 0, so a stored value of 2 for a set flag would count as a
            // mismatch.
            if ((m_bGOn ? 1 : 0) != (Convert.ToInt32(dicParam["G_ON"]))) { return false; }
            if ((m_bNOMOn ? 1 : 0) != (Convert.ToInt32(dicParam["NOM_ON"]))) { return false; }

            if (m_nDPriority != Convert.ToInt32(dicParam["D_PRIORITY"])) { return false; }
            if (m_nDDepth != Convert.ToInt32(dicParam["D_DEPTH"])) { return false; }
            if (m_nDAttack != Convert.ToInt32(dicParam["D_ATTACK"])) { return false; }
            if (m_nDRelease != Convert.ToInt32(dicParam["D_RELEASE"])) { return false; }
            if ((m_bDOn ? 1 : 0) != (Convert.ToInt32(dicParam["D_ON"]))) { return false; }

            return true;
        }
        #endregion
    }
}
