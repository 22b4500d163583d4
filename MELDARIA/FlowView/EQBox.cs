/*
 * Shows an EQ channel as a box holding a filter view plus the EQ point count. BindObject binds
 * protection, puts a new FilterBox into the template's filter border with the channel attached,
 * and binds the count text. Copying yields one entity per EQ point. Pasting matches entities back
 * to points by EORDER, and clearing resets every point. Paste is allowed only while editing is
 * permitted and the copied array is no longer than this channel's point count.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using MELDARIA.WPFHelper;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.FlowView
{
	/// <summary>
	/// EQ box. The same class serves more than one box type, and an IN_FILTER box adds a stricter
	/// paste check.
	/// </summary>
	public class EQBox: BoxButton, IBindEQChnlObject
	{
        #region Property
        public EQChnlObj ActiveObject { get; private set; }
        #endregion

        #region Constructor
        public EQBox(UnitIDType nUnitID, BOXTYPE nBoxType, ChannelAreaInfo cai, int nOrder)
            :base(nUnitID, nBoxType, cai, nOrder)
        {
            try
            {
                // FindResource throws if the key is missing; the error is logged and rethrown so
                // construction fails.
                ControlTemplate ct = this.FindResource("ControlTemplate_EQBox") as ControlTemplate;
                m_BoxButton.Template = ct;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);

                throw ex;
            }
        }
        #endregion

        #region IBindEQChnlObject
        public void BindObject(EQChnlObj eqChnlData)
        {
            ActiveObject = eqChnlData;
            this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(UnitID, ChArea, Channel, Order));

            // A new FilterBox replaces whatever the border held, so binding again gives a fresh
            // view attached to the new channel.
            Border border = m_BoxButton.Template.FindName("m_bdFilter", m_BoxButton) as Border;
            if (border != null)
            {
                FilterBox filterBox = new FilterBox();
                border.Child = filterBox;
                filterBox.Attach(eqChnlData);
            }
            
            TextBlock txt_EQ = m_BoxButton.Template.FindName("m_txtEQ", m_BoxButton) as TextBlock;
            if (txt_EQ != null)
            {
                // This box sets no DataContext of its own, so the text block is given the channel
                // directly.
                txt_EQ.DataContext = eqChnlData;
                txt_EQ.SetBinding(TextBlock.TextProperty, "EQPointNum");
            }
        }
        #endregion
        
        public override object SerializeData()
        {
            // Entities follow EQPointList order, in the DBEntity[] shape PasteBoxData and
            // IsEnablePaste read back.
            List<DBEntity> lst = new List<DBEntity>();

                foreach (var o in this.ActiveObject.EQPointList)
                {
                    DBEntity dbEnt = o.GetDBEntity();
                    lst.Add(dbEnt);
                }

            return lst.ToArray();
        }

        public override bool PasteBoxData(System.Windows.IDataObject objData)
        {
            // Returns the first point whose GetEOrder equals the order number, or null when none
            // does.
            Func<int, EQPointObj> FindMatchedEQPoint = (nOrderNo => 
                {
                    foreach (var point in this.ActiveObject.EQPointList)
                    {
                        if (nOrderNo == point.GetEOrder())
                        {
                            return point;
                        }
                    }

                    return null;
                });
            
            if (IsEnablePaste(objData))
            {
                object obj = objData.GetData(DataConst.GetBoxButtonDataFormats(BoxType));
                DBEntity[] dbEntAry = obj as DBEntity[];
                if (dbEntAry != null)
                {
                    // Entries are matched by EORDER, not position: EORDER 1, 2 and 5 pasted onto
                    // points ordered 1 to 4 update points 1 and 2 and skip 5. True is returned
                    // even if nothing matched.
                    foreach (var ent in dbEntAry)
                    {
                        var dbEQEnt = ent as DBEQEnt;
                        EQPointObj eqPoint = FindMatchedEQPoint(dbEQEnt.EORDER);
                        if (eqPoint != null)
                        {
                            eqPoint.Paste(ent);
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        public override void ClearBoxData()
        {
            // Each point is reset on its own.
            foreach (var eqPoint in this.ActiveObject.EQPointList)
            {
                eqPoint.ClearData();
            }
        }

        public override bool IsEnablePaste(System.Windows.IDataObject objData)
        {
            if (this.IsEnableEdit() == false)
            {
                return false;
            }

                if (objData.GetDataPresent(DataConst.GetBoxButtonDataFormats(BoxType)))
                {
                    object obj = objData.GetData(DataConst.GetBoxButtonDataFormats(BoxType));
                    DBEntity[] dbEntAry = obj as DBEntity[];
                    if(dbEntAry != null)
                    {
                        // Only the first entry's type and BOXNO are examined. For an IN_FILTER
                        // target, that entry must have BOXNO 3.
                        DBEQEnt dbEQEnt = dbEntAry[0] as DBEQEnt;
                        if(dbEQEnt != null)
                        {
                            if (BoxType == BOXTYPE.IN_FILTER && dbEQEnt.BOXNO != 3)
                            {
                                return false;
                            }
                        }

                        // Size rule: a channel with 4 points accepts 3 or 4 entries and refuses 5.
                        // If the first entry is not a DBEQEnt, the BOXNO rule is skipped and only
                        // this count decides.
                        if (this.ActiveObject.EQPointNum >= dbEntAry.Length)
                        {
                            return true;
                        }
                    }
                }
            
            return false;
        }
    }
}
