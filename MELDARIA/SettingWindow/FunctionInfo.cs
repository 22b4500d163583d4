/*
 * Holds one console function switch entry for display and editing, exposing its number, name,
 * function, parameter and position as properties that raise PropertyChanged when set. The
 * Function, Parameter and Position setters also announce the matching text property, whose getter
 * turns the raw value into a label through the static tables or DataConst. Position is kept as a
 * flat UI value, with 0 meaning none and 1–32 naming an ID and slot. SetPositionData and
 * GetPositionData convert between that value and a stored form that packs the unit above bit 16
 * and the slot in the low bits. The Set methods wrap the property setters and always return true.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// コンソールファンクション・キースイッチ情報管理クラス
    /// </summary>
    public class FunctionInfo : INotifyPropertyChanged
    {
        // ファンクション情報テーブル
        private static readonly string[] tbModuleText =
            { "In 1", "In 2", "In 3", "In 4" };

        /// <summary>
        /// Indexed by Position - 1, so it covers exactly positions 1–32, in four runs of eight
        /// slots per ID.
        /// </summary>
        private static readonly string[] tbIDSlotText =
            { "ID1 - Slot 1", "ID1 - Slot 2", "ID1 - Slot 3", "ID1 - Slot 4", "ID1 - Slot 5", "ID1 - Slot 6", "ID1 - Slot 7", "ID1 - Slot 8",
              "ID2 - Slot 1", "ID2 - Slot 2", "ID2 - Slot 3", "ID2 - Slot 4", "ID2 - Slot 5", "ID2 - Slot 6", "ID2 - Slot 7", "ID2 - Slot 8",
              "ID3 - Slot 1", "ID3 - Slot 2", "ID3 - Slot 3", "ID3 - Slot 4", "ID3 - Slot 5", "ID3 - Slot 6", "ID3 - Slot 7", "ID3 - Slot 8",
              "ID4 - Slot 1", "ID4 - Slot 2", "ID4 - Slot 3", "ID4 - Slot 4", "ID4 - Slot 5", "ID4 - Slot 6", "ID4 - Slot 7", "ID4 - Slot 8" };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="no">No</param>
        /// <param name="infoFunction">ファンクション情報</param>
        public FunctionInfo(int no, ConsoleFuncSwInfo infoFunction)
        {
            No = no;
            Name = infoFunction.Name;
            Function = infoFunction.CFSA.Function;
            Parameter = infoFunction.CFSA.Parameter;
            // Position is filled through SetPositionData, so the constructor expects the stored
            // packed form rather than a UI value.
            SetPositionData(infoFunction.CFSA.Position);
        }
        #region プロパティ
        /// <summary>
        /// No
        /// </summary>
        public int No
        {
            get { return m_no; }

            set
            {
                m_no = value;
                OnPropertyChanged("No");
            }
        }

        /// <summary>
        /// Function名(固定)
        /// </summary>
        public string Name
        {
            get { return m_name; }

            set
            {
                m_name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Function
        /// </summary>
        public CFSFunction Function
        {
            get { return m_function; }

            set
            {
                m_function = value;
                OnPropertyChanged("Function");
                // Only FunctionText is announced here; ParameterText and PositionText also depend
                // on Function but are not raised by this setter.
                OnPropertyChanged("FunctionText");
            }
        }

        /// <summary>
        /// Parameter
        /// </summary>
        public int Parameter
        {
            get { return m_parameter; }

            set
            {
                m_parameter = value;
                OnPropertyChanged("Parameter");
                OnPropertyChanged("ParameterText");
            }
        }

        /// <summary>
        /// Position
        /// </summary>
        public int Position
        {
            get { return m_position; }

            set
            {
                m_position = value;
                OnPropertyChanged("Position");
                OnPropertyChanged("PositionText");
            }
        }

        /// <summary>
        /// Function名
        /// </summary>
        public string FunctionText
        {
            get { return GetFunctionText(); }
        }

        /// <summary>
        /// Parameter名
        /// </summary>
        public string ParameterText
        {
            get { return GetParameterText(); }
        }

        /// <summary>
        /// Position名
        /// </summary>
        public string PositionText
        {
            get { return GetPositionText(); }
        }

        /// <summary>
        /// 変更イベント
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion プロパティ

        #region メソッド
        /// <summary>
        /// 変更通知
        /// </summary>
        /// <param name="info">イベント</param>
        protected void OnPropertyChanged(string info)
        {
            // Copies the delegate to a local first, so an unsubscribe between the null check and
            // the call cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// 機能値設定
        /// </summary>
        /// <param name="nFunctionType">機能(Index)</param>
        /// <returns>結果</returns>
        public bool SetFunctionType(int nFunctionType)
        {
            // The int is cast straight to CFSFunction with no range check.
            Function = (CFSFunction)nFunctionType;
            return true;
        }

        /// <summary>
        /// 機能名取得
        /// </summary>
        /// <returns>機能名</returns>
        public string GetFunctionText()
        {
            if (Function == CFSFunction.None)
            {
                return MELDARIA.LANVEMEX.Data.Properties.Resources.None;
            }
            else
            {
                return DataConst.GetCFSFunctionString(Function);
            }
        }

        /// <summary>
        /// パラメータ値設定
        /// </summary>
        /// <param name="nParameter">パラメータ</param>
        /// <returns>結果</returns>
        public bool SetParameter(int nParameter)
        {
            Parameter = nParameter;
            return true;
        }

        /// <summary>
        /// パラメータ名取得
        /// </summary>
        /// <returns>パラメータ名</returns>
        public string GetParameterText()
        {
            switch (Function)
            {
                case CFSFunction.ModuleCtrl: // 入力モジュールの選択
                    // Parameter must be 0–3 for this function or the lookup throws; 2 shows "In
                    // 3".
                    return tbModuleText[Parameter];

                case CFSFunction.MemoryChange: // メモリーチェンジ
                case CFSFunction.FaderLayer: // フェーダーレイヤー
                default:
                    // MemoryChange, FaderLayer and every other function show the raw number.
                    return Parameter.ToString();
            }
        }

        /// <summary>
        /// ポジション値設定
        /// </summary>
        /// <param name="nPosition">ポジション</param>
        /// <returns>結果</returns>
        public bool SetPosition(int nPosition)
        {
            Position = nPosition;
            return true;
        }

        /// <summary>
        /// ポジション名取得
        /// </summary>
        /// <returns>ポジション名</returns>
        public string GetPositionText()
        {
            switch (Function)
            {
                case CFSFunction.ModuleCtrl: // 入力モジュールの選択
                    // Position is 1 to 32 while this function is selected, or 0 for no position.
                    if (Position == 0)
                    {
                        return String.Empty;
                    }
                    // Position 12 shows "ID2 - Slot 4"; values above 32 or below 0 fall outside
                    // the table.
                    return tbIDSlotText[Position - 1];

                default:
                    // Matches IsSelectablePosition: only ModuleCtrl has a position label.
                    return String.Empty;
            }
        }

        /// <summary>
        /// パラメータ設定できるCFSファンクションかの判断
        /// </summary>
        /// <returns>結果</returns>
        public bool IsSelectableParameter()
        {
            switch (Function)
            {
                case CFSFunction.MemoryChange: // メモリーチェンジ
                // Of these three functions, only ModuleCtrl turns the parameter into a label in
                // GetParameterText.
                case CFSFunction.ModuleCtrl: // 入力モジュールの選択
                case CFSFunction.FaderLayer: // フェーダーレイヤー
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// ポジション設定できるCFSファンクションかの判断
        /// </summary>
        /// <returns>結果</returns>
        public bool IsSelectablePosition()
        {
            switch (Function)
            {
                case CFSFunction.ModuleCtrl: // 入力モジュールの選択
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Position値(PhysicalNo)のXML保存用値取得
        /// </summary>
        /// <returns>XML保存用値</returns>
        public int GetPositionData()
        {
            // Zero means no position and is stored as zero.
            if (m_position == 0)
            {
                return 0;
            }
            else
            {
                // Works on the zero-based position: position 12 gives 11, unit (11 >> 3) & 3 = 1
                // and slot (11 & 7) + 1 = 4, stored as (1 << 16) | 4 = 65540. The & 0x3 folds any
                // position above 32 back into units 0–3.
                int nUnitType = ((m_position - 1) >> 3) & 0x3;
                int nSlotNumber = ((m_position - 1) & 0x7) + 1;
                return (int)((nUnitType << 16) | nSlotNumber);
            }
        }

        /// <summary>
        /// Position値(PhysicalNo)のXML保存用値からの設定
        /// </summary>
        /// <param name="nValue">XML保存用値</param>
        public void SetPositionData(int nValue)
        {
            // Zero decodes to no position.
            if (nValue == 0)
            {
                m_position = 0;
                return;
            }

            // PhysicalNoのUI表示用の値に変換する例：
            // UnitType=UID1(0)、SlotNumber=Slot4(4)の場合：PhysicalNo=(((0 << 3)|(4-1))+1)=4

            // UnitType取得
            int unitType = nValue >> 16;

            // SlotNumber取得
            int slotNumber = nValue & 0xFF;

            // Inverse of GetPositionData: 65540 gives unit 1 and slot 4, so ((1 << 3) | 3) + 1 =
            // 12, provided the slot is 1–8. The field is written directly, so neither Position nor
            // PositionText is announced.
            m_position = (((unitType << 3) | (slotNumber - 1)) + 1);
        }
        #endregion メソッド

        #region データメンバ
        private int m_no;
        private string m_name;
        private CFSFunction m_function; // ファンクション
        private int m_parameter; // パラメータ
        /// <summary>
        /// Flat UI position: 0 for none, otherwise 1–32 when decoded from units 0–3 and slots 1–8.
        /// </summary>
        private int m_position; // ポジション
        #endregion データメンバ
    }
}
