/*
 * Presents the status, sampling rate and emphasis of one module row, identified by unit and RID,
 * for data binding. The values are read from the module sync status table each time a property is
 * read. OnNotifyDataChanged, called by ModuleStatusObjCollection when the row is updated, tells
 * bindings to read all six properties again.
 */
using System;
using System.Windows;
using System.Data.Common;
using System.ComponentModel;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class ModuleStatusObj : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared with ModuleStatusObjCollection, which selects and watches the same table.
        /// </summary>
        public static readonly string TableName = DataDynamic.TableName.DBStatusModuleSync.ToString();   

        public ModuleStatusObj(UnitIDType nUnitID, int nRID, PhysicalNo nPhysicalNo, int nOffset)
        {
            try
            {
                UnitID = nUnitID;
                RID = nRID;
                PhysicalNo = nPhysicalNo;
                Offset = nOffset;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        protected UnitIDType UnitID
        {
            get;
            private set;
        }

        public int RID
        {
            get;
            private set;
        }
        
        public PhysicalNo PhysicalNo
        {
            get;
            private set;
        }

        public int Offset
        {
            get;
            private set;
        }

        /// <summary>
        /// The stored integer is cast to the enum without a range check, so an undefined value
        /// passes through as a plain number.
        /// </summary>
        public AE_STATUS Status
        {            
            get 
            {
                return (AE_STATUS)GetParam("STATUS");
            }
        }

        public AE_FS FS
        {
            get 
            {
                return (AE_FS)GetParam("FS");
            }
        }

        public EMPHASIS Emphasis
        {
            get 
            {
                return (EMPHASIS)GetParam("PRE_EMP");
            }
        }
        
        /// <summary>
        /// Each text property goes through its enum getter, so every read performs another table
        /// lookup.
        /// </summary>
        public string StatusText
        {
            get { return LabeledEnumAttribute.GetLabel(Status); }
        }

        public string FSText
        {
            get { return LabeledEnumAttribute.GetLabel(FS); }
        }

        public string EmphasisText
        {
            get { return LabeledEnumAttribute.GetLabel(Emphasis); }
        }

        /// <summary>
        /// Calls GetDB for this object's unit on every read and looks up the column for this RID.
        /// </summary>
        private int GetParam(string sParamName)
        {
            return DataDynamic.GetDB(UnitID).GetInt32Value(TableName, sParamName, 0, RID);
        }

        /// <summary>
        /// The argument is not read; all six names are raised, including the text properties that
        /// derive from the first three.
        /// </summary>
        public void OnNotifyDataChanged(Object state)
        {
            NotifyPropertyChange("Status");
            NotifyPropertyChange("FS");
            NotifyPropertyChange("Emphasis");
            NotifyPropertyChange("StatusText");
            NotifyPropertyChange("FSText");
            NotifyPropertyChange("EmphasisText");
        }

        public void NotifyPropertyChange(String sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;
    }
}
