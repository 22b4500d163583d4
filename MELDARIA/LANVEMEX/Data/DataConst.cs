/*
 * Holds the fixed counts, port numbers and header type names of the audio channel data model, plus
 * static helpers that translate between channel areas (CHAREA), metering points (LEVELAREA,
 * LMPOS), box button types (BOXTYPE), flow panels and ContentsType values. The static constructor
 * fills three label dictionaries, then sets FileVersion, VersionOf2008SP and VersionOf2012C from
 * DEBUG profile entries when these are set, otherwise from built-in constants. Those version
 * values are shared process-wide; FileVersion is appended to every drag format name from
 * GetBoxButtonDataFormats. Most other members are lazy iterators yielding 1-based indices or
 * switch tables with fallback defaults for unlisted cases. The console helpers convert between a
 * flat 1-based position and a module/layer pair through M_CONSOLEMODULENUM.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Every member is static, so the type is used without instances; its static constructor runs
    /// once before the first member access, which guarantees the label tables and version
    /// properties are filled before any helper reads them.
    /// </summary>
    public class DataConst
    {
        /// <summary>
        /// 入力CH数
        /// </summary>
        public const int M_INPUT = 34;
        /// <summary>
        /// 出力CH数
        /// </summary>
        public const int M_OUTPUT = 32;
        /// <summary>
        /// AudioBus数
        /// </summary>
        public const int M_AUDIOBUS = 24;
        /// <summary>
        /// CobraNet数
        /// </summary>
        public const int M_COBRACH = 16;
        /// <summary>
        /// ExtIn数
        /// </summary>
        public const int M_EXTIN = 4;
        /// <summary>
        /// ConsoleMonitor数
        /// </summary>
        public const int M_MONITOR = 8;
        /// <summary>
        /// 最大入力CH数
        /// </summary>
        public const int M_MAXINPUTNUM = 50;
        /// <summary>
        /// 最大バス数
        /// </summary>
        public const int M_MAXBUSNUM = 44;
        /// <summary>
        /// 最大出力数
        /// </summary>
        public const int M_MAXOUTPUTNUM = 48;
        /// <summary>
        /// ボックス数（入力）
        /// </summary>
        public const int N_INPUT = 12;
        /// <summary>
        /// ボックス数（出力）
        /// </summary>
        public const int N_OUTPUT = 8;
        /// <summary>
        /// FBSボックス数
        /// </summary>
        public const int M_FBS = 4;
        /// <summary>
        /// 入力ボックス数
        /// </summary>
        public const int M_BOXNUM_INPUT = 7;
        /// <summary>
        /// バスボックス数
        /// </summary>
        public const int M_BOXNUM_BUS = 6;
        /// <summary>
        /// 出力ボックス数
        /// </summary>
        public const int M_BOXNUM_OUTPUT = 8;
        /// <summary>
        /// メモリ最大数
        /// </summary>
        public const int M_MAXMEMORY = 32;
        /// <summary>
        /// 作業領域に書くメモリ番号(初期化時)
        /// </summary>
        public const int MEMORYNO_DEFAULT = 1;
        /// <summary>
        /// モニタバスのレベル取得元チャンネル(L)
        /// </summary>
        public const int MONITOR_LEVELSRC_L = 1;
        /// <summary>
        /// モニタバスのレベル取得元チャンネル(R)
        /// </summary>
        public const int MONITOR_LEVELSRC_R = 2;
        /// <summary>
        /// DSP0のフィルタ数
        /// </summary>
        public const int M_DSP0FILTERNUM = 216;
        /// <summary>
        /// DSP1のフィルタ数
        /// </summary>
        public const int M_DSP1FILTERNUM = 192;
        /// <summary>
        /// DSP2のフィルタ数
        /// </summary>
        public const int M_DSP2FILTERNUM = 48;
        /// <summary>
        /// 各チャンネルに存在するフィルタ数の最大値
        /// </summary>
        public const int M_FILTERMAXNUM = 24;
        /// <summary>
        /// FBSフィルタ数
        /// </summary>
        public const int M_FBSFILTERNUM = 12;
        /// <summary>
        /// 文字数（名称変更系）
        /// </summary>
        public const int M_NAMESIZE = 20;
        /// <summary>
        /// 文字数（password）
        /// </summary>
        public const int M_PASSCODESIZE = 16;
        /// <summary>
        /// バーチャルフェーダ数
        /// </summary>
        public const int M_VCAFADERNUM = 12;
        /// <summary>
        /// バーチャルエンコーダ数
        /// </summary>
        public const int M_VCAROTENCNUM = 8;
        /// <summary>
        /// コンソールフェーダ数
        /// </summary>
        public const int M_CONSOLEFADERNUM = 12;
        /// <summary>
        /// コンソールエンコーダ数
        /// </summary>
        public const int M_CONSOLEROTENCNUM = 8;
        /// <summary>
        /// コンソール モジュール数
        /// </summary>
        public const int M_CONSOLEMODULENUM = 20;
        /// <summary>
        /// コンソール フェーダレイヤ数
        /// </summary>
        public const int M_CONSOLEFADERLAYER = 4;
        /// <summary>
        /// コンソール ファンクションスイッチ数
        /// </summary>
        public const int M_CONSOLEFUNCSWNUM = 8;
        /// <summary>
        /// コンタクトクロージャ入力数
        /// </summary>
        public const int M_CONTACTCLOSUREINPUTNUM = 24;
        /// <summary>
        /// コンタクトクロージャ出力数
        /// </summary>
        public const int M_CONTACTCLOSUREOUTPUTNUM = 16;

        /// <summary>
        /// 設定同期用ポート番号
        /// </summary>
        public const int M_TCPPORT_DATASYNC = 2008;
        /// <summary>
        /// 配線図通信用ポート番号
        /// </summary>
        public const int M_TCPPORT_RTEDIT = 2009;
        /// <summary>
        /// Status通信用ポート番号
        /// </summary>
        public const int M_TCPPORT_STATUS = 2010;
        /// <summary>
        /// ConsoleのStatus用
        /// </summary>
        public const int M_TCPPORT_CONSOLE_STATUS = 2015;
        /// <summary>
        /// ConsoleのOperation用
        /// </summary>
        public const int M_TCPPORT_CONSOLE_OPERATION = 2016;

        /// <summary>
        /// D2Kデータファイルのヘッダに格納するタイプ名
        /// </summary>
        public const string g_sTypeName2 = "DACDD2K_2";
        /// <summary>
        /// D2Kデータファイルのヘッダに格納するタイプ名
        /// </summary>
        public const string g_sTypeName = "DACDocLANVEMEX";
        /// <summary>
        /// ファイルバージョン
        /// </summary>
        private const uint g_nFileVersion = 11;
        /// <summary>
        /// 2008SPのバージョン値
        /// </summary>
        private const uint g_nVersionOf2008SP = (1U << 26) | (0U << 24) | (1 << 16) | (0 << 8) | 0;
        /// <summary>
        /// 2012Cのバージョン値
        /// </summary>
        private const uint g_nVersionOf2012C = (1U << 26) | (0U << 24) | (1 << 16) | (0 << 8) | 0;
        /// <summary>
        /// 2012CでFaderの値の取り扱いを変更したか
        /// </summary>
        private const uint g_nFaderUpdatedVersionOf2012C = (1U << 26) | (0U << 24) | (1 << 16) | (0 << 8) | 0;

        /// <summary>
        /// チャンネル種別とラベル文字列のマッピングテーブル
        /// </summary>
        private static Dictionary<CHAREA, string> m_tblNameLabel = new Dictionary<CHAREA, string>();
        /// <summary>
        /// LEVELAREAとラベル文字列のマッピングテーブル
        /// </summary>
        private static Dictionary<LEVELAREA, string> m_tblLevelAreaNameLabel = new Dictionary<LEVELAREA, string>();
        /// <summary>
        /// CFSファンクション種別とラベル文字列のマッピングテーブル
        /// </summary>
        private static Dictionary<CFSFunction, string> m_tblCFSFunctionNameLabel = new Dictionary<CFSFunction, string>();

        /// <summary>
        /// ニーモニックなし名称テーブル
        /// </summary>
        public static readonly string[] tbNoAccessKeyText =
        {
            "_0","_1","_2","_3","_4","_5","_6","_7","_8","_9",
            "10(_A)","11(_B)","12(_C)","13(_D)","14(_E)","15(_F)","16(_G)","17(_H)","18(_I)","19(_J)",
            "20(_K)","21(_L)","22(_M)","23(_N)","24(_O)","25(_P)","26(_Q)","27(_R)","28(_S)","29(_T)",
            "30(_U)","31(_V)","32(_W)","33(_X)","34(_Y)","35(_Z)"
        };

        /// <summary>
        /// The byte forms are built in static field initializers, which run before the static
        /// constructor body; they come from the const strings, so they never depend on the profile
        /// overrides read later.
        /// </summary>
        public static readonly byte[] g_szTypeName = System.Text.Encoding.ASCII.GetBytes(g_sTypeName);
        /// <summary>
        /// ASCII encoding gives one byte per character, so this array is as long as g_sTypeName2
        /// and holds its characters' codes in order.
        /// </summary>
        public static readonly byte[] g_szTypeName2 = System.Text.Encoding.ASCII.GetBytes(g_sTypeName2);

        /// <summary>
        /// staticコンストラクタ
        /// </summary>
        static DataConst()
        {
            // チャンネル種別とラベル文字列のマッピングテーブルを作成

            m_tblNameLabel[CHAREA.Input] = "Audio In";
            // Indexer assignment adds or overwrites, so a key written twice keeps its last label
            // instead of throwing. Areas not written here, such as MonitorBus, CobraSubIn and
            // None, are absent and GetChannelTypeString returns string.Empty for them.
            m_tblNameLabel[CHAREA.Output] = "Audio Out";
            m_tblNameLabel[CHAREA.COBRAInput] = "CobraNet In";
            m_tblNameLabel[CHAREA.COBRAOutput] = "CobraNet Out";
            m_tblNameLabel[CHAREA.ExtInBus] = "Ext. In";
            m_tblNameLabel[CHAREA.CobraBus] = "CobraNet Bus";
            m_tblNameLabel[CHAREA.MonitorInput] = "Monitor In";
            m_tblNameLabel[CHAREA.MonitorOutput] = "Monitor Out";
            m_tblNameLabel[CHAREA.AudioBus] = "Audio Bus";

            // LEVELAREAとラベル文字列のマッピングテーブルを作成

            m_tblLevelAreaNameLabel[LEVELAREA.AudioInput] = "AudioIn (PFL)";
            // This table covers the same eleven values LEVELAREAEnumeration yields, so each
            // enumerated area has a label; ConsoleMonitorBus and None are absent and
            // GetLEVELAREAString gives string.Empty for them.
            m_tblLevelAreaNameLabel[LEVELAREA.COBRAInput] = "CobraNetIn (PFL)";
            m_tblLevelAreaNameLabel[LEVELAREA.AudioBusPreFader] = "AudioBus (PFL)";
            m_tblLevelAreaNameLabel[LEVELAREA.AudioBusPostFader] = "AudioBus (AFL)";
            m_tblLevelAreaNameLabel[LEVELAREA.ExtInBusPreFader] = "ExtInBus (PFL)";
            m_tblLevelAreaNameLabel[LEVELAREA.ExtInBusPostFader] = "ExtInBus (AFL)";
            m_tblLevelAreaNameLabel[LEVELAREA.CobraNetBusPreFader] = "CobraNetBus (PFL)";
            m_tblLevelAreaNameLabel[LEVELAREA.CobraNetBusPostFader] = "CobraNetBus (AFL)";
            m_tblLevelAreaNameLabel[LEVELAREA.AudioOutput] = "AudioOut (AFL)";
            m_tblLevelAreaNameLabel[LEVELAREA.COBRAOutput] = "CobraNetOut (AFL)";
            m_tblLevelAreaNameLabel[LEVELAREA.TotalGain] = "AudioOut (TGL)";

            // CFSFunctionとラベル文字列のマッピングテーブルを作成
            m_tblCFSFunctionNameLabel[CFSFunction.None] = "";
            // Labels other than None come from Properties.Resources and are read only once, during
            // type initialization; the dictionary keeps the strings returned at that moment, so a
            // later change of the resource culture does not reach GetCFSFunctionString.
            m_tblCFSFunctionNameLabel[CFSFunction.MemoryChange] = Properties.Resources.Memory;
            m_tblCFSFunctionNameLabel[CFSFunction.MemoryStore] = Properties.Resources.F_MemoryStore;
            m_tblCFSFunctionNameLabel[CFSFunction.ModuleCtrl] = Properties.Resources.ModuleSwitching;
            m_tblCFSFunctionNameLabel[CFSFunction.LEDCtrl] = Properties.Resources.LEDControl;
            m_tblCFSFunctionNameLabel[CFSFunction.FaderLayer] = Properties.Resources.F_FaderLayer;
            m_tblCFSFunctionNameLabel[CFSFunction.ConsoleSwitch] = Properties.Resources.ConsoleSwitch;
            m_tblCFSFunctionNameLabel[CFSFunction.KeyLock] = Properties.Resources.F_KeyLock;
            m_tblCFSFunctionNameLabel[CFSFunction.MonitorClear] = Properties.Resources.MonitorClear;
            m_tblCFSFunctionNameLabel[CFSFunction.ExternalControlSwitch] = Properties.Resources.F_ExternalControlSwitch;

            // iniファイルを参照し、各ファイルのバージョンを決定
            string sIniName = System.IO.Path.GetFileNameWithoutExtension(ProfileHelper.GetAppPath());
            // The profile is identified by the application path's file name without extension. The
            // empty default makes a missing FILEVERSION entry and a blank one behave alike: both
            // fail the length test and select the built-in constant.
            string sVersion = ProfileHelper.GetProfileString(sIniName, "DEBUG", "FILEVERSION", "");
            if (sVersion.Length > 0)
            {
                // A set entry goes through VersionConv; a non-numeric or negative part makes
                // Convert.ToUInt32 throw, and an exception inside a static constructor surfaces as
                // TypeInitializationException on the first use of DataConst.
                FileVersion = VersionConv(sVersion);
            }
            else
            {
                // The fallback and a parsed entry use different scales: VersionConv puts the first
                // part in the top byte, so an entry of "11" yields 11 << 24 = 184549376, not the
                // 11 stored in g_nFileVersion.
                FileVersion = g_nFileVersion;
            }
            // Each of the three keys is read and applied independently, so any subset of them can
            // be overridden while the rest keep their constants.
            sVersion = ProfileHelper.GetProfileString(sIniName, "DEBUG", "SPVERSION", "");
            if (sVersion.Length > 0)
            {
                VersionOf2008SP = VersionConv(sVersion);
            }
            else
            {
                VersionOf2008SP = g_nVersionOf2008SP;
            }
            // Only three version values have profile keys; FaderUpdatedVersionOf2012C has none.
            sVersion = ProfileHelper.GetProfileString(sIniName, "DEBUG", "2012CVERSION", "");
            if (sVersion.Length > 0)
            {
                VersionOf2012C = VersionConv(sVersion);
            }
            else
            {
                VersionOf2012C = g_nVersionOf2012C;
            }

        }

        /// <summary>
        /// ファイルバージョン
        /// </summary>
        public static uint FileVersion { get; private set; }
        /// <summary>
        /// 2008SPのバージョン値
        /// </summary>
        public static uint VersionOf2008SP { get; private set; }
        /// <summary>
        /// 2012Cのバージョン値
        /// </summary>
        public static uint VersionOf2012C { get; private set; }
        /// <summary>
        /// 2012CでFaderの値の取り扱いを変更したか
        /// </summary>
        public static uint FaderUpdatedVersionOf2012C
        {
            // Unlike the three auto-properties assigned in the static constructor, this getter has
            // no setter and reads the constant directly, so DEBUG profile entries never change it.
            get
            {
                return g_nFaderUpdatedVersionOf2012C;
            }
        }

        #region 列挙メソッド

        #region 装置種別

        /// <summary>
        /// ユニットID列挙
        /// </summary>
        /// <returns>ユニットID</returns>
        public static IEnumerable<UnitIDType> UnitIDEnumeration()
        {
            // Yields ID1 to ID4 in fixed order. Iterator bodies run lazily, so nothing here
            // executes until the caller starts enumerating, and each new enumeration starts again
            // from ID1.
            yield return UnitIDType.ID1;
            yield return UnitIDType.ID2;
            yield return UnitIDType.ID3;
            yield return UnitIDType.ID4;
        }
        /// <summary>
        /// コンソールID列挙
        /// </summary>
        /// <returns>コンソールID</returns>
        public static IEnumerable<ConsoleIDType> ConsoleIDEnumeration()
        {
            // Same four-ID pattern as the unit list; ConnectTargetEnumeration tests these console
            // IDs one by one through DataStatic rather than looping over this iterator.
            yield return ConsoleIDType.ID1;
            yield return ConsoleIDType.ID2;
            yield return ConsoleIDType.ID3;
            yield return ConsoleIDType.ID4;
        }

        /// <summary>
        /// Monitor ID列挙
        /// </summary>
        /// <returns>Monitor ID</returns>
        public static IEnumerable<MonitorIDType> MonitorIDEnumeration()
        {
            // Four monitor IDs in ascending order, with no check of which ones exist.
            yield return MonitorIDType.ID1;
            yield return MonitorIDType.ID2;
            yield return MonitorIDType.ID3;
            yield return MonitorIDType.ID4;
        }
        /// <summary>
        /// コンソールフェーダレイヤ列挙
        /// </summary>
        /// <returns>フェーダレイヤ</returns>
        public static IEnumerable<FaderLayer> ConsoleFaderLayerEnumeration()
        {
            // Four layers, matching M_CONSOLEFADERLAYER, the multiplier GetConsolePosition and
            // GetConsoleLayerNo rely on.
            yield return FaderLayer.Layer1;
            yield return FaderLayer.Layer2;
            yield return FaderLayer.Layer3;
            yield return FaderLayer.Layer4;
        }
        /// <summary>
        /// コンソールモジュールチャンネル番号列挙
        /// </summary>
        /// <returns>チャンネル番号</returns>
        public static IEnumerable<int> ConsoleModuleEnumeration()
        {
            // Yields module numbers 1 to 20; IsConsoleEncoder treats 1 to 12 as faders and 13 to
            // 20 as encoders.
            for (int nChannel = 1; nChannel <= M_CONSOLEMODULENUM; nChannel++)
            {
                yield return nChannel;
            }
        }
        /// <summary>
        /// コンソールモジュール位置(全位置)番号列挙
        /// </summary>
        /// <returns>位置(全位置)番号</returns>
        public static IEnumerable<int> ConsoleAllPositionEnumeration()
        {
            // Flat positions run from 1 to 80, that is 20 modules times 4 layers.
            // GetConsoleModulePosition and GetConsoleLayerNo split any of them back; position 80
            // gives module 20 on layer 4.
            for (int nPosition = 1; 
                 nPosition <= M_CONSOLEMODULENUM * M_CONSOLEFADERLAYER; 
                 nPosition++)
            {
                yield return nPosition;
            }
        }
        /// <summary>
        /// コンソールフェーダ位置(全位置)番号列挙
        /// </summary>
        /// <returns>位置(全位置)番号</returns>
        public static IEnumerable<int> ConsoleFaderPosEnumeration()
        {
            // Fader positions 1 to 12, exactly the range for which IsConsoleEncoder returns false.
            for (int nPosition = 1;
                 nPosition <= M_CONSOLEFADERNUM;
                 nPosition++)
            {
                yield return nPosition;
            }
        }
        /// <summary>
        /// コンソールエンコーダ位置(全位置)番号列挙
        /// </summary>
        /// <returns>位置(全位置)番号</returns>
        public static IEnumerable<int> ConsoleEncoderPosEnumeration()
        {
            // Starts right after the last fader, so it yields module positions 13 to 20; the loop
            // would yield nothing if M_CONSOLEFADERNUM reached M_CONSOLEMODULENUM.
            // GetConsoleModuleNo folds these positions onto 1 to 8.
            for (int nPosition = M_CONSOLEFADERNUM + 1;
                 nPosition <= M_CONSOLEMODULENUM;
                 nPosition++)
            {
                yield return nPosition;
            }
        }
        /// <summary>
        /// コンソールRE位置番号列挙
        /// </summary>
        /// <returns>RE位置番号</returns>
        public static IEnumerable<int> ConsoleREPosEnumeration()
        {
            // Encoder numbers 1 to 8 counted from 1, whereas ConsoleEncoderPosEnumeration yields
            // the same encoders as module positions 13 to 20.
            for (int nPosition = 1;
                 nPosition <= M_CONSOLEROTENCNUM;
                 nPosition++)
            {
                yield return nPosition;
            }
        }
        /// <summary>
        /// コンソールファンクションスイッチ番号列挙
        /// </summary>
        /// <returns>ファンクションスイッチ番号</returns>
        public static IEnumerable<int> ConsoleFuncSwEnumeration()
        {
            // Function switch numbers 1 to 8, from M_CONSOLEFUNCSWNUM.
            for (int nSwNo = 1;
                 nSwNo <= M_CONSOLEFUNCSWNUM;
                 nSwNo++)
            {
                yield return nSwNo;
            }
        }
        /// <summary>
        /// コンタクトクロージャ入力チャンネル番号列挙
        /// </summary>
        /// <returns>チャンネル番号</returns>
        public static IEnumerable<int> ContactClosureInputChannelEnumeration()
        {
            // Contact-closure input channels 1 to 24.
            for (int nChannel = 1; nChannel <= M_CONTACTCLOSUREINPUTNUM; nChannel++)
            {
                yield return nChannel;
            }
        }
        /// <summary>
        /// コンタクトクロージャ出力チャンネル番号列挙
        /// </summary>
        /// <returns>チャンネル番号</returns>
        public static IEnumerable<int> ContactClosureOutputChannelEnumeration()
        {
            // Contact-closure output channels 1 to 16; inputs and outputs have separate counts, so
            // their loops differ in length.
            for (int nChannel = 1; nChannel <= M_CONTACTCLOSUREOUTPUTNUM; nChannel++)
            {
                yield return nChannel;
            }
        }
        #endregion

        /// <summary>
        /// CH種別の最大チャンネル番号分の式を列挙
        /// </summary>
        /// <param name="nChArea">CH種別</param>
        /// <returns>各インデックス</returns>
        public static IEnumerable<int> MaxChannelEnumeration(CHAREA nChArea)
        {
            // The bound calls GetMaxChannel on every pass. Areas it does not list return 0, so the
            // loop yields nothing; Input yields 1 to 34 and MonitorBus 1 to 2.
            for (int nIndex = 1; nIndex <= GetMaxChannel(nChArea); nIndex++)
            {
                yield return nIndex;
            }
        }

        /// <summary>
        /// メモリ数分の式を列挙
        /// </summary>
        /// <returns>各インデックス</returns>
        public static IEnumerable<int> MemoryEnumeration()
        {
            // Memory numbers 1 to 32, the same count as the Preset1 to Preset32 targets in
            // SecurityTargetEnumeration.
            for (int nIndex = 1; nIndex <= M_MAXMEMORY; nIndex++)
            {
                yield return nIndex;
            }
        }

        /// <summary>
        /// メモリ数分の式を列挙
        /// </summary>
        /// <param name="sTableName">テーブル名</param>
        /// <returns>メモリ数分の式</returns>
        public static IEnumerable<string> MemoryInitialization(string sTableName)
        {
            for (int nIndex = 1; nIndex <= M_MAXMEMORY; nIndex++)
            {
                // D2 zero-pads to two digits, so a table name "T" yields "T01" through "T32"; a
                // null name concatenates as empty and yields just "01" to "32".
                yield return sTableName + nIndex.ToString("D2");
            }
        }

        /// <summary>
        /// SLOT列挙
        /// </summary>
        /// <returns>物理位置</returns>
        public static IEnumerable<PhysicalNo> SlotEnumeration()
        {
            // The eight hardware slots only; PhysicalEnumeration repeats them and appends the
            // console and CobraNet positions.
            yield return PhysicalNo.Slot1;
            yield return PhysicalNo.Slot2;
            yield return PhysicalNo.Slot3;
            yield return PhysicalNo.Slot4;
            yield return PhysicalNo.Slot5;
            yield return PhysicalNo.Slot6;
            yield return PhysicalNo.Slot7;
            yield return PhysicalNo.Slot8;
        }
        /// <summary>
        /// 物理位置列挙
        /// </summary>
        /// <returns>物理位置</returns>
        public static IEnumerable<PhysicalNo> PhysicalEnumeration()
        {
            // Thirteen positions in all: Slot1 to Slot8, ConsoleIn, then the two CobraNet receive
            // and the two transmit positions.
            yield return PhysicalNo.Slot1;
            yield return PhysicalNo.Slot2;
            yield return PhysicalNo.Slot3;
            yield return PhysicalNo.Slot4;
            yield return PhysicalNo.Slot5;
            yield return PhysicalNo.Slot6;
            yield return PhysicalNo.Slot7;
            yield return PhysicalNo.Slot8;
            yield return PhysicalNo.ConsoleIn;
            yield return PhysicalNo.CobraRxA;
            yield return PhysicalNo.CobraRxB;
            yield return PhysicalNo.CobraTxA;
            yield return PhysicalNo.CobraTxB;
        }
        /// <summary>
        /// 物理コネクタ種別列挙（CobraNetは含まない、スロットは制御系だけ）
        /// </summary>
        /// <returns>物理位置</returns>
        public static IEnumerable<PhysicalNo> ControlSlotEnumeration()
        {
            // Only Slot7 and Slot8, the same two slots CONTACTAREAEnumeration pairs with input and
            // output areas.
            yield return PhysicalNo.Slot7;
            yield return PhysicalNo.Slot8;
        }
        /// <summary>
        /// CobraNetのチャンネル別物理位置列挙
        /// </summary>
        /// <returns>物理位置</returns>
        public static IEnumerable<PhysicalNo> CobraNetEnumeration()
        {
            // All four CobraNet positions with receive before transmit; the Rx and Tx iterators
            // below split this list into its two halves.
            yield return PhysicalNo.CobraRxA;
            yield return PhysicalNo.CobraRxB;
            yield return PhysicalNo.CobraTxA;
            yield return PhysicalNo.CobraTxB;
        }
        /// <summary>
        /// CobraNetのチャンネル別物理位置列挙
        /// </summary>
        /// <returns>物理位置</returns>
        public static IEnumerable<PhysicalNo> CobraNetRxEnumeration()
        {
            // Receive half of CobraNetEnumeration, in the same A-then-B order.
            yield return PhysicalNo.CobraRxA;
            yield return PhysicalNo.CobraRxB;
        }
        /// <summary>
        /// CobraNetのチャンネル別物理位置列挙
        /// </summary>
        /// <returns>物理位置</returns>
        public static IEnumerable<PhysicalNo> CobraNetTxEnumeration()
        {
            // Transmit half of CobraNetEnumeration, in the same A-then-B order.
            yield return PhysicalNo.CobraTxA;
            yield return PhysicalNo.CobraTxB;
        }

        /// <summary>
        /// フロー形式種別列挙
        /// </summary>
        /// <returns>フロー形式</returns>
        public static IEnumerable<FlowPanelType> FlowPanelTypeEnumeration()
        {
            // All five panel types in the order Input, InputMatrix, Bus, OutputMatrix, Output; the
            // next two iterators split this list into the channel and matrix subsets that
            // IsMatrixFlow tells apart.
            yield return FlowPanelType.Input;
            yield return FlowPanelType.InputMatrix;
            yield return FlowPanelType.Bus;
            yield return FlowPanelType.OutputMatrix;
            yield return FlowPanelType.Output;
        }

        /// <summary>
        /// フロー形式種別列挙
        /// </summary>
        /// <returns>フロー形式</returns>
        public static IEnumerable<FlowPanelType> FlowPanelTypeChannelSectionEnumeration()
        {
            // Channel-section subset: the three types for which GetBoxButtonOrderMax returns a
            // non-zero count and IsMatrixFlow returns false.
            yield return FlowPanelType.Input;
            yield return FlowPanelType.Bus;
            yield return FlowPanelType.Output;
        }

        /// <summary>
        /// フロー形式種別列挙
        /// </summary>
        /// <returns>フロー形式</returns>
        public static IEnumerable<FlowPanelType> FlowPanelTypeMatrixSectionEnumeration()
        {
            // Matrix subset: the only two types IsMatrixFlow returns true for;
            // GetBoxButtonOrderMax gives 0 for both.
            yield return FlowPanelType.InputMatrix;
            yield return FlowPanelType.OutputMatrix;
        }

        /// <summary>
        /// フロー形式のチャンネル領域種別列挙
        /// </summary>
        /// <returns>チャンネル領域</returns>
        public static IEnumerable<CHAREA> FlowChAreaEnumeration()
        {
            // Seven areas that appear in flow panels, each CobraNet area following its audio
            // counterpart; monitor areas, CobraSubIn and None are left out.
            yield return CHAREA.Input;
            yield return CHAREA.COBRAInput;
            yield return CHAREA.AudioBus;
            yield return CHAREA.ExtInBus;
            yield return CHAREA.CobraBus;
            yield return CHAREA.Output;
            yield return CHAREA.COBRAOutput;
        }

        /// <summary>
        /// フロー形式のチャンネル領域種別列挙
        /// </summary>
        /// <param name="nTypeFlow">フロー形式</param>
        /// <returns>チャンネル領域</returns>
        public static IEnumerable<CHAREA> FlowChAreaEnumeration(FlowPanelType nTypeFlow)
        {
            // ExtInBus is yielded under both Input and Bus, so a caller merging the three channel
            // panels sees it twice. Matrix types and any other value yield a single CHAREA.None
            // rather than an empty sequence, so a loop over the result still runs once, with None.
            switch (nTypeFlow)
            {
                case FlowPanelType.Input:
                    yield return CHAREA.Input;
                    yield return CHAREA.ExtInBus;
                    yield return CHAREA.COBRAInput;
                    break;
                case FlowPanelType.Bus:
                    yield return CHAREA.AudioBus;
                    yield return CHAREA.ExtInBus;
                    yield return CHAREA.CobraBus;
                    break;
                case FlowPanelType.Output:
                    yield return CHAREA.Output;
                    yield return CHAREA.COBRAOutput;
                    break;
                default:
                    yield return CHAREA.None;
                    break;
            }
        }

        /// <summary>
        /// チェンジセーフグループ列挙
        /// </summary>
        /// <returns>チェンジセーフグループ</returns>
        public static IEnumerable<ChangeSafeGroup> ChangeSafeGroupEnumeration()
        {
            // The four groups in a fixed order; callers iterate these rather than casting raw enum
            // values.
            yield return ChangeSafeGroup.セーフI;
            yield return ChangeSafeGroup.セーフII;
            yield return ChangeSafeGroup.録音;
            yield return ChangeSafeGroup.ベーシック;
        }

        /// <summary>
        /// 入力区間かを返す
        /// </summary>
        /// <param name="nChArea">チャンネル領域</param>
        /// <returns>true: 入力区間, false: それ以外</returns>
        public static bool IsInputSection(CHAREA nChArea)
        {
            // Only audio and CobraNet inputs count; ExtInBus is a bus here even though
            // FlowChAreaEnumeration(Input) lists it.
            switch (nChArea)
            {
                case CHAREA.Input:
                case CHAREA.COBRAInput:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// バス区間かを返す
        /// </summary>
        /// <param name="nChArea">チャンネル領域</param>
        /// <returns>true: バス区間, false: それ以外</returns>
        public static bool IsBusSection(CHAREA nChArea)
        {
            // With the input and output checks, each of the seven flow areas falls in exactly one
            // section; monitor areas, CobraSubIn and None fall in none.
            switch (nChArea)
            {
                case CHAREA.AudioBus:
                case CHAREA.ExtInBus:
                case CHAREA.CobraBus:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 出力区間かを返す
        /// </summary>
        /// <param name="nChArea">チャンネル領域</param>
        /// <returns>true: 出力区間, false: それ以外</returns>
        public static bool IsOutputSection(CHAREA nChArea)
        {
            // The two output areas; MonitorOutput is not treated as an output section.
            switch (nChArea)
            {
                case CHAREA.Output:
                case CHAREA.COBRAOutput:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// チャンネル領域のフロー種別を取得
        /// </summary>
        /// <param name="nChArea">チャンネル領域</param>
        /// <returns>フロー種別</returns>
        public static FlowPanelType GetFlowPanelType(CHAREA nChArea)
        {
            // Sections mirror IsInputSection, IsBusSection and IsOutputSection, so ExtInBus maps
            // to Bus. Any other area, including None and the monitor areas, falls back to
            // InputMatrix, which IsMatrixFlow reports as a matrix flow.
            switch (nChArea)
            {
                case CHAREA.Input:
                case CHAREA.COBRAInput:
                    return FlowPanelType.Input;
                case CHAREA.AudioBus:
                case CHAREA.ExtInBus:
                case CHAREA.CobraBus:
                    return FlowPanelType.Bus;
                case CHAREA.Output:
                case CHAREA.COBRAOutput:
                    return FlowPanelType.Output;
                default:
                    return FlowPanelType.InputMatrix;
            }
        }

        /// <summary>
        /// フロー種別がマトリクスフローかを返す
        /// </summary>
        /// <param name="nTypeFlow">フロー種別</param>
        /// <returns>true: マトリクスフロー, false: それ以外</returns>
        public static bool IsMatrixFlow(FlowPanelType nTypeFlow)
        {
            // Input and output matrices are the matrix flows; the three channel sections and any
            // other value are not.
            switch (nTypeFlow)
            {
                case FlowPanelType.InputMatrix:
                case FlowPanelType.OutputMatrix:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// クロスオーバボックス列挙
        /// </summary>
        /// <returns>クロスオーバボックス種別</returns>
        public static IEnumerable<BOXTYPE> XoverBoxEnumeration()
        {
            // Walks the numeric range from CMB_XOVER1 to CMB_XOVER32 inclusive and casts each
            // integer back, so every BOXTYPE member whose value lies in that range is yielded.
            // IsXoverBox lists the same 32 names explicitly, and the two agree only while those
            // members stay contiguous.
            for (int nIndex = Convert.ToInt32(BOXTYPE.CMB_XOVER1); nIndex <= Convert.ToInt32(BOXTYPE.CMB_XOVER32); nIndex++)
            {
                yield return (BOXTYPE)nIndex;
            }
        }

        /// <summary>
        /// レベル計算部列挙
        /// </summary>
        /// <returns>レベル計算部</returns>
        public static IEnumerable<LEVELAREA> LEVELAREAEnumeration()
        {
            // Eleven areas in signal order; ConsoleMonitorBus and None are left out, matching the
            // entries in the LEVELAREA label table.
            yield return LEVELAREA.AudioInput;
            yield return LEVELAREA.COBRAInput;
            yield return LEVELAREA.AudioBusPreFader;
            yield return LEVELAREA.AudioBusPostFader;
            yield return LEVELAREA.ExtInBusPreFader;
            yield return LEVELAREA.ExtInBusPostFader;
            yield return LEVELAREA.CobraNetBusPreFader;
            yield return LEVELAREA.CobraNetBusPostFader;
            yield return LEVELAREA.AudioOutput;
            yield return LEVELAREA.COBRAOutput;
            yield return LEVELAREA.TotalGain;
        }

        /// <summary>
        /// Input・Output端子領域列挙（スロット7・8）
        /// </summary>
        /// <returns>チャンネル領域</returns>
        public static IEnumerable<CONTACTAREA> CONTACTAREAEnumeration()
        {
            // Input and output areas for the two control slots, Slot7 before Slot8 within each
            // direction.
            yield return CONTACTAREA.Input_Slot7;
            yield return CONTACTAREA.Input_Slot8;
            yield return CONTACTAREA.Output_Slot7;
            yield return CONTACTAREA.Output_Slot8;
        }

        /// <summary>
        /// ユニットのリモート接続先を列挙
        /// </summary>
        /// <param name="nUnitID">ユニットID</param>
        /// <returns>接続先</returns>
        public static IEnumerable<UnitConnectionTarget> ConnectTargetEnumeration(UnitIDType nUnitID)
        {
            // Unit ID1 lists every other unit DataStatic reports as existing, while any other unit
            // lists only ID1 when it exists, so units other than ID1 never list one another. Being
            // lazy, the DataStatic checks run during enumeration, not at the call.
            if(nUnitID == UnitIDType.ID1)
            {
                if (DataStatic.IsExistingUnitID(UnitIDType.ID2))
                { 
                    yield return UnitConnectionTarget.SP_ID2;
                }
                if (DataStatic.IsExistingUnitID(UnitIDType.ID3))
                {
                    yield return UnitConnectionTarget.SP_ID3;
                }
                if (DataStatic.IsExistingUnitID(UnitIDType.ID4))
                {
                    yield return UnitConnectionTarget.SP_ID4;
                }
            }
            else if(DataStatic.IsExistingUnitID(UnitIDType.ID1))
            {
                yield return UnitConnectionTarget.SP_ID1;
            }

            // Console targets are added for every unit alike; each console ID is checked
            // independently, so gaps such as ID1 and ID3 without ID2 come through as they are.
            if(DataStatic.IsEnableConsoleID(ConsoleIDType.ID1))
            {
                yield return UnitConnectionTarget.C_ID1;
            }
            if (DataStatic.IsEnableConsoleID(ConsoleIDType.ID2))
            {
                yield return UnitConnectionTarget.C_ID2;
            }
            if (DataStatic.IsEnableConsoleID(ConsoleIDType.ID3))
            {
                yield return UnitConnectionTarget.C_ID3;
            }
            if (DataStatic.IsEnableConsoleID(ConsoleIDType.ID4))
            {
                yield return UnitConnectionTarget.C_ID4;
            }
        }
        /// <summary>
        /// セキュリティ設定対象列挙
        /// </summary>
        /// <returns>セキュリティ設定対象</returns>
        public static IEnumerable<SecurityTarget> SecurityTargetEnumeration()
        {
            // Four fixed targets, then one preset per memory, 32 in all, matching M_MAXMEMORY, for
            // 36 targets in total.
            yield return SecurityTarget.UnitConfig;
            yield return SecurityTarget.Name;
            yield return SecurityTarget.ChangeSafe;
            yield return SecurityTarget.Store;
            yield return SecurityTarget.Preset1;
            yield return SecurityTarget.Preset2;
            yield return SecurityTarget.Preset3;
            yield return SecurityTarget.Preset4;
            yield return SecurityTarget.Preset5;
            yield return SecurityTarget.Preset6;
            yield return SecurityTarget.Preset7;
            yield return SecurityTarget.Preset8;
            yield return SecurityTarget.Preset9;
            yield return SecurityTarget.Preset10;
            yield return SecurityTarget.Preset11;
            yield return SecurityTarget.Preset12;
            yield return SecurityTarget.Preset13;
            yield return SecurityTarget.Preset14;
            yield return SecurityTarget.Preset15;
            yield return SecurityTarget.Preset16;
            yield return SecurityTarget.Preset17;
            yield return SecurityTarget.Preset18;
            yield return SecurityTarget.Preset19;
            yield return SecurityTarget.Preset20;
            yield return SecurityTarget.Preset21;
            yield return SecurityTarget.Preset22;
            yield return SecurityTarget.Preset23;
            yield return SecurityTarget.Preset24;
            yield return SecurityTarget.Preset25;
            yield return SecurityTarget.Preset26;
            yield return SecurityTarget.Preset27;
            yield return SecurityTarget.Preset28;
            yield return SecurityTarget.Preset29;
            yield return SecurityTarget.Preset30;
            yield return SecurityTarget.Preset31;
            yield return SecurityTarget.Preset32;
        }
        #endregion

        /// <summary>
        /// チャンネル領域からチャンネル種別文字列取得
        /// </summary>
        /// <param name="nChArea">チャンネル領域</param>
        /// <returns>チャンネル種別文字列</returns>
        public static string GetChannelTypeString(CHAREA nChArea)
        {
            // 指定種別が未定義の場合は、string.Emptyを返す
            if (!m_tblNameLabel.ContainsKey(nChArea))
            {
                // Testing ContainsKey first keeps an unlisted area from reaching the indexer read
                // below, which would throw KeyNotFoundException.
                return string.Empty;
            }

            // マッピングテーブルからチャンネル種別文字列を返す
            return m_tblNameLabel[nChArea];
        }

        /// <summary>
        /// LEVELAREA種別からLEVELAREA種別文字列取得
        /// </summary>
        /// <param name="nLevelArea">LEVELAREA種別</param>
        /// <returns>LEVELAREA種別文字列</returns>
        public static string GetLEVELAREAString(LEVELAREA nLevelArea)
        {
            // 指定種別が未定義の場合は、string.Emptyを返す
            if (!m_tblLevelAreaNameLabel.ContainsKey(nLevelArea))
            {
                // Same guard as GetChannelTypeString: ConsoleMonitorBus and None have no label and
                // return string.Empty instead of throwing.
                return string.Empty;
            }

            // マッピングテーブルからLEVELAREA種別文字列を返す
            return m_tblLevelAreaNameLabel[nLevelArea];
        }

        /// <summary>
        /// CH種別の最大チャンネル取得
        /// </summary>
        /// <param name="nChArea">CH種別</param>
        /// <returns>最大チャンネル数</returns>
        public static int GetMaxChannel(CHAREA nChArea)
        {
            switch (nChArea)
            {
                case CHAREA.Input:
                    // Input returns 34, not M_MAXINPUTNUM (50); the larger M_ constants are not
                    // used by this lookup.
                    return M_INPUT;
                case CHAREA.Output:
                    return M_OUTPUT;
                case CHAREA.COBRAInput:
                case CHAREA.COBRAOutput:
                case CHAREA.CobraBus:
                case CHAREA.CobraSubIn:
                    // All four CobraNet areas, including CobraSubIn, share the same 16-channel
                    // count.
                    return M_COBRACH;
                case CHAREA.AudioBus:
                    return M_AUDIOBUS;
                case CHAREA.ExtInBus:
                    return M_EXTIN;
                case CHAREA.MonitorInput:
                case CHAREA.MonitorOutput:
                    return M_MONITOR;
                case CHAREA.MonitorBus:
                    // MonitorBus is fixed at two channels, so MaxChannelEnumeration yields just 1
                    // and 2 for it.
                    return 2;
                default:
                    // None and any other unlisted area report 0, which makes MaxChannelEnumeration
                    // yield nothing for them.
                    return 0;
            }
        }

        /// <summary>
        /// 指定チャンネルとペアになっているチャンネル番号を返す
        /// </summary>
        /// <param name="nSrcChannel">指定チャンネル</param>
        /// <returns>ペアチャンネル番号</returns>
        public static int GetStereoPairChannelNo(int nSrcChannel)
        {
            // Channels pair as 1-2, 3-4 and so on: 3 gives 4 and 4 gives 3. C# remainder keeps the
            // sign, so a negative odd channel such as -1 has remainder -1, takes the else branch
            // and gives -2; 0 gives -1.
            if (nSrcChannel % 2 == 1)
            {
                return nSrcChannel + 1;
            }
            else
            {
                return nSrcChannel - 1;
            }
        }

        /// <summary>
        /// レベル計算部からチャンネル領域を取得
        /// </summary>
        /// <param name="nLevelArea">レベル計算部</param>
        /// <returns>チャンネル領域</returns>
        public static CHAREA GetRelationChArea(LEVELAREA nLevelArea)
        {
            // Starting as None means unlisted areas, including None itself, come back as None.
            CHAREA nChArea = CHAREA.None;

            switch (nLevelArea)
            {
                case LEVELAREA.AudioInput:
                    nChArea = CHAREA.Input;
                    break;
                case LEVELAREA.COBRAInput:
                    nChArea = CHAREA.COBRAInput;
                    break;
                case LEVELAREA.AudioBusPreFader:
                case LEVELAREA.AudioBusPostFader:
                    nChArea = CHAREA.AudioBus;
                    break;
                case LEVELAREA.ExtInBusPreFader:
                case LEVELAREA.ExtInBusPostFader:
                    nChArea = CHAREA.ExtInBus;
                    break;
                case LEVELAREA.CobraNetBusPreFader:
                case LEVELAREA.CobraNetBusPostFader:
                    nChArea = CHAREA.CobraBus;
                    break;
                case LEVELAREA.AudioOutput:
                case LEVELAREA.TotalGain:
                    // AudioOutput and TotalGain both map back to Output; the reverse lookups need
                    // the bPost, meter-box or LMPOS argument to tell these two apart.
                    nChArea = CHAREA.Output;
                    break;
                case LEVELAREA.COBRAOutput:
                    nChArea = CHAREA.COBRAOutput;
                    break;
                case LEVELAREA.ConsoleMonitorBus:
                    nChArea = CHAREA.MonitorBus;
                    break;
            }

            // ConsoleMonitorBus maps to MonitorBus here, so this is the one direction that
            // recognises the monitor bus; areas with no case fall through and return the initial
            // None.
            return nChArea;
        }

        /// <summary>
        /// チャンネル領域からレベル計算部を取得
        /// </summary>
        /// <param name="nChArea">チャンネル領域</param>
        /// <param name="bPost">フェーダ後フラグ</param>
        /// <returns>レベル計算部</returns>
        public static LEVELAREA GetRelationLevelArea(CHAREA nChArea, bool bPost)
        {
            // Starts as None, so MonitorInput, MonitorOutput, CobraSubIn and None yield
            // LEVELAREA.None.
            LEVELAREA nLevelArea = LEVELAREA.None;

            switch (nChArea)
            {
                // Input areas have a single metering point and ignore bPost.
                case CHAREA.Input:
                    nLevelArea = LEVELAREA.AudioInput;
                    break;
                case CHAREA.COBRAInput:
                    nLevelArea = LEVELAREA.COBRAInput;
                    break;
                case CHAREA.AudioBus:
                    // Buses and Output have two metering points and bPost picks between them; for
                    // Output the post choice is TotalGain, not AudioOutput.
                    if (!bPost)
                    {
                        nLevelArea = LEVELAREA.AudioBusPreFader;
                    }
                    else
                    {
                        nLevelArea = LEVELAREA.AudioBusPostFader;
                    }
                    break;
                case CHAREA.ExtInBus:
                    if (!bPost)
                    {
                        nLevelArea = LEVELAREA.ExtInBusPreFader;
                    }
                    else
                    {
                        nLevelArea = LEVELAREA.ExtInBusPostFader;
                    }
                    break;
                case CHAREA.CobraBus:
                    if (!bPost)
                    {
                        nLevelArea = LEVELAREA.CobraNetBusPreFader;
                    }
                    else
                    {
                        nLevelArea = LEVELAREA.CobraNetBusPostFader;
                    }
                    break;
                case CHAREA.Output:
                    if (!bPost)
                    {
                        nLevelArea = LEVELAREA.AudioOutput;
                    }
                    else
                    {
                        nLevelArea = LEVELAREA.TotalGain;
                    }
                    break;
                case CHAREA.COBRAOutput:
                    // COBRAOutput has only one metering point and ignores bPost, unlike Output.
                    nLevelArea = LEVELAREA.COBRAOutput;
                    break;
                case CHAREA.MonitorBus:
                    nLevelArea = LEVELAREA.ConsoleMonitorBus;
                    break;
            }

            return nLevelArea;
        }

        /// <summary>
        /// チャンネル領域からレベル計算部を取得
        /// </summary>
        /// <param name="nChArea">チャンネル領域</param>
        /// <param name="nMeterBoxType">メータボックス種別</param>
        /// <returns>レベル計算部</returns>
        public static LEVELAREA GetRelationLevelArea(CHAREA nChArea, BOXTYPE nMeterBoxType)
        {
            // Meter-box overload: it has no MonitorBus case, so that area yields None here, unlike
            // the bool and LMPOS overloads.
            LEVELAREA nLevelArea = LEVELAREA.None;

            switch (nChArea)
            {
                case CHAREA.Input:
                    nLevelArea = LEVELAREA.AudioInput;
                    break;
                case CHAREA.COBRAInput:
                    nLevelArea = LEVELAREA.COBRAInput;
                    break;
                case CHAREA.AudioBus:
                    // Only BUS_PFMETER selects pre-fader; every other box type, including NONE,
                    // selects the post-fader area.
                    if (nMeterBoxType == BOXTYPE.BUS_PFMETER)
                    {
                        nLevelArea = LEVELAREA.AudioBusPreFader;
                    }
                    else
                    {
                        nLevelArea = LEVELAREA.AudioBusPostFader;
                    }
                    break;
                case CHAREA.ExtInBus:
                    if (nMeterBoxType == BOXTYPE.BUS_PFMETER)
                    {
                        nLevelArea = LEVELAREA.ExtInBusPreFader;
                    }
                    else
                    {
                        nLevelArea = LEVELAREA.ExtInBusPostFader;
                    }
                    break;
                case CHAREA.CobraBus:
                    if (nMeterBoxType == BOXTYPE.BUS_PFMETER)
                    {
                        nLevelArea = LEVELAREA.CobraNetBusPreFader;
                    }
                    else
                    {
                        nLevelArea = LEVELAREA.CobraNetBusPostFader;
                    }
                    break;
                case CHAREA.Output:
                    // For Output, OUT_METER selects AudioOutput and any other box type, such as
                    // TG_METER or NONE, selects TotalGain.
                    if (nMeterBoxType == BOXTYPE.OUT_METER)
                    {
                        nLevelArea = LEVELAREA.AudioOutput;
                    }
                    else
                    {
                        nLevelArea = LEVELAREA.TotalGain;
                    }
                    break;
                case CHAREA.COBRAOutput:
                    nLevelArea = LEVELAREA.COBRAOutput;
                    break;
            }

            return nLevelArea;
        }

        /// <summary>
        /// チャンネル領域からレベル計算部を取得
        /// </summary>
        /// <param name="nChArea">チャンネル領域</param>
        /// <param name="nLMPOS">LMPOS値</param>
        /// <returns>レベル計算部</returns>
        public static LEVELAREA GetRelationLevelArea(CHAREA nChArea, LMPOS nLMPOS)
        {
            // Result stays None unless an area and LMPOS pair below matches.
            LEVELAREA nLevelArea = LEVELAREA.None;

            switch (nChArea)
            {
                case CHAREA.Input:
                    nLevelArea = LEVELAREA.AudioInput;
                    break;
                case CHAREA.COBRAInput:
                    nLevelArea = LEVELAREA.COBRAInput;
                    break;
                case CHAREA.AudioBus:
                    // Here an LMPOS the area does not support, such as TGL on a bus, leaves the
                    // result None; GetLevelArea returns TotalGain for the same input.
                    if (nLMPOS == LMPOS.PFL)
                    {
                        nLevelArea = LEVELAREA.AudioBusPreFader;
                    }
                    else if (nLMPOS == LMPOS.AFL)
                    {
                        nLevelArea = LEVELAREA.AudioBusPostFader;
                    }
                    break;
                case CHAREA.ExtInBus:
                    if (nLMPOS == LMPOS.PFL)
                    {
                        nLevelArea = LEVELAREA.ExtInBusPreFader;
                    }
                    else if (nLMPOS == LMPOS.AFL)
                    {
                        nLevelArea = LEVELAREA.ExtInBusPostFader;
                    }
                    break;
                case CHAREA.CobraBus:
                    if (nLMPOS == LMPOS.PFL)
                    {
                        nLevelArea = LEVELAREA.CobraNetBusPreFader;
                    }
                    else if (nLMPOS == LMPOS.AFL)
                    {
                        nLevelArea = LEVELAREA.CobraNetBusPostFader;
                    }
                    break;
                case CHAREA.Output:
                    // On Output, AFL selects AudioOutput and TGL selects TotalGain; PFL leaves
                    // None, consistent with IsEnableLMPos rejecting it.
                    if (nLMPOS == LMPOS.AFL)
                    {
                        nLevelArea = LEVELAREA.AudioOutput;
                    }
                    else if (nLMPOS == LMPOS.TGL)
                    {
                        nLevelArea = LEVELAREA.TotalGain;
                    }
                    break;
                case CHAREA.COBRAOutput:
                    // COBRAOutput ignores the LMPOS and gives COBRAOutput even for PFL or TGL,
                    // which IsEnableLMPos reports as not settable.
                    nLevelArea = LEVELAREA.COBRAOutput;
                    break;
                case CHAREA.MonitorBus:
                    nLevelArea = LEVELAREA.ConsoleMonitorBus;
                    break;
            }

            return nLevelArea;
        }

        /// <summary>
        /// レベル計算部からLMPOS値を取得
        /// </summary>
        /// <param name="nLevelArea">レベル計算部</param>
        /// <returns>LMPOS値</returns>
        public static LMPOS GetLMPos(LEVELAREA nLevelArea)
        {
            // TGL is the starting value, so TotalGain, ConsoleMonitorBus and None all report TGL.
            // Round trip: GetLMPos(AudioOutput) is AFL, and GetRelationLevelArea(Output, AFL)
            // gives AudioOutput back.
            LMPOS nLMPOS = LMPOS.TGL;

            switch (nLevelArea)
            {
                case LEVELAREA.AudioInput:
                case LEVELAREA.COBRAInput:
                case LEVELAREA.AudioBusPreFader:
                case LEVELAREA.ExtInBusPreFader:
                case LEVELAREA.CobraNetBusPreFader:
                    nLMPOS = LMPOS.PFL;
                    break;
                case LEVELAREA.AudioOutput:
                case LEVELAREA.COBRAOutput:
                case LEVELAREA.AudioBusPostFader:
                case LEVELAREA.ExtInBusPostFader:
                case LEVELAREA.CobraNetBusPostFader:
                    nLMPOS = LMPOS.AFL;
                    break;

            }
            return nLMPOS;
        }

        /// <summary>
        /// LMPOS種別からレベル計算部を取得
        /// </summary>
        /// <param name="nChArea">CH種別</param>
        /// <param name="nLMPos">LMPOS値</param>
        /// <returns>レベル計算部</returns>
        public static LEVELAREA GetLevelArea(CHAREA nChArea, LMPOS nLMPos)
        {
            // Any pair not matched below, such as Input with AFL or Output with PFL, falls through
            // to TotalGain rather than None, unlike the LMPOS overload of GetRelationLevelArea.
            switch (nLMPos)
            {
                case LMPOS.PFL:
                    switch (nChArea)
                    {
                        case CHAREA.Input:
                            return LEVELAREA.AudioInput;
                        case CHAREA.COBRAInput:
                            return LEVELAREA.COBRAInput;
                        case CHAREA.AudioBus:
                            return LEVELAREA.AudioBusPreFader;
                        case CHAREA.ExtInBus:
                            return LEVELAREA.ExtInBusPreFader;
                        case CHAREA.CobraBus:
                            return LEVELAREA.CobraNetBusPreFader;
                    }
                    break;
                case LMPOS.AFL:
                    switch (nChArea)
                    {
                        case CHAREA.Output:
                            return LEVELAREA.AudioOutput;
                        case CHAREA.COBRAOutput:
                            return LEVELAREA.COBRAOutput;
                        case CHAREA.AudioBus:
                            return LEVELAREA.AudioBusPostFader;
                        case CHAREA.ExtInBus:
                            return LEVELAREA.ExtInBusPostFader;
                        case CHAREA.CobraBus:
                            return LEVELAREA.CobraNetBusPostFader;
                    }
                    break;
            }

            // Output with TGL also lands here, because the TGL case has no inner switch, and gets
            // TotalGain; so does every unmatched pair.
            return LEVELAREA.TotalGain;
        }

        /// <summary>
        /// LMPOS種別が設定可能かを返す
        /// </summary>
        /// <param name="nChArea">CH種別</param>
        /// <param name="nLMPos">LMPOS値</param>
        /// <returns>true: 設定可能,false: 設定不可 </returns>
        public static bool IsEnableLMPos(CHAREA nChArea, LMPOS nLMPos)
        {
            // Allowed metering points per area: inputs allow PFL only, buses PFL and AFL, Output
            // AFL and TGL, COBRAOutput AFL only. Monitor areas, CobraSubIn, None and any LMPOS
            // value not listed in an inner switch fall through to the final false.
            switch (nChArea)
            {
                case CHAREA.Input:
                case CHAREA.COBRAInput:
                    switch (nLMPos)
                    {
                        case LMPOS.PFL:
                            return true;
                        case LMPOS.AFL:
                        case LMPOS.TGL:
                            return false;
                    }
                    break;
                case CHAREA.AudioBus:
                case CHAREA.ExtInBus:
                case CHAREA.CobraBus:
                    switch (nLMPos)
                    {
                        case LMPOS.PFL:
                        case LMPOS.AFL:
                            return true;
                        case LMPOS.TGL:
                            return false;
                    }
                    break;
                case CHAREA.Output:
                    switch (nLMPos)
                    {
                        case LMPOS.PFL:
                            return false;
                        case LMPOS.AFL:
                        case LMPOS.TGL:
                            return true;
                    }
                    break;
                case CHAREA.COBRAOutput:
                    switch (nLMPos)
                    {
                        case LMPOS.PFL:
                            return false;
                        case LMPOS.AFL:
                            return true;
                        case LMPOS.TGL:
                            return false;
                    }
                    break;
            }

            // Reached by every unlisted area and by any LMPOS value not covered by an inner
            // switch.
            return false;
        }

        /// <summary>
        /// フロー形式から各ボックスボタンの最大の順番を返す
        /// </summary>
        /// <param name="nFlowType">フロー種別</param>
        /// <returns>最大の順番</returns>
        public static int GetBoxButtonOrderMax(FlowPanelType nFlowType)
        {
            // Each count is the highest order from GetBoxButtonOrder plus one: input orders 0 to 6
            // give 7, bus 0 to 5 give 6, output 0 to 7 give 8. Matrix panels and other values
            // return 0.
            switch (nFlowType)
            {
                case FlowPanelType.Input:
                    return M_BOXNUM_INPUT;
                case FlowPanelType.Bus:
                    return M_BOXNUM_BUS;
                case FlowPanelType.Output:
                    return M_BOXNUM_OUTPUT;
            }

            return 0;
        }

        /// <summary>
        /// 各ボックスボタンの順番を返す
        /// </summary>
        /// <param name="nType">ボックスボタン種別</param>
        /// <returns>順番</returns>
        public static int GetBoxButtonOrder(BOXTYPE nType)
        {
            switch (nType)
            {
                case BOXTYPE.IN_CONNECTOR:
                    // Input chain order: connector 0, trim 1, filter 2, compressor 3, automix 4,
                    // meter 5, fader 6. Changing a value here also moves what GetMeterBoxType
                    // recognises.
                    return 0;
                case BOXTYPE.IN_TRIM:
                    return 1;
                case BOXTYPE.IN_FILTER:
                    return 2;
                case BOXTYPE.IN_COMP:
                    return 3;
                case BOXTYPE.IN_AUTOMIX:
                    return 4;
                case BOXTYPE.IN_METER:
                    return 5;
                case BOXTYPE.IN_FADER:
                    return 6;

                // Bus chain order: delay 0, sub-in mix 1, FBS 2, pre-fader meter 3, fader 4,
                // post-fader meter 5.
                case BOXTYPE.BUS_DELAY:
                    return 0;
                case BOXTYPE.BUS_SUBINMIX:
                    return 1;
                case BOXTYPE.BUS_FBS:
                    return 2;
                case BOXTYPE.BUS_PFMETER:
                    return 3;
                case BOXTYPE.BUS_FADER:
                    return 4;
                case BOXTYPE.BUS_AFMETER:
                    return 5;

                // Output chain: fader 0, meter 1, crossover 2, filters 3, compressor 4, delay 5,
                // mute 6, total-gain meter 7. Order 3 is shared by all filter variants and order 2
                // by every crossover box, so an order alone cannot identify one box type.
                case BOXTYPE.OUT_FADER:
                    return 0;
                case BOXTYPE.OUT_METER:
                    return 1;
                case BOXTYPE.NCM_FILTER:
                    return 3;
                case BOXTYPE.NCM_PREFILTER:
                    return 3;
                case BOXTYPE.NCM_POSTFILTER:
                    return 3;
                case BOXTYPE.OUT_COMP:
                    return 4;
                case BOXTYPE.NCM_DELAY:
                    return 5;
                case BOXTYPE.CMB_FILTER:
                    return 3;
                case BOXTYPE.CMB_PREFILTER:
                    return 3;
                case BOXTYPE.CMB_POSTFILTER:
                    return 3;
                case BOXTYPE.CMB_XOVER1:
                    return 2;
                case BOXTYPE.CMB_XOVER2:
                    return 2;
                case BOXTYPE.CMB_XOVER3:
                    return 2;
                case BOXTYPE.CMB_XOVER4:
                    return 2;
                case BOXTYPE.CMB_XOVER5:
                    return 2;
                case BOXTYPE.CMB_XOVER6:
                    return 2;
                case BOXTYPE.CMB_XOVER7:
                    return 2;
                case BOXTYPE.CMB_XOVER8:
                    return 2;
                case BOXTYPE.CMB_XOVER9:
                    return 2;
                case BOXTYPE.CMB_XOVER10:
                    return 2;
                case BOXTYPE.CMB_XOVER11:
                    return 2;
                case BOXTYPE.CMB_XOVER12:
                    return 2;
                case BOXTYPE.CMB_XOVER13:
                    return 2;
                case BOXTYPE.CMB_XOVER14:
                    return 2;
                case BOXTYPE.CMB_XOVER15:
                    return 2;
                case BOXTYPE.CMB_XOVER16:
                    return 2;
                case BOXTYPE.CMB_XOVER17:
                    return 2;
                case BOXTYPE.CMB_XOVER18:
                    return 2;
                case BOXTYPE.CMB_XOVER19:
                    return 2;
                case BOXTYPE.CMB_XOVER20:
                    return 2;
                case BOXTYPE.CMB_XOVER21:
                    return 2;
                case BOXTYPE.CMB_XOVER22:
                    return 2;
                case BOXTYPE.CMB_XOVER23:
                    return 2;
                case BOXTYPE.CMB_XOVER24:
                    return 2;
                case BOXTYPE.CMB_XOVER25:
                    return 2;
                case BOXTYPE.CMB_XOVER26:
                    return 2;
                case BOXTYPE.CMB_XOVER27:
                    return 2;
                case BOXTYPE.CMB_XOVER28:
                    return 2;
                case BOXTYPE.CMB_XOVER29:
                    return 2;
                case BOXTYPE.CMB_XOVER30:
                    return 2;
                case BOXTYPE.CMB_XOVER31:
                    return 2;
                case BOXTYPE.CMB_XOVER32:
                    return 2;
                case BOXTYPE.OUT_MUTE:
                    return 6;
                case BOXTYPE.TG_METER:
                    return 7;
                // Unlisted types, NONE included, get 0, the same slot as IN_CONNECTOR, BUS_DELAY
                // and OUT_FADER; no meter uses order 0, so GetMeterBoxType never matches through
                // this default.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Meterボックスの種別を返す
        /// </summary>
        /// <param name="nChArea">CH種別</param>
        /// <param name="nOrder">順番</param>
        /// <returns>Meterボックス種別</returns>
        public static BOXTYPE GetMeterBoxType(CHAREA nChArea, int nOrder)
        {
            // Because it compares against GetBoxButtonOrder, order changes carry over here.
            // Examples: AudioBus with order 3 gives BUS_PFMETER, with 5 gives BUS_AFMETER; Output
            // with 1 gives OUT_METER, with 7 gives TG_METER.
            switch (nChArea)
            {
                case CHAREA.Input:
                case CHAREA.COBRAInput:
                    if (nOrder == GetBoxButtonOrder(BOXTYPE.IN_METER))
                    {
                        return BOXTYPE.IN_METER;
                    }
                    break;
                case CHAREA.AudioBus:
                case CHAREA.ExtInBus:
                case CHAREA.CobraBus:
                    if (nOrder == GetBoxButtonOrder(BOXTYPE.BUS_PFMETER))
                    {
                        return BOXTYPE.BUS_PFMETER;
                    }
                    if (nOrder == GetBoxButtonOrder(BOXTYPE.BUS_AFMETER))
                    {
                        return BOXTYPE.BUS_AFMETER;
                    }
                    break;
                case CHAREA.Output:
                case CHAREA.COBRAOutput:
                    if (nOrder == GetBoxButtonOrder(BOXTYPE.OUT_METER))
                    {
                        return BOXTYPE.OUT_METER;
                    }
                    if (nOrder == GetBoxButtonOrder(BOXTYPE.TG_METER))
                    {
                        return BOXTYPE.TG_METER;
                    }
                    break;
            }

            // Orders that are not a meter position for the area, and all areas outside the seven
            // listed, give NONE.
            return BOXTYPE.NONE;
        }

        /// <summary>
        /// 各ボックスボタンのDataFormatを返す
        /// </summary>
        /// <param name="nType">ボックスボタン種別</param>
        /// <returns>DataFormat</returns>
        public static string GetBoxButtonDataFormats(BOXTYPE nType)
        {
            // Starts as null so meter boxes, NONE and other types without a case keep no format.
            string sDataFormat = null;

            switch (nType)
            {
                case BOXTYPE.IN_CONNECTOR:
                    sDataFormat = "MELDARIA.AudioModuleCtrl.Logic.AudioModuleObj";
                    break;
                case BOXTYPE.IN_TRIM:
                    sDataFormat = "MELDARIA.FaderCtrl.Logic.TrimObj";
                    break;
                case BOXTYPE.IN_FILTER:
                case BOXTYPE.NCM_FILTER:
                case BOXTYPE.CMB_FILTER:
                    sDataFormat = "MELDARIA.EQCtrl.Logic.EQChnlObj";
                    break;
                case BOXTYPE.IN_COMP:
                case BOXTYPE.OUT_COMP:
                    sDataFormat = "MELDARIA.DynamicsCtrl.Logic.CompLevelerObj";
                    break;
                case BOXTYPE.IN_AUTOMIX:
                    sDataFormat = "MELDARIA.DynamicsCtrl.Logic.AutomixObj";
                    break;
                case BOXTYPE.IN_FADER:
                case BOXTYPE.BUS_FADER:
                case BOXTYPE.OUT_FADER:
                    sDataFormat = "MELDARIA.FaderCtrl.Logic.FaderObj";
                    break;
                case BOXTYPE.BUS_DELAY:
                case BOXTYPE.NCM_DELAY:
                    sDataFormat = "MELDARIA.DelayCtrl.Logic.DelayObj";
                    break;
                case BOXTYPE.BUS_SUBINMIX:
                    sDataFormat = "MELDARIA.FaderCtrl.Logic.SubInFaderObj";
                    break;
                case BOXTYPE.BUS_FBS:
                    sDataFormat = "MELDARIA.FBSCtrl.Logic.FBSModeObj";
                    break;
                case BOXTYPE.OUT_MUTE:
                    sDataFormat = "MELDARIA.FaderCtrl.Logic.MuteObj";
                    break;
            }

            // Checked after the switch so all 32 crossover types share one format name without a
            // case each; none of them has a switch case, so this never replaces another
            // assignment.
            if (IsXoverBox(nType))
            {
                sDataFormat = "MELDARIA.EQCtrl.Logic.XoverChnlObj";
            }

            // The null check is needed because string concatenation treats null as empty: without
            // it a type with no format would return just the version digits, such as "11".
            if (sDataFormat == null)
            {
                return null;
            }
            else
            {
                // The file version is appended to the type name, so drag data written under one
                // FileVersion will not match a format string built under another. For example,
                // FaderObj with version 11 gives "MELDARIA.FaderCtrl.Logic.FaderObj11".
                return sDataFormat + FileVersion.ToString();
            }
        }

        /// <summary>
        /// クロスオーバボックスかを返す
        /// </summary>
        /// <param name="nBoxType">ボックスボタン種別</param>
        /// <returns>true: クロスオーバボックス, 
        ///          false: それ以外のボックス</returns>
        public static bool IsXoverBox(BOXTYPE nBoxType)
        {
            // Lists by name the same 32 members that XoverBoxEnumeration covers by numeric range.
            switch (nBoxType)
            {
                case BOXTYPE.CMB_XOVER1:
                case BOXTYPE.CMB_XOVER2:
                case BOXTYPE.CMB_XOVER3:
                case BOXTYPE.CMB_XOVER4:
                case BOXTYPE.CMB_XOVER5:
                case BOXTYPE.CMB_XOVER6:
                case BOXTYPE.CMB_XOVER7:
                case BOXTYPE.CMB_XOVER8:
                case BOXTYPE.CMB_XOVER9:
                case BOXTYPE.CMB_XOVER10:
                case BOXTYPE.CMB_XOVER11:
                case BOXTYPE.CMB_XOVER12:
                case BOXTYPE.CMB_XOVER13:
                case BOXTYPE.CMB_XOVER14:
                case BOXTYPE.CMB_XOVER15:
                case BOXTYPE.CMB_XOVER16:
                case BOXTYPE.CMB_XOVER17:
                case BOXTYPE.CMB_XOVER18:
                case BOXTYPE.CMB_XOVER19:
                case BOXTYPE.CMB_XOVER20:
                case BOXTYPE.CMB_XOVER21:
                case BOXTYPE.CMB_XOVER22:
                case BOXTYPE.CMB_XOVER23:
                case BOXTYPE.CMB_XOVER24:
                case BOXTYPE.CMB_XOVER25:
                case BOXTYPE.CMB_XOVER26:
                case BOXTYPE.CMB_XOVER27:
                case BOXTYPE.CMB_XOVER28:
                case BOXTYPE.CMB_XOVER29:
                case BOXTYPE.CMB_XOVER30:
                case BOXTYPE.CMB_XOVER31:
                case BOXTYPE.CMB_XOVER32:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// チャンネル領域からフェーダのContentsType値を返す
        /// </summary>
        /// <param name="nChArea">チャンネル領域</param>
        /// <returns>ContentsType</returns>
        public static ContentsType GetFaderContentsType(CHAREA nChArea)
        {
            // Monitor areas, CobraSubIn and None fall back to FaderAudioIn rather than signalling
            // an error.
            switch (nChArea)
            {
                case CHAREA.Input:
                    return ContentsType.FaderAudioIn;
                case CHAREA.Output:
                    return ContentsType.FaderAudioOut;
                case CHAREA.COBRAInput:
                    return ContentsType.FaderCobraNetIn;
                case CHAREA.COBRAOutput:
                    return ContentsType.FaderCobraNetOut;
                case CHAREA.AudioBus:
                    return ContentsType.FaderAudioBus;
                case CHAREA.ExtInBus:
                    return ContentsType.FaderExtIn;
                case CHAREA.CobraBus:
                    return ContentsType.FaderCobraNetBus;
                default:
                    return ContentsType.FaderAudioIn;
            }
        }

        /// <summary>
        /// チャンネル領域からMuteのContentsType値を返す
        /// </summary>
        /// <param name="nChArea">チャンネル領域</param>
        /// <returns>ContentsType</returns>
        public static ContentsType GetMuteContentsType(CHAREA nChArea)
        {
            // Only the two output areas have mute types; any other area gets MuteAudioOut.
            switch (nChArea)
            {
                case CHAREA.Output:
                    return ContentsType.MuteAudioOut;
                case CHAREA.COBRAOutput:
                    return ContentsType.MuteCobraNetOut;
                default:
                    return ContentsType.MuteAudioOut;
            }
        }

        /// <summary>
        /// ボックス種別からメータのContentsType値を返す
        /// </summary>
        /// <param name="nChArea">チャンネル領域</param>
        /// <param name="boxtype">ボックス種別</param>
        /// <returns>ContentsType</returns>
        public static ContentsType GetMeterContentsType(CHAREA nChArea, BOXTYPE boxtype)
        {
            // Chooses by box type first, then by area; each branch uses an else fallback, so an
            // area that does not belong to the meter still gets a ContentsType.
            switch (boxtype)
            {
                case BOXTYPE.IN_METER:
                    if (nChArea == CHAREA.Input)
                    {
                        return ContentsType.AudioInput;
                    }
                    else
                    {
                        // Any area other than Input takes this branch, not only COBRAInput.
                        return ContentsType.COBRAInput;
                    }
                case BOXTYPE.BUS_PFMETER:
                    if (nChArea == CHAREA.AudioBus)
                    {
                        return ContentsType.AudioBusPreFader;
                    }
                    else if (nChArea == CHAREA.CobraBus)
                    {
                        return ContentsType.CobraNetBusPreFader;
                    }
                    else
                    {
                        // ExtInBus and any other area that is neither AudioBus nor CobraBus end up
                        // with the ExtIn type.
                        return ContentsType.ExtInBusPreFader;
                    }
                case BOXTYPE.BUS_AFMETER:
                    if (nChArea == CHAREA.AudioBus)
                    {
                        return ContentsType.AudioBusPostFader;
                    }
                    else if (nChArea == CHAREA.CobraBus)
                    {
                        return ContentsType.CobraNetBusPostFader;
                    }
                    else
                    {
                        return ContentsType.ExtInBusPostFader;
                    }
                case BOXTYPE.OUT_METER:
                    if (nChArea == CHAREA.Output)
                    {
                        return ContentsType.AudioOutput;
                    }
                    else
                    {
                        return ContentsType.COBRAOutput;
                    }
                case BOXTYPE.TG_METER:
                    // TG_METER ignores the area and always maps to TotalGain.
                    return ContentsType.TotalGain;
                default :
                    // Unlisted box types, NONE included, are handled like IN_METER.
                    if (nChArea == CHAREA.Input)
                    {
                        return ContentsType.AudioInput;
                    }
                    else
                    {
                        return ContentsType.COBRAInput;
                    }
            }
        }

        /// <summary>
        /// レベル計算部からメータのContentsType値を返す
        /// </summary>
        /// <param name="nLevelArea">レベル計算部</param>
        /// <returns>ContentsType</returns>
        public static ContentsType GetMeterContentsType(LEVELAREA nLevelArea)
        {
            // Same correspondence as the box-type overload but keyed by metering point;
            // ConsoleMonitorBus and None fall through to TotalGain.
            switch (nLevelArea)
            {
                case LEVELAREA.AudioInput:
                    return ContentsType.AudioInput;
                case LEVELAREA.COBRAInput:
                    return ContentsType.COBRAInput;
                case LEVELAREA.AudioBusPreFader:
                    return ContentsType.AudioBusPreFader;
                case LEVELAREA.AudioBusPostFader:
                    return ContentsType.AudioBusPostFader;
                case LEVELAREA.ExtInBusPreFader:
                    return ContentsType.ExtInBusPreFader;
                case LEVELAREA.ExtInBusPostFader:
                    return ContentsType.ExtInBusPostFader;
                case LEVELAREA.CobraNetBusPreFader:
                    return ContentsType.CobraNetBusPreFader;
                case LEVELAREA.CobraNetBusPostFader:
                    return ContentsType.CobraNetBusPostFader;
                case LEVELAREA.AudioOutput:
                    return ContentsType.AudioOutput;
                case LEVELAREA.COBRAOutput:
                    return ContentsType.COBRAOutput;
                default:
                    return ContentsType.TotalGain;
            }
        }

        /// <summary>
        /// CFSファンクションからラベル値を返す
        /// </summary>
        /// <param name="nFunc">CFSファンクション種別</param>
        /// <returns>ラベル文字列</returns>
        public static string GetCFSFunctionString(CFSFunction nFunc)
        {
            // 指定種別が未定義の場合は、string.Emptyを返す
            if (!m_tblCFSFunctionNameLabel.ContainsKey(nFunc))
            {
                // None maps to an empty label in the table, so it returns string.Empty through the
                // lookup, and unlisted values return it through this guard.
                return string.Empty;
            }

            // マッピングテーブルからラベル文字列を返す
            return m_tblCFSFunctionNameLabel[nFunc];
        }

        /// <summary>
        /// コンソールモジュール位置からコンソール位置を返す
        /// </summary>
        /// <param name="nModulePos">モジュール位置</param>
        /// <param name="nLayer">レイヤNo</param>
        /// <returns>コンソール位置</returns>
        public static int GetConsolePosition(int nModulePos, int nLayer)
        {
            // Layers are stacked in blocks of 20: module 5 on layer 3 gives 5 + 2 × 20 = 45. No
            // range check is made, so module 0 or layer 0 produce positions outside 1 to 80.
            return nModulePos + ((nLayer - 1) * DataConst.M_CONSOLEMODULENUM);
        }
        /// <summary>
        /// コンソール位置からモジュール位置を返す
        /// </summary>
        /// <param name="nPosition">コンソール位置</param>
        /// <returns>モジュール位置</returns>
        public static int GetConsoleModulePosition(int nPosition)
        {
            // Subtracting 1 first keeps multiples of 20 on the last module: 45 gives (44 % 20) + 1
            // = 5, and 40 gives 20 rather than 0.
            return ((nPosition - 1) % DataConst.M_CONSOLEMODULENUM) + 1;
        }
        /// <summary>
        /// コンソール位置からコンソールのレイヤ番号を返す
        /// </summary>
        /// <param name="nPosition">コンソール位置</param>
        /// <returns>レイヤ番号</returns>
        public static int GetConsoleLayerNo(int nPosition)
        {
            // Integer division of the zero-based position picks the block: 45 gives (44 / 20) + 1
            // = 3, and 40 gives 2. Together with the previous method this inverts
            // GetConsolePosition for positions 1 to 80.
            return ((nPosition - 1) / DataConst.M_CONSOLEMODULENUM) + 1;
        }
        /// <summary>
        /// モジュール位置からChNoを取得
        /// </summary>
        /// <param name="nModulePos">モジュール位置</param>
        /// <returns>ChNo</returns>
        public static int GetConsoleModuleNo(int nModulePos)
        {
            // Folds module positions onto 1 to 12 by wrapping: 5 stays 5, and encoder position 15
            // gives (14 % 12) + 1 = 3, so encoders 13 to 20 map to 1 to 8.
            return ((nModulePos - 1) % DataConst.M_CONSOLEFADERNUM) + 1;
        }
        /// <summary>
        /// モジュール位置がエンコーダか
        /// </summary>
        /// <param name="nModulePos">モジュール位置</param>
        /// <returns>true:エンコーダ, false: フェーダ</returns>
        public static bool IsConsoleEncoder(int nModulePos)
        {
            // Only 1 to 12 count as faders; 0, negatives and anything above 12, not just 13 to 20,
            // are reported as encoders.
            if (nModulePos >= 1 && nModulePos <= M_CONSOLEFADERNUM)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 文字列からver.xx.yy.zz形式のuint値に変換
        /// </summary>
        /// <param name="sVersion">文字列表現</param>
        /// <returns>バージョン値(uint)</returns>
        private static uint VersionConv(string sVersion)
        {
            // Empty entries are dropped, so "1..2" splits the same as "1.2".
            string[] sParts = sVersion.Split(new char[]{'.'}, StringSplitOptions.RemoveEmptyEntries);
            // Starts at zero so missing trailing parts leave their bytes zero.
            uint nValue = 0;
            // Only four parts are read; a fifth and any later part are ignored.
            for (int nIndex = 0; nIndex < 4; nIndex++)
            {
                if (nIndex < sParts.Length)
                {
                    nValue |= Convert.ToUInt32(sParts[nIndex]) << (8 * (4 - (nIndex + 1)));
                }
            }
            // A string with no numeric parts, such as ".", returns 0.
            return nValue;
        }
    }
}
