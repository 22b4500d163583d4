/*
 * Holds the automix settings (group, gate, number-of-open-mics switch, ducker) for one input
 * channel's row and exposes each column as a bindable property. Getters read integer columns
 * through GetInt32Value. Setters clamp the value to a range, write it with SetInt32Value, and
 * raise change notifications for both the value and its text form. Hold, attack and release values
 * are stored as indexes into tbGateDucker and shown by looking up that table. OnNotifyDataChanged
 * re-raises every edited property, ClearData writes defaults through the setters, and Paste copies
 * all columns from a clipboard entity in a single SetInt32Values call.
 */
using System;
using System.Collections.Generic;

using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.DynamicsCtrl.Logic
{
    /// <summary>
    /// Automix settings for one input channel: group, gate, number-of-open-mics switch and ducker.
    /// Each value is kept in the channel's row of the Automix table.
    /// </summary>
    public class AutomixObj : ParamBaseObj
    {
        /// <summary>
        /// Table identifier. TableName derives its string from this, and GetTableName returns that
        /// string.
        /// </summary>
        private const DataParam.TableName TableType = DataParam.TableName.DBAutomix;

        /// <summary>
        /// Display strings shared by gate hold, attack and release and by ducker attack and
        /// release. Those properties store an index into this array, not the shown value; for
        /// example, a stored 4 displays "100". Their setters clamp to 0..Length-1 (0..16), which
        /// keeps values written through the setters inside the table.
        /// </summary>
        public static readonly string[] tbGateDucker =
        {
            "10",
            "20",
            "50",
            "70",
            "100",
            "120",
            "150",
            "200",
            "250",
            "300",
            "500",
            "700",
            "1000",
            "2000",
            "3000",
            "5000",
            "10000"
        };
        /// <summary>
        /// Computed once from the enum name of TableType when the class is initialized.
        /// </summary>
        public static readonly String TableName = TableType.ToString();

        /// <summary>
        /// Passes the unit id and nRID straight to the base class; this class keeps no state of its
        /// own beyond the table row.
        /// </summary>
        public AutomixObj(UnitIDType nUnitID, int nRID)
            : base(nUnitID, nRID)
        {
        }

        /// <summary>
        /// Places this object in the input channel area.
        /// </summary>
        protected override CHAREA GetChArea()
        {
            return CHAREA.Input;
        }

        /// <summary>
        /// Stored in AUTOMIXGROUP as its integer value: A is 0, B is 1, C is 2 and D is 3.
        /// </summary>
        public enum AutomixGroup
        {
            A,
            B,
            C,
            D
        }

        #region Properties

        /// <summary>
        /// Read-only. Any nonzero ENABLED value counts as enabled, and neither ClearData nor Paste
        /// writes this column.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return (GetInt32Value("ENABLED", 0) == 0) ? false : true;
            }
        }

        /// <summary>
        /// The stored integer is cast without a range check. A value outside 0..3 gives an unnamed
        /// enum value, whose GroupText is then just the number. The setter also notifies GroupText
        /// because that text is derived from Group.
        /// </summary>
        public AutomixGroup Group
        {
            get
            {
                return (AutomixGroup)GetInt32Value("AUTOMIXGROUP", 0);
            }
            set
            {
                SetInt32Value("AUTOMIXGROUP", (int)value);

                NotifyPropertyChange("Group");
                NotifyPropertyChange("GroupText");
            }
        }

        public String GroupText
        {
            get
            {
                return Group.ToString();
            }
        }

        /// <summary>
        /// Clamped to -50..20; for example, setting -60 stores -50 and setting 25 stores 20.
        /// </summary>
        public int GateThresh
        {
            get
            {
                return GetInt32Value("G_THRESH", 0);
            }
            set
            {
                if (value < -50)
                {
                    value = -50;
                }
                else if (value > 20)
                {
                    value = 20;
                }

                SetInt32Value("G_THRESH", value);

                NotifyPropertyChange("GateThresh");
                NotifyPropertyChange("GateThreshText");
            }
        }

        public String GateThreshText
        {
            get
            {
                return String.Format("{0}", GateThresh);
            }
        }

        /// <summary>
        /// Clamped to 0..10 before it is written.
        /// </summary>
        public int GateHysteresis
        {
            get
            {
                return GetInt32Value("G_HYSTERESIS", 0);
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > 10)
                {
                    value = 10;
                }

                SetInt32Value("G_HYSTERESIS", value);

                NotifyPropertyChange("GateHysteresis");
                NotifyPropertyChange("GateHysteresisText");
            }
        }

        public String GateHysteresisText
        {
            get
            {
                return String.Format("{0}", GateHysteresis);
            }
        }

        /// <summary>
        /// Clamped to -70..0. The floor of -70 is what GateDepthText shows as minus infinity.
        /// </summary>
        public int GateDepth
        {
            get
            {
                return GetInt32Value("G_DEPTH", 0);
            }
            set
            {
                if (value < -70)
                {
                    value = -70;
                }
                else if (value > 0)
                {
                    value = 0;
                }

                SetInt32Value("G_DEPTH", value);

                NotifyPropertyChange("GateDepth");
                NotifyPropertyChange("GateDepthText");
            }
        }

        public String GateDepthText
        {
            get
            {
                // Because -70 is the setter's floor, any stored value at or below it is shown as
                // "-" followed by the IDS_INFINITY resource text instead of a number.
                if (GateDepth <= -70)
                {
                    return String.Format("-{0}", Logic.Properties.Resources.IDS_INFINITY);
                }

                return String.Format("{0}", GateDepth);
            }
        }

        /// <summary>
        /// An index into tbGateDucker, clamped to 0..16; for example, setting 20 stores 16, which
        /// displays "10000".
        /// </summary>
        public int GateHold
        {
            get
            {
                return GetInt32Value("G_HOLD", 0);
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                else if (value >= tbGateDucker.Length)
                {
                    value = tbGateDucker.Length - 1;
                }

                SetInt32Value("G_HOLD", value);

                NotifyPropertyChange("GateHold");
                NotifyPropertyChange("GateHoldText");
            }
        }

        /// <summary>
        /// Indexes the array directly, so a stored value outside 0..16 throws
        /// IndexOutOfRangeException when the text is read.
        /// </summary>
        public String GateHoldText
        {
            get
            {
                return tbGateDucker[GateHold];
            }
        }

        /// <summary>
        /// An index into tbGateDucker, clamped the same way as GateHold.
        /// </summary>
        public int GateAttack
        {
            get
            {
                return GetInt32Value("G_ATTACK", 0);
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                else if (value >= tbGateDucker.Length)
                {
                    value = tbGateDucker.Length - 1;
                }

                SetInt32Value("G_ATTACK", value);

                NotifyPropertyChange("GateAttack");
                NotifyPropertyChange("GateAttackText");
            }
        }

        public String GateAttackText
        {
            get
            {
                return tbGateDucker[GateAttack];
            }
        }

        /// <summary>
        /// An index into tbGateDucker, clamped the same way as GateHold.
        /// </summary>
        public int GateRelease
        {
            get
            {
                return GetInt32Value("G_RELEASE", 0);
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                else if (value >= tbGateDucker.Length)
                {
                    value = tbGateDucker.Length - 1;
                }

                SetInt32Value("G_RELEASE", value);

                NotifyPropertyChange("GateRelease");
                NotifyPropertyChange("GateReleaseText");
            }
        }

        public String GateReleaseText
        {
            get
            {
                return tbGateDucker[GateRelease];
            }
        }

        /// <summary>
        /// Written as 1 or 0. When read, any nonzero value counts as on.
        /// </summary>
        public bool IsGateOn
        {
            get
            {
                return (GetInt32Value("G_ON", 0) == 0) ? false : true;
            }
            set
            {
                SetInt32Value("G_ON", (value) ? 1 : 0);

                NotifyPropertyChange("IsGateOn");
                NotifyPropertyChange("GateOnOffText");
            }
        }

        /// <summary>
        /// Literal English text, not taken from the resources.
        /// </summary>
        public String GateOnOffText
        {
            get
            {
                return (IsGateOn) ? "On" : "Off";
            }
        }

        /// <summary>
        /// Stored in NOM_ON as 1 or 0. As with the other switches, any nonzero stored value reads
        /// as on.
        /// </summary>
        public bool IsNOMOn
        {
            get
            {
                return (GetInt32Value("NOM_ON", 0) == 0) ? false : true;
            }
            set
            {
                SetInt32Value("NOM_ON", (value) ? 1 : 0);

                NotifyPropertyChange("IsNOMOn");
                NotifyPropertyChange("NOMOnOffText");
            }
        }

        public String NOMOnOffText
        {
            get
            {
                return (IsNOMOn) ? "On" : "Off";
            }
        }

        /// <summary>
        /// Clamped to 1..8. Unlike the other integer settings, its floor is 1, so 0 cannot be
        /// written through this setter. ClearData resets it to 8.
        /// </summary>
        public int DuckerPriority
        {
            get
            {
                return GetInt32Value("D_PRIORITY", 0);
            }
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                else if (value > 8)
                {
                    value = 8;
                }

                SetInt32Value("D_PRIORITY", value);

                NotifyPropertyChange("DuckerPriority");
                NotifyPropertyChange("DuckerPriorityText");
            }
        }

        public String DuckerPriorityText
        {
            get
            {
                return String.Format("{0}", DuckerPriority);
            }
        }

        /// <summary>
        /// Uses the same -70..0 range as GateDepth; DuckerDepthText shows the -70 floor as minus
        /// infinity.
        /// </summary>
        public int DuckerDepth
        {
            get
            {
                return GetInt32Value("D_DEPTH", 0);
            }
            set
            {
                if (value < -70)
                {
                    value = -70;
                }
                else if (value > 0)
                {
                    value = 0;
                }

                SetInt32Value("D_DEPTH", value);

                NotifyPropertyChange("DuckerDepth");
                NotifyPropertyChange("DuckerDepthText");
            }
        }

        public String DuckerDepthText
        {
            get
            {
                if (DuckerDepth <= -70)
                {
                    return String.Format("-{0}", Logic.Properties.Resources.IDS_INFINITY);
                }

                return String.Format("{0}", DuckerDepth);
            }
        }

        /// <summary>
        /// An index into tbGateDucker, clamped to 0..16 before it is written.
        /// </summary>
        public int DuckerAttack
        {
            get
            {
                return GetInt32Value("D_ATTACK", 0);
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                else if (value >= tbGateDucker.Length)
                {
                    value = tbGateDucker.Length - 1;
                }

                SetInt32Value("D_ATTACK", value);

                NotifyPropertyChange("DuckerAttack");
                NotifyPropertyChange("DuckerAttackText");
            }
        }

        public String DuckerAttackText
        {
            get
            {
                return tbGateDucker[DuckerAttack];
            }
        }

        /// <summary>
        /// An index into tbGateDucker, clamped to 0..16 before it is written.
        /// </summary>
        public int DuckerRelease
        {
            get
            {
                return GetInt32Value("D_RELEASE", 0);
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                else if (value >= tbGateDucker.Length)
                {
                    value = tbGateDucker.Length - 1;
                }

                SetInt32Value("D_RELEASE", value);

                NotifyPropertyChange("DuckerRelease");
                NotifyPropertyChange("DuckerReleaseText");
            }
        }

        public String DuckerReleaseText
        {
            get
            {
                return tbGateDucker[DuckerRelease];
            }
        }

        /// <summary>
        /// Stored in D_ON as 1 or 0; any nonzero value reads as on.
        /// </summary>
        public bool IsDuckerOn
        {
            get
            {
                return (GetInt32Value("D_ON", 0) == 0) ? false : true;
            }
            set
            {
                SetInt32Value("D_ON", (value) ? 1 : 0);

                NotifyPropertyChange("IsDuckerOn");
                NotifyPropertyChange("DuckerOnOffText");
            }
        }

        public String DuckerOnOffText
        {
            get
            {
                return (IsDuckerOn) ? "On" : "Off";
            }
        }

        #endregion

        /// <summary>
        /// Identifies this object as the input automix box.
        /// </summary>
        protected override BOXTYPE GetBoxType()
        {
            return BOXTYPE.IN_AUTOMIX;
        }

        #region Methods

        /// <summary>
        /// Goes through the Group setter, so both Group and GroupText notifications are raised.
        /// </summary>
        public void SetGroup(AutomixGroup nGroup)
        {
            this.Group = nGroup;
        }
        #endregion

        /// <summary>
        /// Returns the cached string built from TableType.
        /// </summary>
        protected override string GetTableName()
        {
            return TableName;
        }

        #region ParamBaseObj methods
        /// <summary>
        /// Raises a change notification for every value and text property that has a setter. Bound
        /// views then re-read them after the row has been changed by something other than these
        /// setters.
        /// </summary>
        public override void OnNotifyDataChanged(object state)
        {
            NotifyPropertyChange("Group");
            NotifyPropertyChange("GroupText");
            NotifyPropertyChange("GateThresh");
            NotifyPropertyChange("GateThreshText");
            NotifyPropertyChange("GateHysteresis");
            NotifyPropertyChange("GateHysteresisText");
            NotifyPropertyChange("GateDepth");
            NotifyPropertyChange("GateDepthText");
            NotifyPropertyChange("GateHold");
            NotifyPropertyChange("GateHoldText");
            NotifyPropertyChange("GateAttack");
            NotifyPropertyChange("GateAttackText");
            NotifyPropertyChange("GateRelease");
            NotifyPropertyChange("GateReleaseText");

            NotifyPropertyChange("IsGateOn");
            NotifyPropertyChange("GateOnOffText");
            NotifyPropertyChange("IsNOMOn");
            NotifyPropertyChange("NOMOnOffText");

            NotifyPropertyChange("DuckerPriority");
            NotifyPropertyChange("DuckerPriorityText");
            NotifyPropertyChange("DuckerDepth");
            NotifyPropertyChange("DuckerDepthText");
            NotifyPropertyChange("DuckerAttack");
            NotifyPropertyChange("DuckerAttackText");
            NotifyPropertyChange("DuckerRelease");
            NotifyPropertyChange("DuckerReleaseText");

            NotifyPropertyChange("IsDuckerOn");
            NotifyPropertyChange("DuckerOnOffText");

        }

        /// <summary>
        /// Builds a new one-entry filter on each call, mapping the CH column to this object's
        /// Channel.
        /// </summary>
        public override Dictionary<string, object> GetWhereObj()
        {
            Dictionary<string, object> nWhere = new Dictionary<string, object>();

            nWhere["CH"] = Channel;

            return nWhere;
        }

        /// <summary>
        /// Writes 14 defaults one at a time through the setters, so each value is clamped, written
        /// by its own SetInt32Value call and notified separately. The timing indexes of 0 display
        /// "10", and a depth of -20 stays numeric because it is above the -70 floor.
        /// </summary>
        public void ClearData()
        {
            Group = AutomixGroup.A;
            GateThresh = -40;
            GateHysteresis = 0;
            GateDepth = -20;
            GateHold = 0;
            GateAttack = 0;
            GateRelease = 0;
            IsGateOn = false;
            IsNOMOn = false;
            DuckerPriority = 8;
            DuckerDepth = -20;
            DuckerAttack = 0;
            DuckerRelease = 0;
            IsDuckerOn = false;
        }

        /// <summary>
        /// The as-cast yields null for anything that is not a DBAutomixEnt, including a null
        /// argument, and nothing is written in that case.
        /// </summary>
        public void Paste(object objClipBoardData)
        {
            DBAutomixEnt nEnt = (objClipBoardData as DBAutomixEnt);
            if (nEnt != null)
            {
                // Collects all 14 columns that ClearData also resets and writes them in one
                // SetInt32Values call. This bypasses the setters, so the values are not clamped
                // and this method raises no notifications itself.
                var nIntDict = new Dictionary<string, object>();

                // The entity's values are copied unchanged. For example, a G_HOLD of 20 would be
                // stored as is, and GateHoldText would then throw when read.
                nIntDict["AUTOMIXGROUP"] = nEnt.AUTOMIXGROUP;
                nIntDict["G_THRESH"] = nEnt.G_THRESH;
                nIntDict["G_HYSTERESIS"] = nEnt.G_HYSTERESIS;
                nIntDict["G_DEPTH"] = nEnt.G_DEPTH;
                nIntDict["G_HOLD"] = nEnt.G_HOLD;

                nIntDict["G_ATTACK"] = nEnt.G_ATTACK;
                nIntDict["G_RELEASE"] = nEnt.G_RELEASE;
                nIntDict["G_ON"] = nEnt.G_ON;
                nIntDict["NOM_ON"] = nEnt.NOM_ON;
                nIntDict["D_PRIORITY"] = nEnt.D_PRIORITY;

                nIntDict["D_DEPTH"] = nEnt.D_DEPTH;
                nIntDict["D_ATTACK"] = nEnt.D_ATTACK;
                nIntDict["D_RELEASE"] = nEnt.D_RELEASE;
                nIntDict["D_ON"] = nEnt.D_ON;

                // Writes the collected columns to the channel's row in a single batch instead of
                // one call per column.
                SetInt32Values(nIntDict);
            }
        }

        #endregion
    }
}
