/// 
///	@file	XoverHPF.cs
///	@brief	XOVER_HPF
///	


using System;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.EQCtrl;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.WPFHelper;

namespace MELDARIA.XoverCtrl
{
    /// <summary>
    /// Xover HPF 控制點
    /// </summary>
    public class XoverHPF : XoverFlt
    {
        #region Attribute
        /// <summary>圖示</summary>
        private static readonly EQBitmap[] m_aryEQBmp =  new  EQBitmap[5]      
            {   new EQBitmap(Properties.Resources.Thru, Properties.Resources.EQMask),     // Transparent Filter
                new EQBitmap(Properties.Resources.HPF,Properties.Resources.EQMask),
                new EQBitmap(Properties.Resources.HPF_1Q,Properties.Resources.EQMask_1Q),
                new EQBitmap(Properties.Resources.HPF_2Q,Properties.Resources.EQMask_2Q),
                new EQBitmap(Properties.Resources.SmallPoint_Horz,Properties.Resources.EQMask)// HiddenPoint
            };

        /// <summary>FILTERKIND[Xover Type][Filter 0 / Filter 1]</summary>
        private static readonly FILTERKIND[,] tbRuntimeClass ={
                { FILTERKIND.Thru, FILTERKIND.Thru },  //Thru
                { FILTERKIND.HPF6, FILTERKIND.Thru },   //6
                { FILTERKIND.HPF12, FILTERKIND.Thru },    //12B
                { FILTERKIND.HPF12, FILTERKIND.Thru },    //12W
                { FILTERKIND.HPF12, FILTERKIND.Thru },    //12LR
                { FILTERKIND.HPF12, FILTERKIND.Thru },    //12SQ

                { FILTERKIND.HPF12, FILTERKIND.HPF6 },    //18B
                { FILTERKIND.HPF12, FILTERKIND.HPF6 },    //18W
                { FILTERKIND.HPF12, FILTERKIND.HPF6 },    //18SQ
                { FILTERKIND.HPF12, FILTERKIND.HPF12 },     //24B
                { FILTERKIND.HPF12, FILTERKIND.HPF12 },     //24W
                { FILTERKIND.HPF12, FILTERKIND.HPF12 },     //24LR
                { FILTERKIND.HPF12, FILTERKIND.HPF12 }      //24SQ
        };
        #endregion

        #region CNTR/DSTR
        /// <summary>
        /// Besides the shared XoverFlt callbacks, only stage 0 receives the set-type and get-type
        /// delegates.
        /// </summary>
        public XoverHPF(EQChnl eqChnl, MELDARIA.EQCtrl.Logic.EQPointObj eqObject1, MELDARIA.EQCtrl.Logic.EQPointObj eqObject2)
            : base(eqChnl, eqObject1, eqObject2)
        {
            try
            {
                XoverFltObj pObj1 = eqObject1 as XoverFltObj;
                if (pObj1 != null)
                {
                    pObj1.m_dlgSetXoverType = SetXoverType;
                    pObj1.m_dlgGetXoverType = GetXoverType;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                // Unlike the base constructor, which only logs, this constructor logs and then
                // rethrows, so the caller gets the exception instead of a half-wired point.
                throw ex;
            }
        }
        #endregion

        #region Other Method
        /// <summary>
        /// nXoverType must be 0 to 12, a row of both tables. For example, 9 (24 dB Bessel) sets the
        /// second stage to HPF12 with Q 20 and alpha 6, and the first stage to HPF12 with Q 5 and
        /// alpha 4. GetXoverKind reads this back as 24 dB Bessel.
        /// </summary>
        public void SetXoverType(int nXoverType)
        {
            // Nothing is written when the stages already read back as the requested kind, so
            // repeated calls leave the stage objects untouched.
            if (GetXoverType() != nXoverType)
            {
                // Stage 1 is set before stage 0. For the one-stage kinds, rows 0 to 5, it becomes
                // Thru, which sends GetXoverKind down its one-stage branch.
                XoverFltObj pz = m_aryEQObject[1] as XoverFltObj;
                if (pz != null)
                {
                    pz.SetDataType((int)tbRuntimeClass[nXoverType, 1], tbQandAlpha[nXoverType].nQ2Index, tbQandAlpha[nXoverType].nA2Index);
                }
                XoverFltObj o = m_aryEQObject[0] as XoverFltObj;
                if (o != null)
                {
                    // Stage 0 takes its kind from column 0 of tbRuntimeClass and its Q and alpha
                    // from nQ1Index and nA1Index.
                    o.SetDataType((int)tbRuntimeClass[nXoverType, 0], tbQandAlpha[nXoverType].nQ1Index, tbQandAlpha[nXoverType].nA1Index);
                }
            }
        }
        protected override void EQBitmapChange(bool bFocus)
        {
            // GetImageIndex returns 0 to 4, which picks both the image and its clip mask from the
            // five m_aryEQBmp entries.
            int iBmp = GetImageIndex(bFocus);
            Source = m_aryEQBmp[iBmp].Source;
            Clip= m_aryEQBmp[iBmp].Clip;
            // CalcRect runs after the swap so the position is recomputed with the current state,
            // including the 7-unit left shift used when the Q is selectable.
            CalcRect();
        }
        #endregion
    }
}
