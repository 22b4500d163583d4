/*
 * Imports measured frequency responses from TD1, TDS, CSV and Smaart text exports into the
 * channel's FqQuals, alongside the EQ points whose coefficients it keeps applied. ImportFile picks
 * a reader from the file name's ending. Each reader clears earlier file data, imports line by line
 * as amplitude and phase or as real and imaginary parts, marks the import as present and normally
 * ends with Recalc. When the shared GraphCalibration gain is 0, the reader takes the largest
 * imported gain or amplitude as the reference and stores its negation as the new gain, which bound
 * elements then receive. UpdateCalibration adjusts level and time only while an import is present,
 * and ReleaseImportFile drops the import.
 */
using System;
using System.Diagnostics;
using System.IO;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.EQCtrl.Logic;

namespace MELDARIA.EQCtrl.Logic
{
    /// <summary>
    /// Holds header values gathered while a TDS file is parsed. Each data line's frequency is
    /// derived from dStartFreq, dStopFreq, nSampleNum and nLine, and its values are scaled by dVPRU
    /// and dZRV.
    /// </summary>
    public class TDSDATA
    {
        public string sTitle;   //SampleData:/RFP_1_Date=
        public string nName;    //Name=
        public string sDate;    //Date:=
        public int nSampleNum;  //SampleData:=801      (101,201,401,801,1601,3201)
        public double dStartFreq;   //Start Frequency=     
        public double dStopFreq;    //Stop Frequency=
        public double dVPRU;        //Volts Per Reference Unit=
        public double dZRV;         //Zero dB Reference Value=
        public double dRcvDelay;    //Receive Delay=
        public double dPrpSpeed;    //Propagation Speed=
        
        // NLines"：ラインの数
        //"SampleCount"：計算したresponseポイント数（サンプル数の半分）= (sampleData.Length / 2)
        public int nSampleCount;    //SampleCount=
        public int nLine;  //NLines=
    }

    public class ResponseChnlObj : EQChnlObj
    {
        /// <summary>
        /// ImportTDSFile creates this fresh and ParseTDSText fills it; it must exist before any TDS
        /// line is parsed.
        /// </summary>
        private TDSDATA m_tdsData = null;
        /// <summary>
        /// Holds the frequencies read from a TD1 file's frequency block. ParseTD1Text pairs the nth
        /// data line with the nth entry.
        /// </summary>
        private double[] m_aryFreq;
        private bool m_bImportFile = false;
        /// <summary>
        /// This is the shared calibration object. Every importer reads CalibrationGain and may
        /// write it, so it must be non-null before an import.
        /// </summary>
        private GraphCalibration m_gc = null;
        #region API関数
        /// <summary>
        /// Re-registers every EQ point of the given channel with this one. It subscribes to each
        /// point's coefficient events and adds the point, which also applies the point's
        /// coefficients to FqQuals when FqQuals exists.
        /// </summary>
        public ResponseChnlObj(EQChnlObj eqChnlObj, GraphCalibration gc)
            : base(eqChnlObj.ChArea, eqChnlObj.Channel)
        {
            var eqPointList = eqChnlObj.EQPointList;
            foreach (var eqPoint in eqPointList)//iMuteFlg(disable/enable)
            {
                eqPoint.AddCoef += eqPoint_AddCoef;
                eqPoint.SubCoef += eqPoint_SubCoef;
                AddEQPoint(eqPoint);
            }
            m_gc = gc;
        }

        ~ResponseChnlObj()
        {
            Close();
        }

        /// <summary>
        /// Guarded by m_bClosed, so repeated calls, including the one from the finalizer,
        /// unsubscribe the point events only once.
        /// </summary>
        public override void Close()
        {
            if (!m_bClosed)
            {
                WatingDispose = false;

                foreach (var eqPoint in EQPointList)
                {
                    eqPoint.AddCoef -= eqPoint_AddCoef;
                    eqPoint.SubCoef -= eqPoint_SubCoef;
                }
                base.Close();

                m_bClosed = true;
            }
        }

        public override bool IsEnableImport() { return true; }
        public override bool HasImportFile() { return m_bImportFile; }

        public override bool ImportFile(string sFileName)
        {
            // Chooses the reader by the last three characters, compared case-insensitively, so
            // "a.TDS" and "a.tds" both go to ImportTDSFile. The name must be at least three
            // characters long. Unmatched endings return false without reading the file.
            string sExtName = sFileName.Substring(sFileName.Length - 3, 3);
            if (sExtName.Equals("td1", StringComparison.CurrentCultureIgnoreCase))
            {
                return ImportTD1File(sFileName);
            }
            else if (sExtName.Equals("tds", StringComparison.CurrentCultureIgnoreCase))
            {
                return ImportTDSFile(sFileName);
            }
            else if (sExtName.Equals("csv", StringComparison.CurrentCultureIgnoreCase))
            {
                return ImportCSVFile(sFileName);
            }
            else if (sExtName.Equals("txt", StringComparison.CurrentCultureIgnoreCase))
            {
                return ImportSmaartTxtFile(sFileName);
            }

            return false;
        }

        public override void ReleaseImportFile()
        {
            // Drops the imported data and rebuilds the response by adding each EQ point's
            // coefficients again, then notifies listeners. Nothing happens while FqQuals is null.
            if (FqQuals != null)
            {
                m_bImportFile = false;

                FqQuals.ReleaseImportData();
                foreach (var eqPoint in EQPointList)
                {
                    eqPoint.ApplyCoef(FqQuals.Add);
                }

                FqQuals.NotifyPropertyChanged();
            }
        }

        public override void UpdateCalibration(double dLevel, double dTime)
        {
            // Applies only while imported data is present. A nonzero result from either setter
            // counts as a change, and Recalc runs at most once for both.
            if (m_bImportFile && (FqQuals != null))
            {
                bool bRecalc = false;

                if (FqQuals.SetCalibrationLevel(dLevel) != 0)
                {
                    bRecalc = true;
                }

                if (FqQuals.SetTimeAdjustment(dTime) != 0)
                {
                    bRecalc = true;
                }

                if (bRecalc)
                {
                    Recalc();
                }
            }
        }
        #endregion

        #region 外部パラメータ無し
        private bool IsEnableCalibration()
        {
            return false;
        }
        private double GetCalibrationLevel() { return 0; }
        private double GetTimeAdjustment() { return 0; }

        private void Setup(int nChannel)
        {
        }
        #endregion

        /// <summary>
        /// Applies the point's coefficients to FqQuals before storing the point, and notifies only
        /// when ApplyCoef reports a change. The point is added to the list even when FqQuals is
        /// null, and the result is always true.
        /// </summary>
        public override bool AddEQPoint(EQPointObj eqPoint)
        {
            if (FqQuals != null)
            {
                if (eqPoint.ApplyCoef(FqQuals.Add))
                {
                    FqQuals.NotifyPropertyChanged();
                }
            }

            EQPointList.Add(eqPoint);
            
            return true;
        }

        #region Parse text
        /// <summary>
        /// Reads one CSV line as frequency, gain and phase and imports it as amplitude and phase.
        /// The returned gain feeds the peak search in ImportCSVFile.
        /// </summary>
        private double ParseCSVText(string sText)
        {

            char[] s1 = { ',', ',', ',' };

            string[] strtext = sText.Split(s1);

            // Lines with fewer than three fields are not imported and return -120.0, which never
            // exceeds the 0 that the peak search starts from.
            if (strtext.Length < 3)
            {
                return -120.0;
            }

            double dFreq = System.Convert.ToDouble(strtext[0]);
            double dGain = System.Convert.ToDouble(strtext[1]);
            double dPhase = System.Convert.ToDouble(strtext[2]);

            if (FqQuals != null)
            {
                FqQuals.ImportAmplPhase(dFreq, dGain, dPhase);
            }

            return dGain;
        }
        #region Smaart、TD1
        /// <summary>
        /// Handles both kinds of TDS line. Lines without a double quote are data lines. Quoted
        /// lines are header entries: the quoted text up to '=' names the field, and the text after
        /// the closing quote is the value.
        /// </summary>
        private void ParseTDSText(string sSrcText)
        {
            TDSTEXT data = new TDSTEXT();
            string sText;
            sText = sSrcText.Trim();

            string[] sslipt1;
            sslipt1 = sText.Split(new char[] { '"' });

            if (sslipt1.Length == 1)//数据
            {
                //SampleData（データー）の中に、＼tがサンプルデータとなるため、
                double dStep = (m_tdsData.nLine) * (m_tdsData.dStopFreq - m_tdsData.dStartFreq);
                // The frequency of this data line is dStartFreq + nLine × (dStopFreq − dStartFreq)
                // / (nSampleNum − 1). For example, 20 to 20020 Hz with 801 samples gives 25 Hz
                // steps, so the line with nLine 2 lands at 70 Hz.
                double dFreq = m_tdsData.dStartFreq + dStep / (m_tdsData.nSampleNum - 1);//802でも801でも
                string[] data3;
                // Data lines must carry at least two tab-separated numbers. These are stored as
                // the real and imaginary parts after each is divided by dVPRU and then by dZRV.
                data3 = sslipt1[0].Split(new char[] { '\t' });
                double gain = Convert.ToDouble(data3[0]);
                double gain1 = Convert.ToDouble(data3[1]);

                //TOAのデータに合う
                gain /= m_tdsData.dVPRU;
                gain /= m_tdsData.dZRV;
                gain1 /= m_tdsData.dVPRU;
                gain1 /= m_tdsData.dZRV;
                // nLine advances only after the frequency is computed, so the first data line
                // after the sample-count header sits at dStartFreq.
                m_tdsData.nLine++;//m_tdsDataの行数
                if (FqQuals != null)
                {
                    FqQuals.ImportRealImage(dFreq, gain, gain1);
                }
            }
            else if (sslipt1.Length >= 2) //&SampleData:/:RFP_1_Date="User3_1/20/2014_16:30:2=	""
            {
                string[] data2;
                data2 = sslipt1[1].Split(new char[] { '=' });
                if (data2.Length >= 2)
                {
                    data.sTitle = data2[0].Trim();//SampleData:/"RFP_1_Date"
                }

                if (sslipt1.Length == 3)
                {
                    #region 数据
                    if (sslipt1[2].Length > 0)
                    {
                        sText = sslipt1[2].Trim();
                        // Values without a '.' are parsed as integers and also stored as doubles.
                        // Values with a '.' only set dContents, so the sample count must be
                        // written without a decimal point to reach nContents.
                        if (sText.IndexOf('.') == -1)
                        {
                            data.nContents = Convert.ToInt32(sText);
                            data.dContents = (double)data.nContents;
                        }
                        else
                        {
                            data.dContents = Convert.ToDouble(sText);
                        }

                        if ("Start Frequency" == data.sTitle)
                        {
                            m_tdsData.dStartFreq = data.dContents;
                        }
                        else if ("Stop Frequency" == data.sTitle)
                        {
                            m_tdsData.dStopFreq = data.dContents;
                        }
                        else if ("Volts Per Reference Unit" == data.sTitle)
                        {
                            m_tdsData.dVPRU = data.dContents;
                        }
                        else if ("Zero dB Reference Value" == data.sTitle)
                        {
                            m_tdsData.dZRV = data.dContents;
                        }
                        else if ("Number of Samples" == data.sTitle)
                        {
                            // Resetting nLine here restarts the frequency index, so the data lines
                            // are counted from the line after this header.
                            m_tdsData.nSampleNum = data.nContents;
                            m_tdsData.nLine = 0;
                        }
                        else if ("Receive Delay" == data.sTitle)
                        {
                            m_tdsData.dRcvDelay = data.dContents;
                        }
                        else if ("Propagation Speed" == data.sTitle)
                        {
                            m_tdsData.dPrpSpeed = data.dContents;
                        }
                    }
                    #endregion
                }
                else if (sslipt1.Length == 5) //"&SampleData:/RFP_9_Comment:=") 
                {
                    data.sContents = sslipt1[3];
                }
            }

        }

        /// <summary>
        /// Reads one TD1 data line as gain and phase. The frequency comes from m_aryFreq at nIndex,
        /// so nIndex must be below the length of the frequency block.
        /// </summary>
        private double ParseTD1Text(int nIndex, string sSrcText)
        {
            char[] s1 = { ',', ',' };
            string[] arySrcText = sSrcText.Split(s1);

            if (arySrcText.Length < 2)
            {
                return -120.0;
            }

            double dFreq = m_aryFreq[nIndex] ;
            double dGain = Convert.ToDouble(arySrcText[0]);
            double dPhase = Convert.ToDouble(arySrcText[1]);

            if (FqQuals != null)
            {
                FqQuals.ImportAmplPhase(dFreq, dGain, dPhase);
            }

            return dGain;
        }

        /// <summary>
        /// Reads one tab-separated Smaart line as frequency, gain and phase. Lines with fewer than
        /// three fields return -120.0 and are not imported.
        /// </summary>
        private double ParseSmaartText(string sSrcText)
        {
            char[] s1 = { '\t', '\t' };

            string[] arySrcText = sSrcText.Split(s1);

            if (arySrcText.Length < 3)
            {
                return -120.0;
            }

            double dFreq = Convert.ToDouble(arySrcText[0]);
            double dGain = Convert.ToDouble(arySrcText[1]);
            double dPhase = Convert.ToDouble(arySrcText[2]);

            if (FqQuals != null)
            {
                FqQuals.ImportAmplPhase(dFreq, dGain, dPhase);
            }

            return dGain;
        }
        #endregion
        #endregion

        #region Import file
        /// <summary>
        /// Reads a TD1 file in four stages on one reader. First it reads up to 15 header lines; the
        /// ninth line's text after its last comma gives the point count, which stays 240 if that
        /// line is never reached. Then it reads that many frequency lines, skips two lines, and
        /// finally reads that many gain,phase lines.
        /// </summary>
        private bool ImportTD1File(string sFileName)
        {
            using (StreamReader sr = new StreamReader(sFileName))
            {
                if (FqQuals != null)
                {
                    FqQuals.ClearFile();
                    FqQuals.NotifyPropertyChanged();
                }

                int nLen = 240;
                #region header得到
                int nLineCnt = 0;
                //此while方法实际上是为了定位
                while (!sr.EndOfStream)
                {
                    string sText1 = sr.ReadLine();
                    int nGetLine = nLineCnt;
                    if (nGetLine == 8)
                    {
                        #region LEN
                        int nSeekHeadCnt = sText1.LastIndexOf(',');
                        string sText2 = sText1.Substring(nSeekHeadCnt + 1, sText1.Length - (nSeekHeadCnt + 1));
                        nLen = Convert.ToInt32(sText2);
                        #endregion
                    }
                    nLineCnt++;
                    if (nLineCnt >= 15)
                    {
                        break;
                    }
                }
                #endregion
                #region Get Freq
                //带宽40Hz～20kHz(默认20Hz～20kHz)的240个点
                nLineCnt = 0;
                // Sized by the header count, so each data line finds its frequency by index.
                m_aryFreq = new double[nLen];
                while (!sr.EndOfStream)
                {
                    string sText1 = sr.ReadLine();
                    m_aryFreq[nLineCnt] = Convert.ToDouble(sText1);
                    nLineCnt++;
                    if (nLineCnt >= nLen)
                    {
                        break;
                    }
                }
                #endregion
                #region Skip
                nLineCnt = 0;
                while (!sr.EndOfStream)
                {
                    string sText1 = sr.ReadLine();
                    nLineCnt++;
                    if (nLineCnt >= 2)
                    {
                        break;
                    }
                }
                #endregion

                // A CalibrationGain of 0 means no reference is set. In that case the read loop
                // also tracks the largest gain above 0 as the reference.
                double dRefVal = -m_gc.CalibrationGain;
                #region Read
                nLineCnt = 0;
                if (dRefVal == 0)
                {
                    while (!sr.EndOfStream)
                    {
                        string sText1 = sr.ReadLine();
                        double dGain = ParseTD1Text(nLineCnt, sText1);
                        if (dRefVal < dGain)
                        {
                            dRefVal = dGain;
                        }
                        nLineCnt++;
                        if (nLineCnt >= nLen)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    while (!sr.EndOfStream)
                    {
                        string sText1 = sr.ReadLine();
                        ParseTD1Text(nLineCnt, sText1);
                        nLineCnt++;
                        if (nLineCnt >= nLen)
                        {
                            break;
                        }
                    }
                }
                #endregion

                // Writing the negated reference back sets the shared gain; for example, a peak of
                // 6.5 becomes a CalibrationGain of −6.5. If no gain exceeded 0, the gain stays
                // unchanged.
                m_bImportFile = true;
                if (dRefVal != 0)
                {
                    m_gc.CalibrationGain = -dRefVal;
                }
                Recalc();
            }
            return true;
        }

        /// <summary>
        /// Parses every non-empty line through ParseTDSText, then smooths the real and imaginary
        /// data before calibration.
        /// </summary>
        private bool ImportTDSFile(string sFileName)
        {
            m_tdsData = null;

            using (StreamReader sr = new StreamReader(sFileName))
            {
                if (FqQuals != null)
                {
                    FqQuals.ClearFile();
                    FqQuals.NotifyPropertyChanged();
                }

                m_tdsData = new TDSDATA();

                while (!sr.EndOfStream)
                {
                    string sText = sr.ReadLine();

                    if (sText.Length > 0)
                    {
                        ParseTDSText(sText);
                    }
                }

                m_bImportFile = true;
                //ここでdbfsを合わせる
                if (FqQuals != null)
                {
                    FqQuals.SmoothRealImage();

                    double dRefVal = -m_gc.CalibrationGain;
                    // With no gain set, Recalc and CalcAmplitude run first so that GetMaxAmplitude
                    // sees the freshly imported data. Its result becomes the reference, and Recalc
                    // runs again afterwards.
                    if (dRefVal == 0)
                    {
                        Recalc();
                        FqQuals.CalcAmplitude();
                        dRefVal = FqQuals.GetMaxAmplitude();
                    }

                    if (dRefVal != 0)//0にしない
                    {
                        m_gc.CalibrationGain = -dRefVal;
                    }
                }

                Recalc();
            }

            return true;
        }

        /// <summary>
        /// Uses the same reference handling as ImportTD1File, but there is no header and each line
        /// carries its own frequency. Every line is passed to ParseCSVText.
        /// </summary>
        private bool ImportCSVFile(string sFileName)
        {
            using (StreamReader sr = new StreamReader(sFileName))
            {
                if (FqQuals != null)
                {
                    FqQuals.ClearFile();
                    FqQuals.NotifyPropertyChanged();
                }

                double dRefVal = -m_gc.CalibrationGain;
                if (dRefVal == 0)
                {
                    while (!sr.EndOfStream)
                    {
                        string sText = sr.ReadLine();
                        double dGain = ParseCSVText(sText);
                        if (dRefVal < dGain)
                        {
                            dRefVal = dGain;
                        }
                    }
                }
                else
                {
                    while (!sr.EndOfStream)
                    {
                        string sText = sr.ReadLine();
                        ParseCSVText(sText);
                    }
                }

                m_bImportFile = true;
                if (dRefVal != 0)
                {
                    m_gc.CalibrationGain = -dRefVal;
                }
                Recalc();
            }

            return true;
        }

        // Exported Trace Format is \t
        private bool ImportSmaartTxtFile(string sFileName)
        {
            using (StreamReader sr = new StreamReader(sFileName))
            {
                if (FqQuals != null)
                {
                    FqQuals.ClearFile();
                    FqQuals.NotifyPropertyChanged();
                }

                // Skip Header
                string sText;
                // Lines are skipped until one starts with this text, and data starts on the next
                // line. If the reader reaches the end during the skip, including when the header
                // is the last line, the method returns false.
                string strhead = "; Frequency (";
                while (!sr.EndOfStream)
                {
                    sText = sr.ReadLine();
                    if (sr.EndOfStream)
                    {
                        return false;
                    }

                    if ((sText.Length >= strhead.Length) && strhead.Equals(sText.Substring(0, strhead.Length)))
                    {
                        break;
                    }
                }

                double dRefVal = -m_gc.CalibrationGain;
                if (dRefVal == 0)
                {
                    while (!sr.EndOfStream)
                    {
                        sText = sr.ReadLine();
                        double dGain = ParseSmaartText(sText);
                        if (dRefVal < dGain)
                        {
                            dRefVal = dGain;
                        }
                    }
                }
                else
                {
                    while (!sr.EndOfStream)
                    {
                        sText = sr.ReadLine();
                        ParseSmaartText(sText);
                    }
                }

                m_bImportFile = true;
                if (FqQuals != null)
                {
                    // Smoothing runs after all lines are imported and before the reference gain is
                    // written back.
                    FqQuals.SmoothRealImage();
                }

                if (dRefVal != 0)
                {
                    m_gc.CalibrationGain = -dRefVal;
                }
                Recalc();
            }

            return true;
        }
        #endregion
    }
}
