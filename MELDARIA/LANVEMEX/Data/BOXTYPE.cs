/*
 * Lists the box kinds as one integer enum, so default(BOXTYPE) is NONE = 0. The members up to
 * OUT_CONNECTOR have fixed numbers 0 through 72. The members after it have no number written and
 * take one from their position, from 73 upward. Several labels are shared by more than one member,
 * so a label alone does not identify a member: "Meter", "Fader", "Filter", "Monitor", "Module" and
 * "Delay". Some members have no LabeledEnum attribute and so no label at all: the IMTX_ and OMTX_
 * entries, most CMB_ entries, and every member numbered by position.
 */
using System.Reflection;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// RID から暗黙に推定される箱タイプ一覧
    /// </summary>
    public enum BOXTYPE
    {
        /// <summary>未設定</summary>
        [LabeledEnum("None")]
        NONE = 0,

        /// <summary>モジュールにアサインされたオーディオチャンネル（入力）</summary>
        [LabeledEnum("Module")]
        IN_CONNECTOR = 1,

        /// <summary>入力トリム</summary>
        [LabeledEnum("Trim")]
        IN_TRIM = 2,

        /// <summary>入力フィルタ</summary>
        [LabeledEnum("Filter")]
        IN_FILTER = 3,

        /// <summary>入力C/L</summary>
        [LabeledEnum("C/L")]
        IN_COMP = 4,

        /// <summary>AutoMix</summary>
        [LabeledEnum("Automix")]
        IN_AUTOMIX = 5,

        /// <summary>入力レベルメータ</summary>
        [LabeledEnum("Meter")]
        IN_METER = 6,

        /// <summary>入力モニタースイッチ</summary>
        [LabeledEnum("Monitor")]
        IN_MONITOR = 7,

        /// <summary>入力フェーダー</summary>
        [LabeledEnum("Fader")]
        IN_FADER = 8,

        /// <summary>入力マトリクス</summary>
        [LabeledEnum("InputMatrix")]
        IN_MATRIX = 9,

        /// <summary>拡張入力選択</summary>
        [LabeledEnum("Ext.In Sel.")]
        IN_EXTINSEL = 10,

        /// <summary>入力マトリックス（オーディオ系）</summary>
        IMTX_INPUT_AUDIOBUS = 11,

        /// <summary>入力マトリックス（CnetIn）</summary>
        IMTX_COBRAINPUT_AUDIOBUS = 12,

        /// <summary>AudioBUS　：　ディレイ</summary>
        [LabeledEnum("Delay")]
        BUS_DELAY = 13,

        /// <summary>サブ入力ミキサ</summary>
        [LabeledEnum("Sub In Mix")]
        BUS_SUBINMIX = 14,

        /// <summary>FBS</summary>
        [LabeledEnum("FBS")]
        BUS_FBS = 15,

        /// <summary>配線前メーター</summary>
        [LabeledEnum("Meter")]
        BUS_PFMETER = 16,

        /// <summary>スレーブバスフェーダー</summary>
        [LabeledEnum("Fader")]
        BUS_FADER = 17,

        /// <summary>配線後メーター</summary>
        [LabeledEnum("Meter")]
        BUS_AFMETER = 18,

        /// <summary>バスモニタースイッチ</summary>
        [LabeledEnum("Monitor")]
        BUS_MONITOR = 19,

        /// <summary>出力マトリックス（導出：オーディオ系（配線前））</summary>
        OMTX_OUTPUT_AUDIOBUS = 20,

        /// <summary>出力マトリックス（導出：CnetOut（配線前））</summary>
        OMTX_COBRAOUTPUT_AUDIOBUS = 21,

        /// <summary>出力マトリックス（導出：拡張入力（配線後））</summary>
        OMTX_OUTPUT_EXTINBUS = 22,

        /// <summary>出力マトリックス（導出：CnetOut（配線後））</summary>
        OMTX_COBRAOUTPUT_EXTINBUS = 23,

        /// <summary>出力マトリックス（導出：CnetOut（BUS配線前））</summary>
        OMTX_OUTPUT_COBRABUS = 24,

        /// <summary>出力マトリックス</summary>
        [LabeledEnum("OutputMatrix")]
        OUT_MATRIX = 25,

        /// <summary>出力フェーダー</summary>
        [LabeledEnum("Fader")]
        OUT_FADER = 26,

        /// <summary>出力セレクタ</summary>
        [LabeledEnum("Selector")]
        OUT_COBRASELECTOR = 27,

        /// <summary>出力レベルメータ</summary>
        [LabeledEnum("Meter")]
        OUT_METER = 28,

        /// <summary>出力モニタースイッチ</summary>
        [LabeledEnum("Monitor")]
        OUT_MONITOR = 29,

        /// <summary>ネットモニター：フィルタ</summary>
        [LabeledEnum("Filter")]
        NCM_FILTER = 30,

        /// <summary>ネットモニター：フィルタ</summary>
        [LabeledEnum("PreFilter")]
        NCM_PREFILTER = 31,

        /// <summary>ネットモニター：フィルタ</summary>
        [LabeledEnum("PostFilter")]
        NCM_POSTFILTER = 32,

        /// <summary>ネットモニター：C/L</summary>
        [LabeledEnum("Comp")]
        OUT_COMP = 33,

        /// <summary>ネットモニター：ディレイ</summary>
        [LabeledEnum("Delay")]
        NCM_DELAY = 34,

        /// <summary>コンバイネーション：フィルタ</summary>
        [LabeledEnum("Filter")]
        CMB_FILTER = 35,

        /// <summary>
        /// Unlike CMB_FILTER above, this member and CMB_POSTFILTER have no LabeledEnum attribute.
        /// In the XOVER run that follows, CMB_XOVERn equals 37 + n, so CMB_XOVER1 is 38 and
        /// CMB_XOVER32 is 69. Only CMB_XOVER1 has a label.
        /// </summary>
        CMB_PREFILTER = 36,

        /// <summary>コンバイネーション：フィルタ</summary>
        CMB_POSTFILTER = 37,

        /// <summary>コンバイネーション：XOver</summary>
        [LabeledEnum("Xover")]
        CMB_XOVER1 = 38,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER2 = 39,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER3 = 40,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER4 = 41,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER5 = 42,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER6 = 43,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER7 = 44,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER8 = 45,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER9 = 46,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER10 = 47,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER11 = 48,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER12 = 49,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER13 = 50,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER14 = 51,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER15 = 52,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER16 = 53,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER17 = 54,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER18 = 55,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER19 = 56,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER20 = 57,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER21 = 58,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER22 = 59,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER23 = 60,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER24 = 61,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER25 = 62,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER26 = 63,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER27 = 64,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER28 = 65,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER29 = 66,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER30 = 67,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER31 = 68,

        /// <summary>コンバイネーション：XOver</summary>
        CMB_XOVER32 = 69,

        /// <summary>出力ミュートスイッチ</summary>
        [LabeledEnum("Mute")]
        OUT_MUTE = 70,

        /// <summary>トーンジェネレータ出力レベルメータ</summary>
        [LabeledEnum("Meter")]
        TG_METER = 71,

        /// <summary>モジュールにアサインされたオーディオチャンネル（出力）</summary>
        [LabeledEnum("Module")]
        OUT_CONNECTOR = 72,
        // Members other files name; this version has no member of the same meaning.
        AMLEVEL_METER,
        /// <summary>
        /// From here on, each member takes the previous value plus one, counting on from
        /// OUT_CONNECTOR = 72 and AMLEVEL_METER = 73, so AURORA_OUTPUT is 74. Inserting, removing
        /// or reordering any member in this run changes the number of every member after it.
        /// </summary>
        AURORA_OUTPUT,
        AURORA_OUTPUT_AEC,
        BT_DONTCARE,
        DA16_OUTPUT,
        DA16_OUTPUT_AEC,
        DA16_OUTPUT_AEC_TAP,
        DANTE_INPUT,
        DANTE_INPUT_AEC,
        DANTE_INPUT_PHANTOM,
        DANTE_OUTPUT,
        DANTE_OUTPUT_AEC,
        DANTE_OUTPUT_AEC_TAP,
        DA_16_IN,
        DM8_OUT,
        DM8_OUTPUT,
        DM8_OUTPUT_AEC,
        DM8_OUTPUT_AEC_QMIX,
        DM8_OUTPUT_AEC_TAP,
        DM8_OUT_MIX,
        DM_IN,
        DX_COA_IN,
        DX_COA_OUT,
        DX_OPT_IN,
        DX_OPT_OUT,
        GROUP_MEMBER,
        ICAD_OUTPUT,
        ICAD_OUTPUT_AEC,
        /// <summary>
        /// INPUTMATRIX_8_4 is 101 and INPUT_8_4 below is 105. Names that differ only by a suffix
        /// such as _AEC, _MIX or _TAP are still separate members with their own numbers; for
        /// example, INPUT_8_4_AEC is 106.
        /// </summary>
        INPUTMATRIX_8_4,
        INPUTMATRIX_8_4_AEC,
        INPUTMATRIX_8_4_MIX,
        INPUTMATRIX_8_4_USB,
        INPUT_8_4,
        INPUT_8_4_AEC,
        INPUT_8_4_AEC_TAP,
        INPUT_8_4_MIX,
        INPUT_8_4_TAP,
        INPUT_8_4_TAP_PHANTOM,
        INPUT_8_4_USB,
        INPUT_8_4_USB_MIX,
        LINE8_OUTPUT,
        LINE8_OUTPUT_AEC,
        MONO1,
        /// <summary>
        /// In this stretch the order follows the text of the names, so MONO16 sits between MONO1
        /// and MONO2. MONO1 is 115, MONO16 is 116 and MONO2 is 117, so a member's number does not
        /// follow the digit in its name.
        /// </summary>
        MONO16,
        MONO2,
        MONO3,
        MONO4,
        MONO5,
        MONO6,
        MONO7,
        MONO8,
        MONO9,
        /// <summary>
        /// MONOMETER1 to MONOMETER4 are 125 to 128, directly after MONO9 at 124.
        /// </summary>
        MONOMETER1,
        MONOMETER2,
        MONOMETER3,
        MONOMETER4,
        OUTPUTMATRIX_12_4,
        OUTPUTMATRIX_16_2,
        OUTPUTMATRIX_8_4,
        OUTPUTMATRIX_8_4_AEC,
        OUTPUTMATRIX_8_4_MIX,
        OUTPUTMATRIX_8_8,
        OUTPUT_12_4,
        OUTPUT_12_4_AEC,
        OUTPUT_12_4_AEC_DELAY,
        OUTPUT_12_4_TAP,
        OUTPUT_16_2,
        OUTPUT_16_2_AEC,
        OUTPUT_16_2_TAP,
        OUTPUT_8_4,
        OUTPUT_8_4_AEC,
        OUTPUT_8_4_AEC_DELAY,
        OUTPUT_8_4_AEC_TAP,
        OUTPUT_8_4_DELAY,
        OUTPUT_8_4_MIX,
        OUTPUT_8_4_TAP,
        OUTPUT_8_8_AEC,
        OUTPUT_8_8_AEC_DELAY,
        OUTPUT_8_8_AEC_TAP,
        OUTPUT_8_8_AEC_TAP_DELAY,
        OUTPUT_8_8_FULL,
        OUTPUT_8_8_XO,
        OUTPUT_8_8_XO_4I_2M,
        SA4_OUTPUT_AEC,
        SA4_OUTPUT_AEC_DELAY_24,
        SA4_OUTPUT_AEC_TAP,
        SA4_OUTPUT_AEC_TAP_DELAY_24,
        SA4_OUTPUT_AEC_TAP_DELAY_24_XO,
        SA4_OUTPUT_AEC_TAP_USB,
        /// <summary>
        /// STEREO1 to STEREO5 are 162 to 166 and STEREOMETER1 to STEREOMETER4 are 167 to 170. There
        /// is no two-digit name here, so the digits and the numbers keep the same order.
        /// </summary>
        STEREO1,
        STEREO2,
        STEREO3,
        STEREO4,
        STEREO5,
        STEREOMETER1,
        STEREOMETER2,
        STEREOMETER3,
        STEREOMETER4,
        /// <summary>
        /// UNDEFINED1 to UNDEFINED4 take 171 to 174 like any other member; their names give them no
        /// special value.
        /// </summary>
        UNDEFINED1,
        UNDEFINED2,
        UNDEFINED3,
        UNDEFINED4,
        /// <summary>
        /// The members starting with a lower-case e continue the same count without a break.
        /// eControlLogic is 175 and eInput is 177.
        /// </summary>
        eControlLogic,
        eFaderSetting,
        eInput,
        eBusOut,
        eMasterOut,
        eMeterGR,
        eMeterXover,
        eMeterXoverIn,
        eMeterXoverOut,
        eMeterEQ,
        eMeterEQIn,
        eMeterEQOut,
        eMeterIn,
        eMeterInsertOut,
        eMeterFader,
        eMeterDLL,
        eMeterDLLIn,
        eMeterDLLOut,
        eMeterFBS,
        eMeterFBSIn,
        eMeterFBSOut,
        eMeterLimiter,
        eMeterLimiterIn,
        eMeterLimiterOut,
        eMeterExLimiter,
        eMeterExLimiterIn,
        eMeterExLimiterOut,
        eMeterInputResponse,
        eMeterInputResponseIn,
        eMeterInputResponseOut,
        eMeterInputResponseLogic,
        eMeterOutputResponse,
        eMeterOutputResponseIn,
        eMeterOutputResponseOut,
        /// <summary>
        /// This last member is 209, the highest value in the enum. A member added after it takes
        /// 210 without moving any earlier number. A member added anywhere above it in this run
        /// shifts every number below it.
        /// </summary>
        eMeterOutputResponseLogic,
    }
}
