using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXCtrl
{
    /// <summary>
    /// 単一値データ: one number entered in a SingleValueDataCtrl, with the caption and range that
    /// SingleValueDataConst gives for its type.
    /// </summary>
    public class SingleValueData
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="svdType">単一値データ種別</param>
        /// <param name="dValue">初期値</param>
        public SingleValueData(SingleValueType svdType, double dValue)
        {
            ValueType = svdType;
            Value = dValue;
        }

        /// <summary>単一値データ種別</summary>
        public SingleValueType ValueType { get; private set; }

        /// <summary>値</summary>
        public double Value { get; set; }

        /// <summary>キャプション</summary>
        public string Caption
        {
            get { return SingleValueDataConst.GetSingleValueParam(ValueType).Caption; }
        }

        /// <summary>最小値</summary>
        public double MinValue
        {
            get { return SingleValueDataConst.GetSingleValueParam(ValueType).minValue; }
        }

        /// <summary>最大値</summary>
        public double MaxValue
        {
            get { return SingleValueDataConst.GetSingleValueParam(ValueType).maxValue; }
        }
    }
}
