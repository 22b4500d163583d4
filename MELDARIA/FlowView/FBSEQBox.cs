/*
 * Shows an FBS bus EQ box that combines a mode object and a channel of FBS points, bound through
 * two separate BindObject overloads. A channel is taken only when it has points; the box then
 * binds protection, places an FBSBox in the filter border and shows the point count. Copy data is
 * a DBEntity array with the mode entity first, when a mode is bound, then one entity per point.
 * Paste and its check both rely on that first slot. IsOnLineFBSBox reports whether the mode's unit
 * is online.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using MELDARIA.WPFHelper;
using MELDARIA.EQCtrl.Logic;
using MELDARIA.FBSCtrl.Logic;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEXCtrl;

namespace MELDARIA.FlowView
{
    public class FBSEQBox : BoxButton, IBindFBSChnlObject, IBindFBSModeObject
    {
        #region Property
        public FBSModeObj ActiveModeObject { get; private set; }
        public FBSChnlObj ActiveObject { get; private set; }
        #endregion

        #region Constructor
        public FBSEQBox(UnitIDType nUnitID, ChannelAreaInfo cai, int nOrder)
            : base(nUnitID, BOXTYPE.BUS_FBS, cai, nOrder)
        {
            try
            {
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

        #region IBindFBSObject
        public void BindObject(FBSModeObj eqModeData)
        {
            // Only stored here; the mode object is used by copy, paste, clear and the online
            // check.
            ActiveModeObject = eqModeData;
        }

        public void BindObject(FBSChnlObj eqChnlData)
        {
            // A channel with zero points is ignored entirely: ActiveObject stays unset, protection
            // is not bound, and no filter view or count is created.
            if (eqChnlData.EQPointNum > 0)
            {
                ActiveObject = eqChnlData;
                this.SetBinding(ProtectionLevelProperty, BoxProtectionManager.CreateBinding(UnitID, ChArea, Channel, Order));
                
                Border border = m_BoxButton.Template.FindName("m_bdFilter", m_BoxButton) as Border;  
                if (border != null)
                {
                    FBSBox filterBox = new FBSBox();
                    border.Child = filterBox;
                    filterBox.Attach(eqChnlData);
                }

                TextBlock txt_EQ = m_BoxButton.Template.FindName("m_txtEQ", m_BoxButton) as TextBlock;
                if (txt_EQ != null)
                {
                    txt_EQ.DataContext = eqChnlData;
                    txt_EQ.SetBinding(TextBlock.TextProperty, "EQPointNum");
                }
            }
        }
        #endregion

        #region SerializeData
        public override object SerializeData()
        {
            List<DBEntity> lst = new List<DBEntity>();

            // The mode entity goes in slot 0. IsEnablePaste requires slot 0 to be a DBFBSModeEnt,
            // so data copied without a bound mode cannot be pasted into an FBS box.
            if (ActiveModeObject != null)
            {
                DBEntity dbEnt = this.ActiveModeObject.GetDBEntity();
                lst.Add(dbEnt);
            }

            // Reads ActiveObject, which is set only after a channel with at least one point was
            // bound.
            foreach (var o in this.ActiveObject.EQPointList)
            {
                DBEntity dbEnt = o.GetDBEntity();
                lst.Add(dbEnt);
            }

            return lst.ToArray();
        }
        #endregion

        #region PasteBoxData
        public override bool PasteBoxData(System.Windows.IDataObject objData)
        {
            Func<int, FBSPointObj> FindMatchedEQPoint = (nOrderNo =>
            {
                foreach (FBSPointObj point in this.ActiveObject.EQPointList)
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
                    // Slot 0 goes to the mode object; IsEnablePaste has already required it to be
                    // a mode entity.
                    var dbFBSMode = dbEntAry[0] as DBFBSModeEnt;
                    if (dbFBSMode != null)
                    {
                        this.ActiveModeObject.Paste(dbFBSMode);
                    }

                    // The loop walks the whole array again: the mode entry is not a DBFBSEnt and
                    // is skipped, and the rest match points by EORDER. Unmatched entries are
                    // dropped and true is still returned.
                    foreach (var ent in dbEntAry)
                    {
                        var dbFBSEnt = ent as DBFBSEnt;
                        if (dbFBSEnt != null)
                        {
                            FBSPointObj eqPoint = FindMatchedEQPoint(dbFBSEnt.EORDER);
                            if (eqPoint != null)
                            {
                                eqPoint.Paste(ent);
                            }
                        }
                    }
                    
                    return true;
                }
            }

            return false;
        }

        #endregion

        public override void ClearBoxData()
        {
            // The mode is reset only if bound; the points are then reset, which needs a bound
            // channel.
            if (this.ActiveModeObject != null)
            {
                this.ActiveModeObject.ClearData();
            }
            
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
                    if (dbEntAry != null)
                    {
                        // There is no check on the number of entries; only the type of slot 0
                        // decides.
                        DBFBSModeEnt dbFBSModeEnt = dbEntAry[0] as DBFBSModeEnt;
                        if (dbFBSModeEnt != null)
                        {
                            return true;
                        }
                    }
                }
            
            return false;
        }

        public override bool IsOnLineFBSBox()
        {
            if (this.ActiveModeObject != null)
            {
                // False when no mode is bound or its unit is in any connection state other than
                // Online.
                if (DataDynamic.GetDB(ActiveModeObject.UnitID).GetConnectState() == ConnectState.Online)
                {
                    return true;
                }
            }

            return false;
        }

    }
}
