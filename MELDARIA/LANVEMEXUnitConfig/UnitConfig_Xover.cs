/*
 * Reads binary crossover template files and copies their settings into a unit's crossover
 * combinations. LoadTemplate walks the collection and parses the file of each combination flagged
 * as using a template. It applies the file's entries to consecutive combinations, starting at that
 * combination's channel. CheckTemplateSize parses a file only to compare its entry count. A file
 * holds a fixed header followed by four record tables; each record class reads its own fixed-size
 * slice from the shared BinaryReader, so construction order must match the file layout.
 * XoverTemplateEnt groups one entry's records and translates filter codes into filter kind, Q
 * index and alpha index values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.LANVEMEXCtrl;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEXUnitConfig
{
    /// <summary>
    /// クロスオーバーテンプレートを操作するクラス。
    /// </summary>
    public class XoverTemplate
    {
        /// <summary>
        /// テンプレートファイルのヘッダ。
        /// </summary>
        private const string g_szXoverTemplateHeader = "D901TmpX";	// テンプレートファイルのヘッダ
        /// <summary>
        /// テンプレートファイルの現在のバージョン。
        /// </summary>
        private const uint   g_dwXTVerCurrent = 0x00010000;	// 現在のテンプレートバージョン1.0
        /// <summary>
        /// テンプレートファイルの初期バージョン(コメント記入可能バージョン)。
        /// </summary>
        private const uint   g_dwXTVerUseComment = 0x00010000;	// コメント記入可能バージョン
        /// <summary>
        /// テンプレートファイルの初期バージョン(EQ after XOver対応)。
        /// </summary>
        private const uint   g_dwXTVerEnablePostEQ = 0x00010000;	// EQ after XOver対応版

        #region Template operate

        /// <summary>
        /// 指定されたテンプレートファイルが、クロスオーバーの合成数と一致しているかを調べます。
        /// </summary>
        /// <param name="nCombinationNum">クロスオーバーの合成数。</param>
        /// <param name="sTemplatePath">テンプレートファイルへのパス。</param>
        /// <returns>チェックが成功したら true 。</returns>
        public static bool CheckTemplateSize(int nCombinationNum, string sTemplatePath)
        {
            // The whole file is parsed, so a missing or malformed file throws instead of returning
            // false. The result is true only when the 16-bit entry count equals nCombinationNum.
            Dictionary<int, XoverTemplateEnt> dicXoverEnt = LoadFromTemplate(sTemplatePath);
            return (dicXoverEnt.Count == nCombinationNum);
        }

        /// <summary>
        /// クロスオーバーのテンプレートを読み込み、プログラム内に保持しているクロスオーバー設定情報へ反映させます。
        /// </summary>
        /// <param name="dicXoverCombination">ユニットのクロスオーバー設定情報。</param>
        public static void LoadTemplate(XoverCombinationCollection dicXoverCombination)
        {
            // Combinations not flagged are left alone. A flagged one also overwrites the
            // combinations after it, so a template applied later in the iteration can overwrite
            // settings an earlier one wrote.
            foreach (XoverCombination xoverCombination in dicXoverCombination.Values)
            {
                if (xoverCombination.UsingTemplate)
                {
                    LoadFromTemplate(xoverCombination.Channel, xoverCombination.TemplateFileName, dicXoverCombination);
                }
            }
        }

        /// <summary>
        /// 指定されたテンプレートファイルを読み込み、XoverTemplateEnt型の配列に戻り値として返します。
        /// </summary>
        /// <param name="sTemplatePath">テンプレートファイルのファイルパス。</param>
        /// <returns>テンプレートファイルから読み込んだ情報を格納した Dictionary 。各キーは 0 からの連番。</returns>
        private static Dictionary<int, XoverTemplateEnt> LoadFromTemplate(string sTemplatePath)
        {
            Dictionary<int, XoverTemplateEnt> dicXoverEnt = new Dictionary<int, XoverTemplateEnt>();
            try
            {
                // The file is opened read-only, and the using block closes it even when parsing
                // throws. BinaryReader reads multi-byte values in little-endian order.
                using (FileStream fstm = new FileStream(sTemplatePath, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader br = new BinaryReader(fstm);

                    // Templateファイルチェック
                    string strHeader = Encoding.ASCII.GetString(br.ReadBytes(g_szXoverTemplateHeader.Length));
                    // Encoding.ASCII yields one char per byte. If the file is shorter than the
                    // header, Substring throws, and the error takes the log-and-rethrow path
                    // below.
                    strHeader = strHeader.Substring(0, g_szXoverTemplateHeader.Length);
                    if (strHeader != g_szXoverTemplateHeader) { throw new InvalidFileFormatException(Properties.Resources.ERROR_FAILED_OPENFILE + "\n" + Properties.Resources.ERROR_UNSUPPORTEDFILE); }

                    // Files at or above the version constant carry a 16-byte comment block and a
                    // 256-byte post-EQ block, which are skipped unread. The two constants are
                    // equal, so a file gets both skips or neither.
                    uint dwVersion = br.ReadUInt32();
                    if (dwVersion >= XoverTemplate.g_dwXTVerUseComment) { br.ReadBytes(16); }	// sizeof( TCHAR ) * 16

                    if (dwVersion >= XoverTemplate.g_dwXTVerEnablePostEQ) { br.ReadBytes(256); }	// sizeof( CXTPostEQ ) * MAX_POST_EQ_NUM

                    // After the header come N config records, N gain records, 2N filter records
                    // and N delay records, at 16, 16, 64 and 16 bytes each. For N = 2 at the
                    // current version: 8 + 4 + 16 + 256 + 2 = 286 header bytes, plus 2 × 176 =
                    // 352, so 638 bytes. N = 0 yields an empty dictionary.
                    int nCombinationNum = br.ReadUInt16();
                    XoverCFGEnt[] xoverCFGEnt = new XoverCFGEnt[nCombinationNum];
                    XoverGainEnt[] xoverGainEnt = new XoverGainEnt[nCombinationNum];
                    XoverFilterEnt[] xoverFilterEnt = new XoverFilterEnt[nCombinationNum * 2];
                    XoverDelayEnt[] xoverDelayEnt = new XoverDelayEnt[nCombinationNum];
                    
                    for (int i = 0; i < nCombinationNum; ++i)
                    {
                        xoverCFGEnt[i] = new XoverCFGEnt(br);
                    }

                    for (int i = 0; i < nCombinationNum; ++i)
                    {
                        xoverGainEnt[i] = new XoverGainEnt(br);
                    }

                    for (int i = 0; i < nCombinationNum * 2; ++i)
                    {
                        xoverFilterEnt[i] = new XoverFilterEnt(br);
                    }

                    for (int i = 0; i < nCombinationNum; ++i)
                    {
                        xoverDelayEnt[i] = new XoverDelayEnt(br);
                    }

                    // Filter records come in pairs: record 2i becomes entry i's high-pass and
                    // record 2i + 1 its low-pass, so entry 1 uses records 2 and 3. Keys run from 0
                    // to N - 1.
                    for (int i = 0; i < nCombinationNum; i++ )
                    {
                        dicXoverEnt[i] = new XoverTemplateEnt(xoverCFGEnt[i], xoverGainEnt[i], xoverFilterEnt[i * 2], xoverFilterEnt[i * 2 + 1], xoverDelayEnt[i]);
                    }
                }

                return dicXoverEnt;
            }
            catch (Exception exp)
            {
                // Errors are logged and rethrown, so callers still see the failure. The nested
                // exception type is private, so outside code can only catch it as SystemException.
                LoggingHelper.ErrorLog(exp);
                throw exp;
            }
        }

        /// <summary>
        /// 指定されたテンプレートファイルを読み込み、ユニットのクロスオーバー設定へ反映させます。
        /// </summary>
        /// <param name="nChannel">テンプレートの適用を開始するオフセットチャンネル。</param>
        /// <param name="sTemplatePath">テンプレートファイルのファイルパス。</param>
        /// <param name="dicXoverCombination">ユニットに設定することが出来る Xover Combination 情報が格納された Dictionary 。</param>
        private static void LoadFromTemplate(int nChannel, string sTemplatePath, XoverCombinationCollection dicXoverCombination)
        {
            Dictionary<int, XoverTemplateEnt> dicXoverEnt = LoadFromTemplate(sTemplatePath);
            foreach (KeyValuePair<int, XoverTemplateEnt> pair in dicXoverEnt)
            {
                // Entry k lands on combination nChannel + k. For example, nChannel 4 with three
                // entries updates combinations 4, 5 and 6.
                XoverCombination xoverCombination = dicXoverCombination[nChannel + pair.Key];
                pair.Value.Apply(xoverCombination);
            }
        }

        #endregion

        #region private class

        /// <summary>
        /// ファイル形式が予期したものと違っている場合の例外。
        /// </summary>
        private class InvalidFileFormatException : SystemException
        {
            public InvalidFileFormatException(string message)
                : base(message)
            {
            }
        }

        #endregion
    }

    /// <summary>
    /// テンプレート内の情報を保持するクラス。
    /// </summary>
    class XoverTemplateEnt
    {
        #region Construct

        /// <summary>
        /// Holds the five records of one template entry. After construction they are only read.
        /// </summary>
        public XoverTemplateEnt(XoverCFGEnt cfg, XoverGainEnt gain, XoverFilterEnt hpf, XoverFilterEnt lpf, XoverDelayEnt delay)
        {
            m_cfg = cfg;
            m_gain = gain;
            m_hpf = hpf;
            m_lpf = lpf;
            m_delay = delay;
        }

        #endregion

        #region Property

        /// <summary>
        /// 全般設定。
        /// </summary>
        public XoverCFGEnt CFG { get { return m_cfg; } }
        /// <summary>
        /// Gain設定。
        /// </summary>
        public XoverGainEnt Gain { get { return m_gain; } }
        /// <summary>
        /// ハイパスの設定。
        /// </summary>
        public XoverFilterEnt HPF { get { return m_hpf; } }
        /// <summary>
        /// ローパスの設定。
        /// </summary>
        public XoverFilterEnt LPF { get { return m_lpf; } }
        /// <summary>
        /// 遅延時間の設定。
        /// </summary>
        public XoverDelayEnt Delay { get { return m_delay; } }
        #endregion

        #region xover settings

        /// <summary>
        /// 指定された XoverCombination に、テンプレートの設定を反映させます。
        /// </summary>
        /// <param name="xc">反映先の XoverCombination。</param>
        public void Apply(XoverCombination xc)
        {
            // The filter counts come straight from the config record. Each first and second stage
            // value below comes from the same filter record, with bSecond false and true.
            xc.HPFNum = m_cfg.HPFNum;
            xc.LPFNum = m_cfg.LPFNum;

            // 通常のHPF
            xc.HPFType = m_hpf.GetFilterType(false, false);
            xc.HPFType2 = m_hpf.GetFilterType(false, true);
            xc.HPFFreq = m_hpf.Freq;
            xc.HPFQ = m_hpf.GetQIndex(false);
            xc.HPFQ2 = m_hpf.GetQIndex(true);
            xc.HPFAlpha = m_hpf.GetAlphaIndex(false);
            xc.HPFAlpha2 = m_hpf.GetAlphaIndex(true);
            
            // 通常のLPF
            xc.LPFType = m_lpf.GetFilterType(true, false);
            // For example, a low-pass record with filter code 7 gives LPF12 for the first stage
            // and LPF6 for the second.
            xc.LPFType2 = m_lpf.GetFilterType(true, true);
            xc.LPFFreq = m_lpf.Freq;
            xc.LPFQ = m_lpf.GetQIndex(false);
            xc.LPFQ2 = m_lpf.GetQIndex(true);
            xc.LPFAlpha = m_lpf.GetAlphaIndex(false);
            xc.LPFAlpha2 = m_lpf.GetAlphaIndex(true);

            // Gain and polarity come unchanged from the gain record, and the delay values from the
            // delay record.
            xc.Gain = m_gain.Gain;
            xc.Polarity = m_gain.Polarity;

            xc.Delay = m_delay.Delay;
            xc.DelayOn = m_delay.DelayOn;
        }

        #endregion

        #region Member variables

        private XoverCFGEnt m_cfg;
        private XoverGainEnt m_gain;
        private XoverFilterEnt m_hpf;
        private XoverFilterEnt m_lpf;
        private XoverDelayEnt m_delay;

        #endregion
    }

    /// <summary>
    /// 全般設定フォーマットの保持クラス。
    /// </summary>
    class XoverCFGEnt
    {
        #region Construct

        /// <summary>
        /// 全般設定情報を生成する。
        /// </summary>
        /// <param name="br"></param>
        public XoverCFGEnt(BinaryReader br)
        {
            // Reads 16 bytes: four single bytes, then three 32-bit reserved words. The low-pass
            // count comes before the high-pass count in the file. The bypass and reserved values
            // are discarded.
            br.ReadByte();	// _Bypass
            m_nCombinationIndex = br.ReadByte();	// _CombinationIndex
            m_nLPF = br.ReadByte();	// _NUM_LPF
            m_nHPF = br.ReadByte();	// _NUM_HPF
            br.ReadUInt32();	// _Reserved
            br.ReadUInt32();	// _Reserved
            br.ReadUInt32();	// _Reserved
        }

        #endregion

        #region Property

        /// <summary>
        /// HPFの使用数。
        /// </summary>
        public int HPFNum
        {
            get { return m_nHPF; }
        }

        /// <summary>
        /// LPFの使用数。
        /// </summary>
        public int LPFNum
        {
            get { return m_nLPF; }
        }

        #endregion

        #region Member variables

        private int m_nHPF;
        private int m_nLPF;
        private int m_nCombinationIndex;

        #endregion
    }

    /// <summary>
    /// ゲイン設定フォーマットの保持クラス。
    /// </summary>
    class XoverGainEnt
    {
        #region Construct

        /// <summary>
        /// ゲイン設定情報を生成する。
        /// </summary>
        /// <param name="br"></param>
        public XoverGainEnt(BinaryReader br)
        {
            // Also 16 bytes. Gain is a signed 16-bit value, so it can be negative, and polarity is
            // a single byte.
            br.ReadByte();        // _Bypass
            m_nPolarity = br.ReadByte();          // _Polarity
            m_nGain = br.ReadInt16();             // _Gain
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
        }

        #endregion

        #region Property

        /// <summary>
        /// Gain の値。
        /// </summary>
        public int Gain
        {
            get { return m_nGain; }
        }

        /// <summary>
        /// Polarityの値。
        /// </summary>
        public int Polarity { get { return m_nPolarity; } }

        #endregion

        #region Member variables

        private int m_nGain;
        private int m_nPolarity;

        #endregion
    }

    /// <summary>
    /// フィルタ設定フォーマットの保持クラス。
    /// </summary>
    class XoverFilterEnt
    {
        #region Construct

        /// <summary>
        /// フィルタ設定情報を生成する。
        /// </summary>
        /// <param name="br">バイナリファイル読み込み用 BinaryReader 。</param>
        public XoverFilterEnt(BinaryReader br)
        {
            // Reads a 64-byte record and keeps only the frequency, the filter code and the two Q
            // indexes. The bypass byte and the reserved words are read only to keep the stream
            // aligned for the next record.
            m_fFreq = br.ReadSingle();         // _Freq
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
            m_nQIndex = br.ReadInt16();            // _QIndex
            br.ReadInt16();           // _Reserved
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
            br.ReadByte();            // _Bypass
            m_nFilter = br.ReadByte();             // _Filter
            m_nQ2Index = br.ReadInt16();           // _Q2Index
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
        }
        #endregion

        #region Property

        /// <summary>
        /// カットオフ周波数。単位は Hz （実数を 10000 倍した整数で保持）。
        /// </summary>
        public int Freq
        {
            // Scales the float by 10000 and rounds to an int, so 1000.25 Hz becomes 10002500. A
            // value above about 214748 Hz exceeds the int range and Convert throws
            // OverflowException.
            get { return Convert.ToInt32(m_fFreq * 10000); }
        }

        #endregion

        #region Filter Type

        /// <summary>
        /// フィルタのタイプを取得します。
        /// </summary>
        /// <param name="bLPF">LPFなら true。HPFなら false。</param>
        /// <param name="bSecond">ACF なら直列に 2 回かけられたフィルタ。</param>
        /// <returns></returns>
        public int GetFilterType(bool bLPF, bool bSecond)
        {
            // Any code without a case, such as 0, gives Thru for both stages. Codes 1 to 5 set
            // only the first stage. Codes 6 to 8 give the 12 kind first and the 6 kind second.
            // Codes 9 to 12 give the 12 kind for both stages. bLPF chooses between the LPF and HPF
            // kinds.
            int nType = (int)FILTERKIND.Thru;

            switch (m_nFilter)
            {
                case 1:	//_LinkwitzRiley
                    if (!bLPF)
                    {
                        if (!bSecond) { nType = (int)FILTERKIND.HPF6; }
                    }
                    else
                    {
                        if (!bSecond) { nType = (int)FILTERKIND.LPF6; }	// 2x
                    }
                    break;

                case 2:	//_Butterworth
                case 3:	//_Bessel
                case 4:	//_ChebyshevTypeI
                case 5:	//_ChebyshevTypeII
                    if (!bLPF)
                    {
                        if (!bSecond) { nType = (int)FILTERKIND.HPF12; }
                    }
                    else
                    {
                        if (!bSecond) { nType = (int)FILTERKIND.LPF12; }
                    }
                    break;

                case 6:	//_Legendre
                case 7:	//_Elliptic
                case 8:	//_FlatGroupDelay
                    if (!bLPF)
                    {
                        if (!bSecond) { nType = (int)FILTERKIND.HPF12; }
                        else { nType = (int)FILTERKIND.HPF6; }
                    }
                    else
                    {
                        if (!bSecond) { nType = (int)FILTERKIND.LPF12; }
                        else { nType = (int)FILTERKIND.LPF6; }
                    }
                    break;

                case 9:	// Biquad
                case 10:// AsymBiquad
                case 11:// Peaking
                case 12:// Notch
                    if (!bLPF)
                    {
                        nType = (int)FILTERKIND.HPF12;
                    }
                    else
                    {
                        nType = (int)FILTERKIND.LPF12;
                    }
                    break;
            }

            return nType;
        }
        #endregion

        #region Q Index

        /// <summary>
        /// Q値のインデックスを取得します。
        /// </summary>
        /// <param name="bSecond">ACF なら直列に 2 回かけられたフィルタのインデックス。</param>
        /// <returns></returns>
        public int GetQIndex(bool bSecond)
        {
            // Codes without a case give 0. For 2, 3 and 6 only the first stage gets a fixed index,
            // and 5 and 8 use the file's QIndex for it. Codes 9 to 11 have fixed pairs. Code 12
            // takes both indexes from the file, so QIndex 4 with Q2Index 9 yields 4 and 9.
            int nQ = 0;

            switch (m_nFilter)
            {
                case 2:
                    if (!bSecond)
                    {
                        //_Butterworthの場合、0.707
                        nQ = 11;
                    }
                    break;
                case 3:
                    if (!bSecond)
                    {
                        //Bessel
                        nQ = 17;
                    }
                    break;
                case 5:
                    if (!bSecond)
                    {
                        //_ChebyshevTypeIIの場合
                        nQ = m_nQIndex;
                    }
                    break;
                case 6:
                    if (!bSecond)
                    {
                        //_Legendreの場合
                        nQ = 16;
                    }
                    break;
                case 8:
                    if (!bSecond)
                    {
                        //_FlatGroupDelayの場合、m_QIndex
                        nQ = m_nQIndex;
                    }
                    break;
                case 9:
                    if (!bSecond)
                    {	//_BesselBiquadの場合
                        nQ = 5;
                    }
                    else
                    {
                        nQ = 20;
                    }
                    break;
                case 10:
                    if (!bSecond)
                    {	//_BesselAsymBiquadの場合
                        nQ = 28;
                    }
                    else
                    {
                        nQ = 7;
                    }
                    break;
                case 11:
                    if (!bSecond)
                    {
                        nQ = 17;
                    }
                    else
                    {
                        nQ = 17;
                    }
                    break;
                case 12:
                    if (!bSecond)
                    {
                        nQ = m_nQIndex;
                    }
                    else
                    {
                        nQ = m_nQ2Index;
                    }
                    break;
            }

            return nQ;
        }
        #endregion

        #region Alpha Index

        /// <summary>
        /// αのインデックスを取得します。
        /// </summary>
        /// <param name="bSecond">ACF なら直列に 2 回かけられたフィルタのインデックス。</param>
        /// <returns></returns>
        public int GetAlphaIndex(bool bSecond)
        {
            int nAlpha = 0;

            // The if/else chooses one of two switch statements, one per stage. In the second-stage
            // switch, codes other than 6, 9 and 12 give 0. For example, code 6 yields 3 for the
            // first stage and 5 for the second.
            if(!bSecond)
            switch (m_nFilter)
            {
                    case 2:
                        //バタワースの場合、1db
                        nAlpha = 2;                        
                        break;
                    case  5:
                    case  8:
                        //_ChebyshevTypeIIまたは_FlatGroupDelayの場合、0.5dB
                        nAlpha = 1;
                        break;
                    case  6:
                        //_Legendreの場合、2dB
                        nAlpha = 3;
                        break;
                    case  9:
                        //_BesselBiquadの場合、3dB
                        nAlpha = 4;
                        break;
                    case 12:	// notch は 1dB 固定。
                        nAlpha = 1;
                        break;
            }
            else
            switch (m_nFilter)
            {
                case  6:
                    //_Legendreの場合、4dB
                    nAlpha = 5;
                    break;
                case  9:
                    //_BesselBiquadの場合、6dB
                    nAlpha = 6;
                    break;
                case 12:	// notch は 1dB 固定。
                    nAlpha = 1;
                    break;
            }

            return nAlpha;
        }

        #endregion

        #region Member variables

        /// <summary>
        /// カットオフ周波数。
        /// </summary>
        private float m_fFreq;
        /// <summary>
        /// フィルターの種類。
        /// </summary>
        private int m_nFilter;
        /// <summary>
        /// Q値のインデックス。
        /// </summary>
        private int m_nQIndex;
        /// <summary>
        /// Second-stage Q index, read after the filter code and used only for code 12.
        /// </summary>
        private int m_nQ2Index;

        #endregion
    }

    /// <summary>
    /// 遅延設定フォーマットの保持クラス。
    /// </summary>
    class XoverDelayEnt
    {
        #region Construct

        /// <summary>
        /// 遅延設定情報を生成する。
        /// </summary>
        /// <param name="br"></param>
        public XoverDelayEnt(BinaryReader br)
        {
            // 16-byte record. The delay is an unsigned 16-bit value, from 0 to 65535, and the on
            // flag is a single byte.
            br.ReadByte();        // _Bypass
            m_nDelayOn = br.ReadByte();           // _DelayOn;
            m_nDelay = br.ReadUInt16();       // _Delay
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
            br.ReadUInt32();          // _Reserved
        }

        #endregion

        #region Property

        /// <summary>
        /// 遅延量。単位はμsec 。
        /// </summary>
        public int Delay
        {
            get { return m_nDelay; }
        }

        /// <summary>
        /// 遅延許可フラグ。遅延ありなら1。
        /// </summary>
        public int DelayOn
        {
            get { return m_nDelayOn; }
        }

        #endregion

        #region Member variables

        /// <summary>
        /// 遅延量。
        /// </summary>
        private int m_nDelay;
        /// <summary>
        /// 設定時点で遅延再生させるか。
        /// </summary>
        private int m_nDelayOn;

        #endregion
    }
}
