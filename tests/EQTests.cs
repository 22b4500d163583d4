using System;
using System.Collections.Generic;
using System.IO;
using MELDARIA.DelayCtrl.Logic;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.FBSCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using Xunit;

namespace D2000GUI.Tests
{
    /// <summary>
    /// The computations the EQ, crossover, delay, FBS and response editors draw from: a stage's
    /// coefficients (EQCoef and its subclasses) applied to a channel's response (FqQuals), read
    /// back as amplitude, phase and group delay at a frequency. Expected values are worked out by
    /// hand from the analogue prototypes (the bilinear transform keeps them exact at the corner
    /// and centre frequencies). The band test reads a unit's EQ table: unit ID4's database, shared
    /// with the document tests, whose collection keeps them apart.
    /// </summary>
    [Collection("Document DB")]
    public class EQTests
    {
        private const UnitIDType Unit = UnitIDType.ID4;

        private static FqQuals Response(EQParam eqParam)
        {
            EQCoef coef = new EQCoef();
            coef.Calc(eqParam);
            FqQuals fq = new FqQuals();
            coef.Apply(fq.Add);
            return fq;
        }

        private static EQParam Band(FILTERKIND kind, double dFreq, double dGain, double dQ)
        {
            EQParam p = new EQParam();
            p.fkFilter = kind;
            p.nFilterMode = 1;
            p.dFreq = dFreq;
            p.dGain = dGain;
            p.dQValue = dQ;
            p.dAlpha = 1.0;
            return p;
        }

        // EQ editor: a band stored in the unit's EQ table (a 4-band input filter on channel 1)
        // makes the channel's curve; a change of the row, announced as from the unit, moves it.
        [Fact]
        public void BandInTheUnitsTableDrivesTheChannelCurve()
        {
            DataConfig.GetDB(Unit).Initialize(DateTime.Now);
            DataParam.GetDB(Unit).Initialize(DateTime.Now);
            DataParam.GetDB(Unit).NewFilter(1, BOXTYPE.IN_FILTER, 4);
            DataParam.GetDB(Unit).LoadToWorkAreaForEQ();

            EQChnlObj chnl = EQChnlObj.CreateEQChnlObj(Unit, CHAREA.Input, 1, BOXTYPE.IN_FILTER);
            Assert.Equal(4, chnl.EQPointNum);
            Assert.Equal(0.0, chnl.FqQuals.GetAmplitude(1000.0), 6);

            // PEQ, 1000 Hz (Hz x 10000), +6.0 dB (x 10), Q index 48 (Q 1.414), on
            EQPointObj band = chnl.GetEQPoint(0);
            DataParam.GetDB(Unit).SetInt32Values("DBEQ", new Dictionary<string, object> {
                { "FILTERTYPE", (int)FILTERKIND.PEQ }, { "FREQ", 10000000 }, { "GAIN", 60 }, { "QINDEX", 48 }, { "EQON", 1 } }, band.RID);
            band.OnNotifyDataChanged(null);
            Assert.Equal(FILTERKIND.PEQ, band.FilterKind);
            Assert.Equal(6.0, chnl.FqQuals.GetAmplitude(1000.0), 2);

            // a channel object built afresh from the table has the same curve
            EQChnlObj chnlAgain = EQChnlObj.CreateEQChnlObj(Unit, CHAREA.Input, 1, BOXTYPE.IN_FILTER);
            Assert.Equal(6.0, chnlAgain.FqQuals.GetAmplitude(1000.0), 2);
        }

        // Removing a stage (the old coefficients when a point changes) leaves the response flat.
        [Fact]
        public void SubtractingAStageUndoesIt()
        {
            EQCoef coef = new EQCoef();
            coef.Calc(Band(FILTERKIND.HiAttBst, 8000, 9.0, 0));
            FqQuals fq = new FqQuals();
            coef.Apply(fq.Add);
            Assert.NotEqual(0.0, fq.GetAmplitude(16000.0), 1);
            coef.Apply(fq.Sub);
            Assert.Equal(0.0, fq.GetAmplitude(16000.0), 6);
            Assert.Equal(0.0, fq.GetDelay(16000.0), 6);
        }

        // Horn EQ: its corner follows the boost in half-dB steps, so that 20 kHz is raised by the
        // boost; a boost below the first step (0.2 dB) takes the first step's corner, as 0.5 dB
        // does, and raises 20 kHz less.
        [Fact]
        public void HornEQBelowTheFirstHalfDecibelStep()
        {
            double dStep = Response(Band(FILTERKIND.HornEQ, 20000, 0.5, 0)).GetAmplitude(20000.0);
            Assert.Equal(0.5, dStep, 2);
            double dSmall = Response(Band(FILTERKIND.HornEQ, 20000, 0.2, 0)).GetAmplitude(20000.0);
            Assert.InRange(dSmall, 0.2, dStep - 0.05);
        }

        // Crossover filters: a 12 dB Butterworth (Q = 1/sqrt2) is 3.01 dB down at its corner, and
        // one octave below a high-pass corner 10*log10(1 + 2^4) = 12.30 dB down; a high-pass and a
        // low-pass at the same corner cross there.
        [Fact]
        public void ButterworthCrossoverFiltersAndTheirCrossPoint()
        {
            FqQuals hpf = Response(Band(FILTERKIND.HPF12, 1000, 0, 0.707107));
            FqQuals lpf = Response(Band(FILTERKIND.LPF12, 1000, 0, 0.707107));
            Assert.Equal(-3.01, hpf.GetAmplitude(1000.0), 2);
            Assert.Equal(-3.01, lpf.GetAmplitude(1000.0), 2);
            Assert.Equal(-12.30, hpf.GetAmplitude(500.0), 1);

            // the high-pass channel sits above the low-pass one: search between 100 Hz and 10 kHz
            double dCross = hpf.GetCrossFreq(lpf, hpf.GetFreqPos(100.0), hpf.GetFreqPos(10000.0));
            Assert.InRange(dCross, 1000.0, 1000.0 * Math.Pow(2, 1.0 / 48) + 0.5);
            // no crossing when the range is given the wrong way round
            Assert.Equal(-1.0, hpf.GetCrossFreq(lpf, hpf.GetFreqPos(10000.0), hpf.GetFreqPos(100.0)));
        }

        // Delay and gain stages: 12 samples at 48 kHz are 0.25 ms, a quarter period at 1 kHz (-90
        // degrees); an inverted -6 dB gain is -6 dB with 180 degrees.
        [Fact]
        public void DelayAndInvertedGainStages()
        {
            DelayCoef delay = new DelayCoef();
            delay.Calc(12);
            FqQuals fq = new FqQuals();
            delay.Apply(fq.Add);
            Assert.Equal(0.25, fq.GetDelay(1000.0), 6);
            Assert.Equal(-90.0, fq.GetPhase(1000.0), 2);
            Assert.Equal(0.0, fq.GetAmplitude(1000.0), 6);

            AttnCoef attn = new AttnCoef();
            attn.Calc(-6.0, 1.0);
            FqQuals fqGain = new FqQuals();
            attn.Apply(fqGain.Add);
            Assert.Equal(-6.0, fqGain.GetAmplitude(100.0), 6);
            Assert.Equal(180.0, Math.Abs(fqGain.GetPhase(100.0)), 6);

            // the delay editor's ms value of 48 taps
            Assert.Equal(1.0, DelayHelper.GetDelayValue(48, DELAYUNIT.ms), 6);
        }

        // FBS points: an AUTO point is a narrow cut at its frequency, a BYPASS point (mode 0) is
        // no filter at all.
        [Fact]
        public void FbsPointCutsOnlyWhenNotBypassed()
        {
            EQParam p = Band(FILTERKIND.PEQ, 2000, -12.0, EQPointObj.tbFineQ[94]);
            p.nFilterMode = (int)FILTERMODE.AUTO;
            FqQuals fq = Response(p);
            Assert.Equal(-12.0, fq.GetAmplitude(2000.0), 1);
            Assert.Equal(0.0, fq.GetAmplitude(1000.0), 1);

            p.nFilterMode = (int)FILTERMODE.BYPASS;
            EQCoef coef = new EQCoef();
            coef.Calc(p);
            Assert.True(coef.IsThrough());
        }

        // Total response: the synthesis line is the sum of its lines, and follows a line's change.
        [Fact]
        public void SynthesisIsTheSumOfItsLinesAndFollowsThem()
        {
            TotalRespChnl lineA = new TotalRespChnl(CHAREA.Output, 1);
            TotalRespChnl lineB = new TotalRespChnl(CHAREA.Output, 2);
            EQCoef peq = new EQCoef();
            peq.Calc(Band(FILTERKIND.PEQ, 1000, 6.0, 1.414213562));
            peq.Apply(lineA.FqQuals.Add);

            SynthesisChnlObj synth = new SynthesisChnlObj(new List<EQChnlObj> { lineA, lineB });
            Assert.Equal(6.0, synth.FqQuals.GetAmplitude(1000.0), 2);

            AttnCoef attn = new AttnCoef();
            attn.Calc(-2.0, 0.0);
            attn.Apply(lineB.FqQuals.Add);
            Assert.Equal(4.0, synth.FqQuals.GetAmplitude(1000.0), 2);

            lineA.FqQuals.Clear();
            Assert.Equal(-2.0, synth.FqQuals.GetAmplitude(1000.0), 6);
        }

        // Response view: an imported measurement (CSV of frequency, dB, degrees) is shown as is,
        // its peak sets the calibration gain, and that calibration brings it to 0 dB.
        [Fact]
        public void ImportedResponseIsCalibratedToItsPeak()
        {
            string sFile = Path.Combine(Path.GetTempPath(), "eqtests_" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(sFile, new[] { "20,10,0", "1000,10,0", "20000,10,0" });
            try
            {
                GraphCalibration gc = new GraphCalibration();
                ResponseChnlObj resp = new ResponseChnlObj(new TotalRespChnl(CHAREA.Output, 1), gc);
                Assert.True(resp.ImportFile(sFile));
                Assert.True(resp.HasImportFile());
                Assert.Equal(10.0, resp.FqQuals.GetAmplitude(1000.0), 6);
                Assert.Equal(-10.0, gc.CalibrationGain, 6);

                resp.UpdateCalibration(gc.CalibrationGain, 0);
                Assert.Equal(0.0, resp.FqQuals.GetAmplitude(1000.0), 6);

                resp.ReleaseImportFile();
                Assert.False(resp.HasImportFile());
                Assert.Equal(0.0, resp.FqQuals.GetAmplitude(1000.0), 6);
            }
            finally
            {
                File.Delete(sFile);
            }
        }
    }
}
