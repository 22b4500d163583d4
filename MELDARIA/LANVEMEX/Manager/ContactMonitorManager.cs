/*
 * Shows the contact status of one contact area of a unit, limited to the pins that the unit's
 * hardware actually has. The manager builds and owns its contact status collection from the unit
 * ID and contact area. CreateView passes the box name and the control-module flag to the control,
 * and ViewLoaded binds the filtered objects only when the card is a control module. Physical
 * number, control-module flag, pin count and card name are looked up in the unit's DataConfig
 * database on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.LANVEMEX.Wnd;
using MELDARIA.WPFHelper;
using System.Windows;
using MELDARIA.MeterPanel;

namespace MELDARIA.LANVEMEX.Manager
{
    /// <summary>
    /// Contactモニター表示機能クラス
    /// </summary>
    public class ContactMonitorManager : WindowManagerBase, IWindowManager
    {
        #region メンバー変数

        /// <summary>
        /// Contact Objコレクション
        /// </summary>
        private ContactStatusObjCollection m_lstContactStatusObj;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="nUnitID">Unit ID</param>
        /// <param name="nContactArea">Contact Area</param>
        public ContactMonitorManager(UnitIDType nUnitID, CONTACTAREA nContactArea)
        {
            try
            {
                this.UnitID = nUnitID;
                this.ContactArea = nContactArea;

                // Unlike managers that receive a shared collection, this one creates its own, so
                // Detach releases a collection that this instance built.
                m_lstContactStatusObj = new ContactStatusObjCollection(nUnitID, nContactArea);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// UnitID
        /// </summary>
        public UnitIDType UnitID
        {
            get;
            private set;
        }

        /// <summary>
        /// ContactArea
        /// </summary>
        public CONTACTAREA ContactArea
        {
            get;
            private set;
        }

        /// <summary>
        /// Contact Objectコレクション
        /// </summary>
        public ContactStatusObj[] ContactStatusObjects
        {
            get
            {
                // The pin count depends on the physical card and on whether the area is an output
                // area, so input and output areas of one card can give different limits.
                int nActualPinMaxNum = DataConfig.GetDB(this.UnitID).GetContactPinNum(this.PhysicalNo, ContactAreaInfo.IsOutputContactArea(this.ContactArea));

                List<ContactStatusObj> lstReassignContactObj = new List<ContactStatusObj>();

                //物理ピン数以下に限定しているアイテムのみ表示対象とする
                foreach (var obj in this.m_lstContactStatusObj)
                {
                    // The bound is inclusive: with 8 physical pins, objects at pin positions up to
                    // 8 are kept and any at 9 or higher are dropped.
                    if (obj.ContactAreaInfo.PinPos <= nActualPinMaxNum)
                    {
                        lstReassignContactObj.Add(obj);
                    }
                }

                // A new array is built on each read; the collection itself is not changed.
                return lstReassignContactObj.ToArray();
            }
        }

        /// <summary>
        /// 物理接点情報
        /// </summary>
        public PhysicalNo PhysicalNo
        {
            get
            {
                return ContactAreaInfo.GetPhysicalNo(this.ContactArea);
            }
        }

        /// <summary>
        /// コントロールモジュールか
        /// </summary>
        public bool IsControlModule
        {
            get
            {
                return DataConfig.GetDB(this.UnitID).IsControlModule(this.PhysicalNo);
            }
        }

        /// <summary>
        /// ボックス表示用の名前
        /// </summary>
        public string BoxName
        {
            get
            {
                LANVEMEXCard lanvemexCard = DataConfig.GetDB(this.UnitID).GetLANVEMEXCard(this.PhysicalNo);
                // The name is the physical number's text, two spaces, then the name from the
                // card's attribute.
                return string.Format("{0}", this.PhysicalNo.ToString()) + "  " + string.Format("{0}", CardAttribute.GetAttribute(lanvemexCard).Name);
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// View Loaded時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Views of non-control modules get nothing bound.
                if (this.IsControlModule)
                {
                    // Only views implementing IBindContactStatusObjects are bound; errors are
                    // logged and not rethrown.
                    IBindContactStatusObjects view = e.OriginalSource as IBindContactStatusObjects;
                    if (view != null)
                    {
                        view.BindObjects(this.ContactStatusObjects);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// WindowVisible定義クラスのDetachされた
        /// </summary>
        public void Detach()
        {
            if (m_lstContactStatusObj != null)
            {
                m_lstContactStatusObj.Detach();
                m_lstContactStatusObj = null;
            }
        }

        /// <summary>
        /// Viewクラスの生成
        /// </summary>
        /// <returns>Viewクラス</returns>
        public System.Windows.Controls.UserControl CreateView()
        {
            // BoxName and IsControlModule are evaluated once here, so the control keeps those
            // values even if the configuration changes later.
            ContactMonitorCtrl view = new ContactMonitorCtrl(this.BoxName, this.IsControlModule);
            view.Loaded += this.ViewLoaded;
            view.Unloaded += this.ViewUnloaded;
            return view;
        }

        #endregion
    }
}
