/*
 * Holds the channel assignment of one console fader position so a data grid can edit it. The
 * constructor loads the stored assignment for a console ID and position number, the grid edits the
 * properties, and Apply writes them back as a new stored record. Validation runs through
 * IDataErrorInfo: the indexer recomputes a column's error on every read and caches it for Error to
 * join. Checks across the layer go through callbacks supplied by the owner, and two of them are
 * wrapped into one-argument forms bound to this row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.DataGridSetting
{
    /// <summary>
    /// Identifies a fader slot by console, layer and position number; ModulePosition builds one
    /// from a row's fields.
    /// </summary>
    public struct AbsoluteModulePosition
    {
        public ConsoleIDType ConsoleID;                                                         //コンソールID
        public FaderLayer LayerNo;                                                              //コンソールレイヤーNo
        public int PosNo;                                                                       //配置No
    }

    public class ConsoleChAssignDataModel : IDataErrorInfo
    {
        //最小の未使用チャンネルを求めるためのデリゲート
        public Func<AbsoluteModulePosition, UnitIDType, CHAREA, int> m_dlgGetNonAssignedMinimumChannelInThisLayer;
        /// <summary>
        /// Callback that answers whether a channel area may be used at a position for a unit.
        /// </summary>
        public Func<AbsoluteModulePosition, UnitIDType, CHAREA, bool> m_dlgIsAvailableChannelAreaOnConsoleLayer;
        /// <summary>
        /// Callback that checks the same unit and channel against the rest of the layer;
        /// IsValidChannel treats a true result as a clash.
        /// </summary>
        public Func<ConsoleIDType, int, UnitIDType, ChannelAreaInfo, bool> m_dlgHaveTheSameAssignInThisLayer;

        /// <summary>
        /// Last message per column name as computed by the indexer; a null value means the column
        /// passed, and Error skips it.
        /// </summary>
        private Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <summary>
        /// These read ModulePosition and UnitID when called, not when built, so later edits to
        /// UnitID are seen.
        /// </summary>
        public Func<CHAREA, int> m_dlgGetNonAssignedMinimumChannelInThisLayer_DataModel;
        public Func<CHAREA, bool> m_dlgIsAvailableChannelAreaOnConsoleLayer_DataModel;


        public ConsoleChAssignDataModel(ConsoleIDType consoleID, int posNo,
                                        Func<AbsoluteModulePosition, UnitIDType, CHAREA, int> dlgGetNonAssignedMinimumChannelInThisLayer,
                                        Func<AbsoluteModulePosition, UnitIDType, CHAREA, bool> dlgIsAvailableChannelAreaOnConsoleLayer,
                                        Func<ConsoleIDType, int, UnitIDType, ChannelAreaInfo, bool> dlgHaveTheSameAssignInThisLayer)
        {
            try
            {
                this.ConsoleID = consoleID;
                this.PosNo = posNo;

                // The layer comes from the position number, not from the stored assignment, so
                // it is set whether or not a stored setting exists.
                this.LayerNo = (FaderLayer)DataConst.GetConsoleLayerNo(PosNo);

                // When no stored record exists, UnitID, ChannelArea, Channel, LMPos and KnobColor
                // keep their default values.
                var ret = DataStatic.GetConsoleChInfo(ConsoleID, PosNo);

                if (ret != null)
                {
                    this.UnitID = ret.CCA.TargetUnitID;
                    this.ChannelArea = ret.CCA.ChAreaInfo.ChArea;
                    this.Channel = ret.CCA.ChAreaInfo.Channel;
                    // The stored record holds a meter area; the grid edits an LMPOS, and Apply
                    // converts it back with GetLevelArea.
                    this.LMPos = DataConst.GetLMPos(ret.CCA.MeterArea);
                    this.KnobColor = ret.Color;
                }

                this.m_dlgGetNonAssignedMinimumChannelInThisLayer = dlgGetNonAssignedMinimumChannelInThisLayer;
                this.m_dlgIsAvailableChannelAreaOnConsoleLayer = dlgIsAvailableChannelAreaOnConsoleLayer;
                this.m_dlgHaveTheSameAssignInThisLayer = dlgHaveTheSameAssignInThisLayer;

                this.m_dlgGetNonAssignedMinimumChannelInThisLayer_DataModel = (nChArea) =>
                {
                    return m_dlgGetNonAssignedMinimumChannelInThisLayer(this.ModulePosition, UnitID, nChArea);
                };

                this.m_dlgIsAvailableChannelAreaOnConsoleLayer_DataModel = (nChArea) =>
                {
                    return m_dlgIsAvailableChannelAreaOnConsoleLayer(this.ModulePosition, UnitID, nChArea);
                };
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                // The error is logged and rethrown, so the caller still sees the failed
                // construction.
                throw e;
            }
        }

        public ConsoleIDType ConsoleID { get; set; }
        public FaderLayer LayerNo { get; set; }
        public int PosNo { get; set; }

        public UnitIDType UnitID { get; set; }
        public CHAREA ChannelArea { get; set; }
        public int Channel { get; set; }
        public LMPOS LMPos { get; set; }
        public KnobColor KnobColor { get; set; }

        /// <summary>
        /// Returns a new struct on each read, so setting fields on the result does not change this
        /// row.
        /// </summary>
        public AbsoluteModulePosition ModulePosition
        {
            get
            {
                AbsoluteModulePosition ret = new AbsoluteModulePosition();
                ret.ConsoleID = ConsoleID;
                ret.LayerNo = LayerNo;
                ret.PosNo = PosNo;

                return ret;
            }
        }

        /// <summary>
        /// Builds a fresh record from the current fields and stores it under ConsoleID and PosNo,
        /// replacing the previous one; no validation runs here.
        /// </summary>
        public void Apply()
        {
            ConsoleChAssign ccas = new ConsoleChAssign(UnitID, ChannelAreaInfo.GetChannelAreaInfo(ChannelArea, Channel),
                                                       DataConst.GetLevelArea(ChannelArea, LMPos));
            ConsoleChInfo consoInfo = new ConsoleChInfo(ccas, KnobColor);
            // An unassigned slot has its target unit reset to the default, so it carries no unit.
            if (consoInfo.CCA.ChAreaInfo.ChArea == CHAREA.None)
            {
                consoInfo.CCA.TargetUnitID = default(UnitIDType);
            }
            DataStatic.SetConsoleChInfo(ConsoleID, PosNo, consoInfo);
        }

        public string Error
        {
            // Only columns the grid has already queried through the indexer appear here.
            get
            {
                StringBuilder error = new StringBuilder();

                foreach (var key in _errors)
                {
                    if (key.Value != null)
                    {
                        error.AppendLine(key.Value);
                    }
                }
                return error.ToString();
            }
        }

        public string this[string columnName]
        {
            get
            {
                string ret =null;
                this._errors.TryGetValue(columnName, out ret);
                // The message is always recomputed from the current values; the cache only serves
                // Error.
                ret = GetValidationError(columnName);
                _errors[columnName] = ret;
                return ret;
            }
        }

        /// <summary>
        /// Only these two columns are validated; GetValidationError returns null for any other
        /// name.
        /// </summary>
        static readonly string[] ValidatedProperties = { 
		  "Channel",
		  "LMPos"
		};

        /// <summary>
        /// すべてのプロパティを検証して、異常がないか判定
        /// </summary>
        /// <returns>True:異常なし　or False:異常あり</returns>
        public bool IsValid
        {
            // Validates directly instead of reading the cache, so it reflects current values even
            // for columns never shown.
            get
            {
                foreach (string property in ValidatedProperties)
                    if (GetValidationError(property) != null)
                        return false;

                return true;
            }
        }

        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;
            switch (propertyName)
            {
                case "Channel":
                    error = ValidateChannel();
                    break;
                case "LMPos":
                    error = ValidateLMPos();
                    break;
                default:

                    break;
            }

            return error;
        }

        private string ValidateChannel()
        {
            // The same message is returned whenever the layer callback reports a matching
            // assignment.
            if (false == IsValidChannel(ConsoleID, LayerNo, PosNo, UnitID, ChannelArea, Channel))
                return LANVEMEX.Data.Properties.Resources.MES_ALERT_SAMECHANNNEL;
            return null;
        }

        private bool IsValidChannel(ConsoleIDType nConsoleID, FaderLayer nLayerNo, int nPosNo, UnitIDType nTargetUnitID, CHAREA nChArea, int nChannel)
        {
            CHAREA chArea = nChArea;
            int channel = nChannel;

            if (chArea == CHAREA.None)
            {
                // With no channel area there is no assignment, so it cannot clash.
                return true;
            }

            // Area and channel are combined into the form the layer callback compares.
            ChannelAreaInfo cai = ChannelAreaInfo.GetChannelAreaInfo(chArea, channel);
            bool ret = m_dlgHaveTheSameAssignInThisLayer(nConsoleID, nPosNo, nTargetUnitID, cai);

            return !ret;
        }

        private string ValidateLMPos()
        {
            if (false == IsValidLMPos(ChannelArea, LMPos))
                return LANVEMEX.Data.Properties.Resources.MES_ALERT_INVALIDLMPOS;
            return null;
        }

        private bool IsValidLMPos(CHAREA nChArea, LMPOS nLMPos)
        {
            CHAREA chArea = nChArea;
            LMPOS lmPos = nLMPos;

            //LM無効の組合せは除外
            if (chArea == CHAREA.None)
            {
                // With no channel area there is no meter position to check.
                return true;
            }

            // DataConst.IsEnableLMPos decides which area and meter position pairs are allowed.
            return DataConst.IsEnableLMPos(chArea, lmPos);
        }
    }
}
