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
    /// and centre frequencies).
    /// </summary>
    public class EQTests
    {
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

        // EQ band: a peaking band boosts by its gain at its centre and leaves far frequencies alone;
        // a cut mirrors it.
        [Fact]
        public void PeqBandReachesItsGainAtTheCentreFrequency()
        {
            FqQuals boost = Response(Band(FILTERKIND.PEQ, 1000, 6.0, 1.414213562));
            Assert.Equal(6.0, boost.GetAmplitude(1000.0), 2);
            Assert.Equal(0.0, boost.GetAmplitude(20.0), 1);
            Assert.Equal(0.0, boost.GetPhase(1000.0), 1);

            FqQuals cut = Response(Band(FILTERKIND.PEQ, 1000, -6.0, 1.414213562));
            Assert.Equal(-6.0, cut.GetAmplitude(1000.0), 2);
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
