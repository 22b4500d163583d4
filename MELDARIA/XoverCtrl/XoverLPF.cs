/*
 * Implements the low-pass crossover point, which drives two filter sections held in the base
 * class's object array. The constructor gives the first data object delegates that set and read
 * the crossover type, so code holding that object can change the type through this point.
 * SetXoverType looks up, per crossover type, the filter kind for each section plus the Q and alpha
 * indices from the base table. A bitmap table supplies the handle images.
 */
using System;
using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;
using MELDARIA.XoverCtrl.Properties;
using System.Windows;
namespace MELDARIA.XoverCtrl
{
    public class XoverLPF : XoverFlt
    {
        public XoverLPF(EQChnl eqChnl, EQPointObj eqObject1, EQPointObj eqObject2)
            : base(eqChnl, eqObject1, eqObject2)
        {
            try
            {
                XoverFltObj xoverFltObject = eqObject1 as XoverFltObj;
                if (null != xoverFltObject)
                {
                    // Delegates are set only on the first object. The second object gets none and
                    // changes only through SetXoverType.
                    xoverFltObject.m_dlgSetXoverType = SetXoverType;
                    xoverFltObject.m_dlgGetXoverType = GetXoverType;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public void SetXoverType(int nXoverType)
        {
            // An unchanged type does nothing. The type number is the row index into both tables,
            // so it must lie from 0 to 12. For example, type 6 gives LPF12 for section one and
            // LPF6 for section two.
            if (GetXoverType() != nXoverType)
            {
                // The second section is set before the first, and each is skipped if its object is
                // missing or is not a XoverFltObj.
                XoverFltObj xoverFltObject2 = m_aryEQObject[1] as XoverFltObj;
                if (null != xoverFltObject2)
                {
                    // Column 1 of the row feeds the second section, converted to int, with that
                    // section's own Q and alpha indices.
                    xoverFltObject2.SetDataType(Convert.ToInt32(tbRuntimeClass[nXoverType, 1]),
                        XoverFlt.tbQandAlpha[nXoverType].nQ2Index, XoverFlt.tbQandAlpha[nXoverType].nA2Index);
                }

                XoverFltObj xoverFltObject1 = m_aryEQObject[0] as XoverFltObj;
                if (null != xoverFltObject1)
                {
                    xoverFltObject1.SetDataType(Convert.ToInt32(tbRuntimeClass[nXoverType, 0]),
                        XoverFlt.tbQandAlpha[nXoverType].nQ1Index, XoverFlt.tbQandAlpha[nXoverType].nA1Index);
                }
            }
        }

        /// <summary>
        /// Swaps image and clip together, using the index GetImageIndex returns for the focus
        /// state, then calls CalcRect so the point's rectangle follows the new image.
        /// </summary>
        protected override void EQBitmapChange(bool bFocus)
        {
            int imageIndex = GetImageIndex(bFocus);
            this.Source = m_aryEQBmp[imageIndex].Source;
            this.Clip = m_aryEQBmp[imageIndex].Clip;
            this.CalcRect();
        }

        #region FIXED_DATA
        /// <summary>
        /// There are five images, each paired with a mask: pass-through, plain LPF, one-Q and two-Q
        /// variants with their own masks, and a small horizontal point.
        /// </summary>
        private static readonly EQBitmap[] m_aryEQBmp = new EQBitmap[] {
			new EQBitmap(MELDARIA.XoverCtrl.Properties.Resources.Thru, MELDARIA.XoverCtrl.Properties.Resources.EQMask),
            new EQBitmap(MELDARIA.XoverCtrl.Properties.Resources.LPF, MELDARIA.XoverCtrl.Properties.Resources.EQMask),
            new EQBitmap(MELDARIA.XoverCtrl.Properties.Resources.LPF_1Q, MELDARIA.XoverCtrl.Properties.Resources.EQMask_1Q),
            new EQBitmap(MELDARIA.XoverCtrl.Properties.Resources.LPF_2Q, MELDARIA.XoverCtrl.Properties.Resources.EQMask_2Q),
            new EQBitmap(MELDARIA.XoverCtrl.Properties.Resources.SmallPoint_Horz, MELDARIA.XoverCtrl.Properties.Resources.EQMask),
        };

        /// <summary>
        /// There is one row per crossover type, and the two columns give the kinds for section one
        /// and section two. Row 0 leaves both sections pass-through, row 1 uses LPF6 alone and rows
        /// 2 to 5 use LPF12 alone. Rows 6 to 8 pair LPF12 with LPF6, and rows 9 to 12 use LPF12 in
        /// both.
        /// </summary>
        private static readonly FILTERKIND[,] tbRuntimeClass = new FILTERKIND[13, 2] {
            {
                FILTERKIND.Thru,
                FILTERKIND.Thru
            },
            {
                FILTERKIND.LPF6,
                FILTERKIND.Thru
            },
            {
                FILTERKIND.LPF12,
                FILTERKIND.Thru
            },
            {
                FILTERKIND.LPF12,
                FILTERKIND.Thru
            },
            {
                FILTERKIND.LPF12,
                FILTERKIND.Thru
            },
            {
                FILTERKIND.LPF12,
                FILTERKIND.Thru
            },
            {
                FILTERKIND.LPF12,
                FILTERKIND.LPF6
            },
            {
                FILTERKIND.LPF12,
                FILTERKIND.LPF6
            },
            {
                FILTERKIND.LPF12,
                FILTERKIND.LPF6
            },
            {
                FILTERKIND.LPF12,
                FILTERKIND.LPF12
            },
            {
                FILTERKIND.LPF12,
                FILTERKIND.LPF12
            },
            {
                FILTERKIND.LPF12,
                FILTERKIND.LPF12
            },
            {
                FILTERKIND.LPF12,
                FILTERKIND.LPF12
            }
        };
        #endregion
    }
}
