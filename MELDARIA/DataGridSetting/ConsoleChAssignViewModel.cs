/*
 * Wraps one console channel-assignment data model row for a WPF grid, exposing its fields as
 * bindable properties, the choice lists for unit, channel area and channel, and per-choice enable
 * flags. Setters write through to the data model only when the value differs, then raise
 * PropertyChanged for the value and its display string. Changes cascade: a new UnitID resets
 * ChannelArea to None, and a new ChannelArea asks a data-model delegate for a channel and picks a
 * default LMPos. Channel and LMPos changes also raise their own events so the containing view
 * model can refresh every sibling row. Validation merges a local error dictionary with the data
 * model's own per-column and row errors.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.DataGridSetting
{
    /// <summary>
    /// Implements IDataErrorInfo so grid bindings can ask for per-column errors through the indexer
    /// and a row-level summary through Error.
    /// </summary>
    public class ConsoleChAssignViewModel : LANVEMEXViewModelBase, IDataErrorInfo
    {
        #region Private Variables

        /// <summary>
        /// Error 정보를 담고 있다.
        /// </summary>
        private Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <summary>
        /// Channel Number가 변경되었음을 외부 객체에게 알리는 이벤트 객체
        /// </summary>
        private EventHandler ChannelPropertyChangedHandler;

        /// <summary>
        /// LMPos 변경되었음을 외부 객체에게 알리는 이벤트 객체
        /// </summary>
        private EventHandler LMPosPropertyChangedHandler;

        /// <summary>
        /// ConsoleChAssignDataModel Instance
        /// </summary>
        private readonly ConsoleChAssignDataModel _ccaDataModel;
        /// <summary>
        /// Held from the constructor; the constructor rejects null, so it is never null after
        /// construction.
        /// </summary>
        private readonly ConsoleChAssignRepository _ccaRepository;

        /// <summary>
        /// Copied once from the data model at construction; because it is a delegate reference,
        /// later reassignment of the data model's field does not change this copy.
        /// </summary>
        public Func<ConsoleIDType, int, UnitIDType, ChannelAreaInfo, bool>
            m_dlgHaveTheSameAssignInThisLayer;
        #endregion

        #region Constructors

        /// <summary>
        /// ConsoleChAssignViewModel 생성자
        /// </summary>
        public ConsoleChAssignViewModel(ConsoleChAssignDataModel ccaDataModel, ConsoleChAssignRepository ccaRepository)
        {
            // Both null checks run before any field is assigned, so a failed construction leaves
            // no half-built row; the exception is logged and rethrown to the caller.
            try
            {
                // Parameter Validation 체크
                if (ccaDataModel == null) { throw new ArgumentNullException("ccaDataModel"); }
                if (ccaRepository == null) { throw new ArgumentNullException("ccaRepository"); }

                _ccaDataModel = ccaDataModel;
                _ccaRepository = ccaRepository;

                // Exposes the data model's same-assignment check on the view model.
                this.m_dlgHaveTheSameAssignInThisLayer = this._ccaDataModel.m_dlgHaveTheSameAssignInThisLayer;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// ConsoleChAssignRow.ConsoleID를 설정하거나 반환
        /// </summary>
        public ConsoleIDType ConsoleID
        {
            get { return _ccaDataModel.ConsoleID; }
        }

        /// <summary>
        /// ConsoleChAssignRow.LayerNo 설정하거나 반환
        /// </summary>
        public FaderLayer LayerNo
        {
            get { return _ccaDataModel.LayerNo; }
        }

        /// <summary>
        /// ConsoleChAssignRow.PosNo 설정하거나 반환
        /// </summary>
        public Int32 PosNo
        {
            get {return _ccaDataModel.PosNo ; }
        }

        /// <summary>
        /// ConsoleChAssignRow.ModuleNoString Getting 설정하거나 반환
        /// </summary>
        public string ModuleNoString
        {
            get 
            {
                // PosNo is mapped to a module position; the labels "Fader" and "Encoder" are
                // chosen only for positions exactly 1 and 13, any other position gets no prefix,
                // and the module number from GetConsoleModuleNo is appended.
                int nModulePos = DataConst.GetConsoleModulePosition(PosNo);
                string strModuleName = string.Empty;

                if (nModulePos == 1)
                {
                    // Trailing spaces pad the label so the module number lines up with the
                    // "Encoder " label.
                    strModuleName = "Fader    ";
                }
                else if (nModulePos == 13)
                {
                    strModuleName = "Encoder ";
                }

                return strModuleName + DataConst.GetConsoleModuleNo(nModulePos).ToString();
            }
        }

        /// <summary>
        /// ConsoleChAssignRow.UnitID를 설정하거나 반환
        /// </summary>
        public UnitIDType UnitID
        {
            get { return _ccaDataModel.UnitID; }
            set 
            {
                // The equality guard keeps a rebind with the same unit from resetting the area and
                // channel.
                if (_ccaDataModel.UnitID != value)
                {
                    _ccaDataModel.UnitID = value;
                    // Another unit has other areas and channels, so the fader is unassigned until
                    // they are chosen on it.
                    this.ChannelArea = CHAREA.None;
                    // The ChannelArea assignment above already ran that setter when the area was
                    // not None, so Channel and LMPos notifications and events may fire before
                    // UnitID itself is announced.
                    OnPropertyChanged("UnitID");
                    OnPropertyChanged("UnitIDString");
                    OnPropertyChanged("IsNotUnitIDNone");
                    // ChannelAreas is re-raised because its filter depends on UnitID; with NONE it
                    // shrinks to just None.
                    OnPropertyChanged("ChannelAreas");
                }
            }
        }

        /// <summary>
        /// ConsoleChAssignRow.UnitID Getting 설정하거나 반환
        /// </summary>
        public string UnitIDString
        {
            get
            {
                // NONE and any value outside ID1 to ID4 both display as "NONE".
                switch (this.UnitID)
                {
                    case UnitIDType.ID1: return "ID1";
                    case UnitIDType.ID2: return "ID2";
                    case UnitIDType.ID3: return "ID3";
                    case UnitIDType.ID4: return "ID4";
                    default: return "NONE";
                }
            }
        }

        /// <summary>
        /// Each unit option is enabled only if DataStatic reports that unit exists in the project.
        /// </summary>
        public bool IsUnitID1Enable
        {
            get { return DataStatic.IsExistingUnitID(UnitIDType.ID1); }
        }

        public bool IsUnitID2Enable
        {
            get { return DataStatic.IsExistingUnitID(UnitIDType.ID2); }
        }

        public bool IsUnitID3Enable
        {
            get { return DataStatic.IsExistingUnitID(UnitIDType.ID3); }
        }

        public bool IsUnitID4Enable
        {
            get { return DataStatic.IsExistingUnitID(UnitIDType.ID4); }
        }

        public bool IsNotUnitIDNone
        {
            get { return (this.UnitID != UnitIDType.NONE); }
        }

        /// <summary>
        /// The grid's choices: NONE and the project's processors; None and the flow areas the unit
        /// still has free on this layer; the channels of the chosen area.
        /// </summary>
        public IEnumerable<UnitIDType> UnitIDs
        {
            // NONE always comes first, followed by existing units in the order DataConst
            // enumerates them; the sequence is lazy and re-evaluated on every enumeration.
            get { return new[] { UnitIDType.NONE }.Concat(DataConst.UnitIDEnumeration().Where(DataStatic.IsExistingUnitID)); }
        }

        public IEnumerable<CHAREA> ChannelAreas
        {
            get
            {
                // When UnitID is NONE the && short-circuits, so the delegate is not called and the
                // result is just None; otherwise each flow area is kept only if the delegate
                // reports it free on this console layer.
                IEnumerable<CHAREA> areas = DataConst.FlowChAreaEnumeration().Where(a => this.UnitID != UnitIDType.NONE
                    && this._ccaDataModel.m_dlgIsAvailableChannelAreaOnConsoleLayer_DataModel(a));
                return new[] { CHAREA.None }.Concat(areas);
            }
        }

        public IEnumerable<int> Channels
        {
            get
            {
                // No channels are offered for area None; otherwise the list comes from the
                // database of the current unit for that area.
                return this.ChannelArea == CHAREA.None ? Enumerable.Empty<int>() : DataConfig.GetDB(this.UnitID).ChannelEnumeration(this.ChannelArea);
            }
        }


        /// <summary>
        /// ConsoleChAssignRow.ChannelArea Getting 설정하거나 반환
        /// </summary>
        public CHAREA ChannelArea
        {
            get { return _ccaDataModel.ChannelArea; }
            set
            {
                // Value가 다를때 설정가능하도록 함.
                // 예를 들어, 초기값을 CobraNetIn(=3)로 가정하고, 사용자가 AudioIn(=1) -> CobraNetIn(=3) -> AudioIn(=1)
                // 순서로 선택을하게 되어지면, 초기값 관점에서는 변화가 없지만, 내부적으로는 AudioIn으로 변경되어진 것이다.
                // 이런 경우에도 속성을 설정가능하도록 하기 위한 조치임.
                if (_ccaDataModel.ChannelArea != value)
                {
                    // The new area is stored before the delegate call, so the ChannelArea passed
                    // to it is already the new value; the Channel setter then raises
                    // ChannelPropertyChanged only if the returned channel differs.
                    _ccaDataModel.ChannelArea = value;

                    this.Channel = this._ccaDataModel.m_dlgGetNonAssignedMinimumChannelInThisLayer(this.ModulePosition, this.UnitID, this.ChannelArea);

                    // Input and bus areas default to PFL and output areas to AFL, matching
                    // IsPFLEnable and IsAFLEnable so the default is always an allowed choice; None
                    // and any other area leave LMPos as it was.
                    switch (this.ChannelArea)
                    {
                        case CHAREA.Input:
                        case CHAREA.COBRAInput:
                        case CHAREA.AudioBus:
                        case CHAREA.ExtInBus:
                        case CHAREA.CobraBus:
                            {
                                this.LMPos = LMPOS.PFL;
                            }
                            break;

                        case CHAREA.Output:
                        case CHAREA.COBRAOutput:
                            {
                                this.LMPos = LMPOS.AFL;
                            }
                            break;
                    }

                    // Channel and LMPos were already announced by their own setters, so only the
                    // area-derived properties are raised here.
                    OnPropertyChanged("ChannelArea");
                    OnPropertyChanged("IsNotChAreaNone");
                    OnPropertyChanged("CHAREAString");
                    OnPropertyChanged("Channels");
                }
            }
        }

        public bool IsNotChAreaNone
        {
            get
            {
                if (this.ChannelArea == CHAREA.None) return false;
                return true;
            }
        }

        /// <summary>
        /// ConsoleChAssignRow.ChannelArea 문자열을 반환
        /// </summary>
        public string CHAREAString
        {
            get
            {
                // Display names differ from enum member names (Input shows as "AudioIn"); any
                // unlisted value falls back to the enum's ToString.
                switch (ChannelArea)
                {
                    case CHAREA.None: return "None";
                    case CHAREA.Input: return "AudioIn";
                    case CHAREA.Output: return "AudioOut";
                    case CHAREA.COBRAInput: return "CobraNetIn";
                    case CHAREA.COBRAOutput: return "CobraNetOut";
                    case CHAREA.AudioBus: return "AudioBus";
                    case CHAREA.ExtInBus: return "ExtIn";
                    case CHAREA.CobraBus: return "CobraNetBus";
                    default: return ChannelArea.ToString();
                }
            }
        }

        /// <summary>
        /// Each area flag asks the data model's availability delegate about one fixed area; unlike
        /// ChannelAreas these flags do not check whether a unit is chosen.
        /// </summary>
        public bool IsAudioInEnable
        {
            get
            {
                return this._ccaDataModel.m_dlgIsAvailableChannelAreaOnConsoleLayer_DataModel(CHAREA.Input);
            }
        }

        public bool IsCobraNetInEnable
        {
            get
            {
                return this._ccaDataModel.m_dlgIsAvailableChannelAreaOnConsoleLayer_DataModel(CHAREA.COBRAInput);
            }
        }

        public bool IsAudioBusEnable
        {
            get
            {
                return this._ccaDataModel.m_dlgIsAvailableChannelAreaOnConsoleLayer_DataModel(CHAREA.AudioBus);
            }
        }

        public bool IsCobraNetBusEnable
        {
            get
            {
                return this._ccaDataModel.m_dlgIsAvailableChannelAreaOnConsoleLayer_DataModel(CHAREA.CobraBus);
            }
        }

        public bool IsExtInEnable
        {
            get
            {
                return this._ccaDataModel.m_dlgIsAvailableChannelAreaOnConsoleLayer_DataModel(CHAREA.ExtInBus);
            }
        }

        public bool IsAudioOutEnable
        {
            get
            {
                return this._ccaDataModel.m_dlgIsAvailableChannelAreaOnConsoleLayer_DataModel(CHAREA.Output);
            }
        }

        public bool IsCobraNetOutEnable
        {
            get
            {
                return this._ccaDataModel.m_dlgIsAvailableChannelAreaOnConsoleLayer_DataModel(CHAREA.COBRAOutput);
            }
        }

        /// <summary>
        /// ConsoleChAssignRow.Channel을 설정하거나 이를 반환
        /// </summary>
        public Int32 Channel
        {
            get { return _ccaDataModel.Channel; }
            set
            {
                // Value가 다를때 설정가능하도록 함.
                // 예를 들어, 초기값을 '0'으로 가정하고, 사용자가 '2' -> '0'으로 되돌림 순서로 바꾼다고 가정한다.
                // 속성을 설정하게 되면, 초기값과는 변화가 없게 된다. 그러나 내부 DataModel에는 '2'로 변경이 된 상태이다.
                // 따라서, '0'이 아닌 '2'로 변경해주어야 하며, 이에 다르도록 속성 설정 조건을 비교해주어야 한다.
                if (_ccaDataModel.Channel != value)
                {
                    // The model is updated and bindings notified before the external event, so
                    // handlers that read sibling rows see the new value.
                    _ccaDataModel.Channel = value;
                    OnPropertyChanged("Channel");
                    OnPropertyChanged("ChannelString");

                    // 이벤트를 실행
                    if (ChannelPropertyChangedHandler != null)
                    {
                        // Sender and arguments are null, so subscribers cannot tell which row
                        // changed; the container answers by refreshing all rows.
                        ChannelPropertyChangedHandler(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// ConsoleChAssignRow.Channel을 설정하거나 이를 반환
        /// </summary>
        public string ChannelString
        {
            get { return Channel.ToString(); }
        }

        /// <summary>
        /// ConsoleChAssignRow.LMPos을 설정하거나 이를 반환
        /// </summary>
        public LMPOS LMPos
        {
            get { return _ccaDataModel.LMPos; }
            set
            {
                // Value가 다를때 설정가능하도록 함.
                if (_ccaDataModel.LMPos != value)
                {
                    // Same order as Channel: store, notify bindings, then raise
                    // LMPosPropertyChanged with null sender and arguments.
                    _ccaDataModel.LMPos = value;
                    OnPropertyChanged("LMPos");
                    OnPropertyChanged("LMPosString");

                    // 이벤트를 실행
                    if (LMPosPropertyChangedHandler != null)
                    {
                        LMPosPropertyChangedHandler(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// ConsoleChAssignRow.LMPos을 설정하거나 이를 반환
        /// </summary>
        public string LMPosString
        {
            get 
            { 
                switch (LMPos)
                {
                    case LMPOS.PFL: return "PFL";
                    case LMPOS.AFL: return "AFL";
                    case LMPOS.TGL: return "TGL";
                    default: return "NONE";
                }
            }
        }


        /// <summary>
        /// PFL is allowed for input and bus areas; output areas and None return false.
        /// </summary>
        public bool IsPFLEnable
        {
            get
            {
                switch (ChannelArea)
                {
                    case CHAREA.Input:
                    case CHAREA.COBRAInput:
                    case CHAREA.AudioBus:
                    case CHAREA.ExtInBus:
                    case CHAREA.CobraBus:
                        {
                            return true;
                        }

                    case CHAREA.Output:
                    case CHAREA.COBRAOutput:
                        {
                            return false;
                        }

                    default:
                        {
                            return false;
                        }
                }
            }
        }

        /// <summary>
        /// AFL is allowed for output and bus areas and excluded only for Input and COBRAInput; for
        /// example AudioBus enables both PFL and AFL.
        /// </summary>
        public bool IsAFLEnable
        {
            get
            {
                switch (ChannelArea)
                {
                    case CHAREA.Input:
                    case CHAREA.COBRAInput:
                        {
                            return false;
                        }

                    case CHAREA.Output:
                    case CHAREA.COBRAOutput:
                    case CHAREA.AudioBus:
                    case CHAREA.ExtInBus:
                    case CHAREA.CobraBus:
                        {
                            return true;
                        }

                    default:
                        {
                            return false;
                        }
                }
            }
        }

        /// <summary>
        /// TGL is allowed only for Output; COBRAOutput, every input and bus area, and None return
        /// false.
        /// </summary>
        public bool IsTGLEnable
        {
            get
            {
                switch (ChannelArea)
                {
                    case CHAREA.Input:
                    case CHAREA.COBRAInput:
                    case CHAREA.AudioBus:
                    case CHAREA.ExtInBus:
                    case CHAREA.CobraBus:
                        {
                            return false;
                        }

                    case CHAREA.Output:
                        {
                            return true;
                        }

                    case CHAREA.COBRAOutput:
                        {
                            return false;
                        }

                    default:
                        {
                            return false;
                        }
                }
            }
        }

        /// <summary>
        /// ConsoleChAssignRow.KnobColor을 설정하거나 반환
        /// </summary>
        public KnobColor KnobColor
        {
            get { return _ccaDataModel.KnobColor; }
            set
            {
                // Unlike Channel and LMPos, a KnobColor change raises no external event, only
                // PropertyChanged.
                if (_ccaDataModel.KnobColor != value)
                {
                    _ccaDataModel.KnobColor = value;
                    OnPropertyChanged("KnobColor");
                    OnPropertyChanged("KnobColorString");
                }
            }
        }

        /// <summary>
        /// ConsoleChAssignRow.KnobColor Getting 설정하거나 반환
        /// </summary>
        public string KnobColorString
        {
            get { 
                // Gray, Yellow and Red have labels; every other value shows "NONE".
                switch (KnobColor)
                {
                    case KnobColor.Gray: return "Gray"; 
                    case KnobColor.Yellow: return "Yellow"; 
                    case KnobColor.Red: return "Red"; 
                    default: return "NONE"; 
                }
            }
        }

        /// <summary>
        /// ChannelModule이 1Layer의 Fader에 속하는지 여부
        /// </summary>
        public bool IsLayer1Fader
        {
            // PosNo above 20 is rejected first; any PosNo from 20 down, including zero or
            // negative, is then decided only by whether its module position is an encoder.
            get
            {
                // 마지막 Position을 넘는 경우
                if (PosNo > 20)
                {
                    return false;
                }
                // Encorder모듈인 경우
                else if (DataConst.IsConsoleEncoder(DataConst.GetConsoleModulePosition(PosNo)))
                {
                    return false;
                }
                // 1Layer 채널모듈인 경우
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// ConsoleChAssignDataModel.ModulePosition값을 반환
        /// </summary>
        public AbsoluteModulePosition ModulePosition
        {
            get { return _ccaDataModel.ModulePosition; }
        }

        /// <summary>
        /// Custom accessors keep subscribers in the private delegate fields so the setters can
        /// invoke them directly.
        /// </summary>
        public event EventHandler ChannelPropertyChanged
        {
            add { ChannelPropertyChangedHandler += value; }
            remove { ChannelPropertyChangedHandler -= value; }
        }

        public event EventHandler LMPosPropertyChanged
        {
            add { LMPosPropertyChangedHandler += value; }
            remove { LMPosPropertyChangedHandler -= value; }
        }


        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// ChannelPropertyChangedHandler 이벤트 호출
        /// </summary>
        public void OnChannelPropertyChanged()
        {
            // Raises only PropertyChanged, not ChannelPropertyChanged, so the container can call
            // it on every row from its event handler without re-entering that handler.
            OnPropertyChanged("Channel");
            OnPropertyChanged("ChannelString");
        }

        /// <summary>
        /// LMPosPropertyChangedHandler 이벤트 호출
        /// </summary>
        public void OnLMPosPropertyChanged()
        {
            OnPropertyChanged("LMPos");
            OnPropertyChanged("LMPosString");
        }

        #endregion Public Methods

        #region Implementation of IDataErrorInfo

        /// <summary>
        /// Gets a message that describes any validation errors for this object.
        /// </summary>
        public string Error
        {
            get
            {
                // Non-null entries from _errors are appended first, then the data model's Error,
                // each on its own line; with none the result is an empty string, which the
                // container's IsAllModelEnable treats as valid.
                StringBuilder error = new StringBuilder();
                foreach (KeyValuePair<string, string> kvp in _errors)
                {
                    if (kvp.Value != null)
                    {
                        error.AppendLine(kvp.Value);
                    }
                }
                string _Error = _ccaDataModel.Error;

                if (!string.IsNullOrEmpty(_Error))
                {
                    error.AppendLine(_Error);
                }


                return error.ToString();
            }
        }

        /// <summary>
        /// Channel Number를 검증하고 결과를 반환
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string _error = null;
                // TryGetValue leaves _error null when the column has no local entry; a local
                // non-empty message wins, otherwise the data model's indexer answers for the same
                // column name.
                _errors.TryGetValue(columnName, out _error);

                if (string.IsNullOrEmpty(_error))
                {
                    _error = _ccaDataModel[columnName];
                }

                return _error;
            }
        }

        #endregion
    }
}
