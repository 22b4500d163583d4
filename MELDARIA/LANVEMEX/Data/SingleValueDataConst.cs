/*
 * Maps each SingleValueType to a display title, a caption and the allowed minimum and maximum,
 * held in one static dictionary built when the class is first used. Several entries share a title
 * and differ only in caption. For example, the four ConductorPriority IDs each allow 0 to 128, and
 * the two bundle modes split their range at 0xff and 0x100 (255 and 256). The AuxTcpPortNo caption
 * is read from the resources during that build. GetSingleValueParam looks up one type and
 * SingleValueParamEnumeration walks every entry; no shown code changes the map after it is built.
 */
using System;
using System.Collections.Generic;
namespace MELDARIA.LANVEMEX.Data
{

    /// <summary>
    /// 単一値データ定数クラス
    /// </summary>
    [System.CLSCompliantAttribute(true)]
    public class SingleValueDataConst
    {
        #region 単一値データパラメータ構造体
        /// <summary>
        /// 単一値データパラメータ構造体
        /// </summary>
        public struct SingleValueParam
        {
            /// <summary>タイトル</summary>
            public string Title;

            /// <summary>キャプション</summary>
            public string Caption;

            /// <summary>最小値</summary>
            public double minValue;

            /// <summary>最大値</summary>
            public double maxValue;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="title">タイトル</param>
            /// <param name="caption">キャプション</param>
            /// <param name="minvalue">最小値</param>
            /// <param name="maxvalue">最大値</param>
            public SingleValueParam(string title, string caption, double minvalue, double maxvalue)
            {
                // A struct constructor must assign every field before it returns, so all four are
                // set here.
                Title = title;
                Caption = caption;
                minValue = minvalue;
                maxValue = maxvalue;
            }
        }
        #endregion 単一値データパラメータ構造体

        #region private variable
        /// <summary>単一値データパラメータマップ</summary>
        static private Dictionary<SingleValueType, SingleValueParam> m_dicDataParam
            = new Dictionary<SingleValueType, SingleValueParam>
            { 
                { SingleValueType.CobraBundleMulti,
                            new SingleValueParam("CobraNetBundleMode",
                                                    "Multicast",
                                                    0, 0xff) },
                { SingleValueType.CobraBundleUni,
                            new SingleValueParam("CobraNetBundleMode",
                                                    "Unicase",
                                                    0x100, 0xfeff) },
                { SingleValueType.CobraConductorPriorityID1,
                            new SingleValueParam("ConductorPriority",
                                                    "ID1",
                                                    0, 128) },
                { SingleValueType.CobraConductorPriorityID2,
                            new SingleValueParam("ConductorPriority",
                                                    "ID2",
                                                    0, 128) },
                { SingleValueType.CobraConductorPriorityID3,
                            new SingleValueParam("ConductorPriority",
                                                    "ID3",
                                                    0, 128) },
                { SingleValueType.CobraConductorPriorityID4,
                            new SingleValueParam("ConductorPriority",
                                                    "ID4",
                                                    0, 128) },
               { SingleValueType.AuxTcpPortNo,
                            new SingleValueParam("TCP Port No",
                                                    Properties.Resources.AuxTCPPortNo,
                                                    3000, 0xbfff) }
            };
        #endregion private variable

        #region public method
        /// <summary>
        /// 単一値データパラメータ取得
        /// </summary>
        /// <param name="svdType">単一値データ種別</param>
        /// <returns>パラメータ</returns>
        static public SingleValueParam GetSingleValueParam(SingleValueType svdType)
        {
            // An unknown type gets a default struct: null title and caption, with minimum and
            // maximum both 0.
            if (m_dicDataParam.ContainsKey(svdType))
            {
                return m_dicDataParam[svdType];
            }

            return new SingleValueParam();
        }

        /// <summary>
        /// 単一値データパラメータ列挙
        /// </summary>
        /// <returns>パラメータの列挙オブジェクト</returns>
        static public IEnumerable<SingleValueParam> SingleValueParamEnumeration()
        {
            // Values come out in the dictionary's enumeration order, which is not guaranteed to
            // match the initializer. The type keys are not returned, so callers see only the
            // parameters.
            foreach (SingleValueParam data in m_dicDataParam.Values)
                yield return data;
        }
        #endregion public method
    }
}
