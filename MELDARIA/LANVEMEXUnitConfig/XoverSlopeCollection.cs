/*
 * Turns the crossover combinations of a unit config into an observable list of per-channel slope
 * rows, and turns the rows back into a XoverCombinationCollection. Attach fills the list, then
 * assigns each row its bracket image and applies the enable rules. A combination is a run of
 * consecutive rows: its first row carries CombinationNum and ChannelOffset 0, and each following
 * row's offset increases by one. LayoutImage, SetEnableButton and GetResult all rely on this
 * layout of consecutive rows. The check handlers keep each filter pair exclusive and stop the last
 * checked box from being cleared.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEXUnitConfig
{
    public class XoverSlopeCollection : ObservableCollection<XoverSlopeInfo>
    {
        /// <summary>
        /// The config given to the constructor. Attach reads its output channel count even when
        /// Recreate passes a different config.
        /// </summary>
        private UnitConfigParam m_ucp;

        public XoverSlopeCollection(UnitConfigParam ucp)
        {
            m_ucp = ucp;
            Attach(ucp);
        }

        /// <summary>
        /// Empties the list and refills it from ucp, which reruns the image layout and the enable
        /// rules.
        /// </summary>
        public void Recreate(UnitConfigParam ucp)
        {
            this.Clear();
            Attach(ucp);
        }

        private void Attach(UnitConfigParam ucp)
        {
            int nCount = m_ucp.GetChannelNum(CHAREA.Output);
            
            foreach (XoverCombination xc in ucp.XoverCombInfo.Values)
            {
                // Leaves out any combination whose channel number is greater than the output
                // channel count, so the list holds only existing outputs.
                if (xc.Channel > nCount) continue;
                this.Add(new XoverSlopeInfo(xc.Channel, xc.ChannelName, xc.CombinationNum, xc.ChOffset,
                    xc.HPFNum, xc.LPFNum, xc.UsingTemplate, xc.TemplateFileName));
            }

            LayoutImage();
            SetEnableButton();

        }

        

        /// <summary>
        /// Rebuilds XoverCombination entries from the rows in list order, keyed by ChannelGroup so
        /// a repeated group replaces the earlier one. nComoinationCount counts the members still
        /// left in the current run.
        /// </summary>
        public XoverCombinationCollection GetResult(bool bFinalize)
        {
            XoverCombinationCollection dicTemp = new XoverCombinationCollection();
            BOXTYPE nBoxType = BOXTYPE.NONE;
            int nSlopeNum, nHPFNum, nLPFNum;
            bool bTemplate;
            string sTemplatePath;
            XoverCombination xc;

            int nComoinationCount = 0;
            int nChannelOffset = 0;
            foreach (var slopeInfo in this)
            {
                // A zero count means this row starts a new combination. With CombinationNum 0 the
                // row stays ungrouped with box type NONE.
                if (nComoinationCount == 0)
                {
                    nChannelOffset = 0;
                    if (slopeInfo.CombinationNum == 0)
                    {
                        nBoxType = BOXTYPE.NONE;
                    }
                    else
                    {
                        // The box type is the row's ChannelGroup offset by a fixed base, so
                        // ChannelGroup 1 gives (BOXTYPE)38. Example: CombinationNum 3 at group 5
                        // gives (BOXTYPE)42 with count 2, and the next two rows reuse 42 with
                        // offsets 1 and 2.
                        nBoxType = (BOXTYPE)(slopeInfo.ChannelGroup - 1 + 38); 
                        nComoinationCount = slopeInfo.CombinationNum - 1;
                    }
                }
                else
                {
                    nChannelOffset++;
                    nComoinationCount--;
                }
                

                // Encodes each slope as 0 for none, 1 for 12 and 2 for 24. If both check boxes are
                // set, the 24 value wins because it is assigned last.
                nHPFNum = (slopeInfo.IsHPF12) ? 1 : 0;
                nLPFNum = (slopeInfo.IsLPF12) ? 1 : 0;
                nHPFNum = slopeInfo.IsHPF24 ? 2 : nHPFNum;
                nLPFNum = (slopeInfo.IsLPF24) ? 2 : nLPFNum;
                bTemplate = slopeInfo.IsTemplate;
                sTemplatePath = slopeInfo.TemplatePath;

                xc = new XoverCombination(slopeInfo.Name, slopeInfo.ChannelGroup,
                    nBoxType, slopeInfo.CombinationNum, nChannelOffset, nHPFNum, nLPFNum,
                    bTemplate, sTemplatePath);

                dicTemp[slopeInfo.ChannelGroup] = xc;

            }



            return dicTemp;

        }

        /// <summary>
        /// Recomputes the enable flags in two passes, and the order matters because the second pass
        /// overrides the first. Pass one enables the first N_MAXSLOPENUM switches of every grouped
        /// row, plus the template check box on a run's first row. It never disables anything, so
        /// rows with CombinationNum 0 keep their current flags.
        /// </summary>
        public void SetEnableButton()
        {
            for (int i = 0; i < this.Count; i++)
            {
                XoverSlopeInfo xoverSlopeinfo = this.Items[i];

                if (xoverSlopeinfo.CombinationNum > 0)
                {
                    for (int j = 0; j < XoverSlopeInfo.N_MAXSLOPENUM; j++)
                    {
                        xoverSlopeinfo.SetEnable(j, true);
                    }

                    if (xoverSlopeinfo.ChannelOffset == 0)
                    {
                        xoverSlopeinfo.SetEnable((int)MIDIENABLE.Template, true);
                    }

                }
            }


            // Pass two: a run start that uses a template gets the template button and has the
            // slope switches of all its CombinationNum rows turned off. Every other row has the
            // template button turned off.
            for (int i = 0; i < this.Count; i++)
            {
                XoverSlopeInfo xoverSlopeinfo = this.Items[i];

                if (xoverSlopeinfo.ChannelOffset == 0 && xoverSlopeinfo.IsTemplate)
                {
                        xoverSlopeinfo.IsTemplateBtnEnabled = true;
                        for (int j = 0, nMax = xoverSlopeinfo.CombinationNum; j < nMax; j++)
                        {
                            XoverSlopeInfo xoverSlopeinfo2 = this.Items[i + j];
                            for (int k = 0; k < XoverSlopeInfo.N_MAXSLOPENUM; k++)
                            {
                                xoverSlopeinfo2.SetEnable(k, false);
                            }
                        }
                }
                else
                {
                    xoverSlopeinfo.IsTemplateBtnEnabled = false;
                }
            }
        }


        /// <summary>
        /// Makes the two HPF slopes exclusive. The chosen slope is set before the other is cleared,
        /// so at least one check flag stays set at every step.
        /// </summary>
        public void OnCheckedHPF(int nChannelIndex, bool bHPF24)
        {
            XoverSlopeInfo xoverSlopeinfo = this.Items[nChannelIndex];

            if (bHPF24 == false)
            {
                xoverSlopeinfo.IsHPF12 = true;
                xoverSlopeinfo.IsHPF24 = false;
            }
            else
            {
                xoverSlopeinfo.IsHPF12 = false;
                xoverSlopeinfo.IsHPF24 = true;
            }
        }

        public void OnCheckedLPF(int nChannelIndex, bool bLPF24)
        {
            XoverSlopeInfo xoverSlopeinfo = this.Items[nChannelIndex];

            if (bLPF24 == false)
            {
                xoverSlopeinfo.IsLPF12 = true;
                xoverSlopeinfo.IsLPF24 = false;
            }
            else
            {
                xoverSlopeinfo.IsLPF12 = false;
                xoverSlopeinfo.IsLPF24 = true;
            }
        }

        /// <summary>
        /// Re-checks a box that was just unchecked if no check flag at all is left, including LPF
        /// and template. Example: with only HPF12 set, unchecking it sets HPF12 back to true.
        /// </summary>
        public void OnUncheckedHPF(int nChannelIndex, bool bHPF24)
        {
            XoverSlopeInfo xoverSlopeinfo = this.Items[nChannelIndex];

            if (!bHPF24)
            {
                if (xoverSlopeinfo.IsLastOne())
                {
                    xoverSlopeinfo.IsHPF12 = true;
                }
            }
            else
            {
                if (xoverSlopeinfo.IsLastOne())
                {
                    xoverSlopeinfo.IsHPF24 = true;
                }
            }
        }

        public void OnUncheckedLPF(int nChannelIndex, bool bLPF24)
        {
            XoverSlopeInfo xoverSlopeinfo = this.Items[nChannelIndex];

            if (bLPF24 == false)
            {
                if (xoverSlopeinfo.IsLastOne())
                {
                    xoverSlopeinfo.IsLPF12 = true;
                }
            }
            else
            {
                if (xoverSlopeinfo.IsLastOne())
                {
                    xoverSlopeinfo.IsLPF24 = true;
                }
            }
        }

        /// <summary>
        /// Turns the row's template button on, then lets SetEnableButton recompute every row's
        /// flags.
        /// </summary>
        public void OnCheckedTemplate(int nChannelIndex)
        {
            XoverSlopeInfo xoverSlopeinfo = this.Items[nChannelIndex];
            xoverSlopeinfo.IsTemplateBtnEnabled = true;
            this.SetEnableButton();
        }
        public void OnUncheckedTemplate(int nChannelIndex)
        {
            XoverSlopeInfo xoverSlopeinfo = this.Items[nChannelIndex];
            xoverSlopeinfo.IsTemplateBtnEnabled = false;
            this.SetEnableButton();
        }

        

        /// <summary>
        /// Bracket images indexed by the *_BMP constants below, so the two orders must match.
        /// </summary>
        private static readonly BitmapSource[] m_aryBmp =
        {
            ImageHelper.ConvertToBitmapSource(Properties.Resources.None),
            ImageHelper.ConvertToBitmapSource(Properties.Resources.Single), 
            ImageHelper.ConvertToBitmapSource(Properties.Resources.MultiwayTop), 
            ImageHelper.ConvertToBitmapSource(Properties.Resources.MultiwayMid), 
            ImageHelper.ConvertToBitmapSource(Properties.Resources.MultiwayBottom), 
        };

        private const int NONEWAY_BMP = 0;
        private const int SINGLEWAY_BMP = 1;
        private const int MULTIWAY_TOP_BMP = 2;
        private const int MULTIWAY_MID_BMP = 3;
        private const int MULTIWAY_BOTTOM_BMP = 4;

        /// <summary>
        /// Negative markers, so they cannot be mistaken for a combination size in LayoutImage's
        /// array.
        /// </summary>
        private const int N_MIDWAY = -1;
        private const int N_BOTTOMWAY = -2;

        /// <summary>
        /// Pass one stores each run start's size, marks its inner rows N_MIDWAY and its last row
        /// N_BOTTOMWAY, then jumps past the run. Example: size 3 at index 2 gives ary[2]=3,
        /// ary[3]=-1, ary[4]=-2, and scanning resumes at 5.
        /// </summary>
        private void LayoutImage()
        {
            int[] ary = new int[this.Count];

            //まずリストを作る
            for (int i = 0; i < this.Count; i++)
            {
                ary[i] = this.Items[i].CombinationNum;
                if (ary[i] > 1)
                {
                    for (int j = 1; j < ary[i] - 1; j++)
                    {
                        ary[i + j] = N_MIDWAY;
                    }
                    ary[i + this.Items[i].CombinationNum - 1] = N_BOTTOMWAY;
                    i = i + this.Items[i].CombinationNum - 1;
                }

            }

            for (int i = 0; i < this.Count; i++)
            {
                XoverSlopeInfo xoverInfo = this.Items[i];

                BitmapSource bs = null;
                switch (ary[i])
                {
                    case 1:
                        //シングルチャンネル
                        bs = m_aryBmp[SINGLEWAY_BMP];
                        break;
                    case N_MIDWAY:
                        //マルチチャンネル（2chより下の場合）
                        bs = m_aryBmp[MULTIWAY_MID_BMP];
                        break;
                    case N_BOTTOMWAY:
                        //マルチチャンネル（2chより下の場合）
                        bs = m_aryBmp[MULTIWAY_BOTTOM_BMP];
                        break;
                    case 2:
                    case 3:
                    case 4:
                        //マルチチャンネル
                        bs = m_aryBmp[MULTIWAY_TOP_BMP];
                        break;
                    // Covers 0, which means ungrouped, and any size greater than 4.
                    default:
                        //未設定
                        bs = m_aryBmp[NONEWAY_BMP];
                        break;
                }

                // The bracket becomes the base layer, and CreateImage draws the row's current
                // slope symbol over it.
                xoverInfo.BaseImage = bs;
                xoverInfo.CreateImage();
            }
        }
    }
}
