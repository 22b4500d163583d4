/*
 * Wraps CobraNet output selector records. SelectorObjCollection loads one SelectorObj per RID in
 * the selector table, and BindSelectorObject hands a single selector, or the whole collection, to
 * every element in a WPF subtree that implements the matching bind interface. Each SelectorObj
 * identifies its record by destination channel and exposes source area and source channel as
 * bindable properties. Writes go to its own row and, for a stereo channel, to the partner
 * channel's row as well.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.MatrixCtrl.Logic
{
    public class SelectorObjCollection : ObservableCollection<SelectorObj>
    {
        public SelectorObjCollection(UnitIDType nUnitID)
        {
            // The RID list is read with no filter, so every selector record becomes an item.
            int[] aryRID = DataParam.GetDB(nUnitID)
                .GetInt32Value(DataParam.TableName.DBSelector.ToString(), "RID", null);
            foreach (int nRID in aryRID)
            {
                base.Add(new SelectorObj(nUnitID, nRID));
            }
        }

        /// <summary>
        /// Linear search by destination channel; returns the first match, or null when no selector
        /// has that channel.
        /// </summary>
        public SelectorObj QuerySelectorObj(int nChannel)
        {
            foreach (SelectorObj obj in this)
            {
                if (obj.Channel == nChannel)
                    return obj;
            }
            return null;
        }
    }

    public class BindSelectorObject
    {
        public static void Bind(SelectorObj objSelector, FrameworkElement startElement)
        {
            // Elements under startElement whose type implements IBindSelectorObject each receive
            // the same selector; an element that fails the cast is skipped.
            System.Collections.Generic.List<FrameworkElement> aryObj = WPFHelper.WPFTreeHelper.EnumElements(startElement, typeof(IBindSelectorObject));
            foreach (FrameworkElement ele in aryObj)
            {
                IBindSelectorObject info = ele as IBindSelectorObject;
                if (info != null)
                {
                    info.BindObject(objSelector);
                }
            }
        }

        public static void Bind(SelectorObjCollection objects, FrameworkElement startElement)
        {
            // Same walk as above, but for elements that take the whole collection.
            System.Collections.Generic.List<FrameworkElement> aryObj = WPFHelper.WPFTreeHelper.EnumElements(startElement, typeof(IBindSelectorObjects));
            foreach (FrameworkElement ele in aryObj)
            {
                IBindSelectorObjects info = ele as IBindSelectorObjects;
                if (info != null)
                {
                    info.BindObjects(objects);
                }
            }
        }
    }

    /// <summary>
    /// Its channel is the DSTCH column of its own record, and its channel area is always CobraNet
    /// output.
    /// </summary>
    public class SelectorObj : ParamBaseObj
    {
        private const DataParam.TableName TableType = DataParam.TableName.DBSelector;
        private static readonly string TableName = TableType.ToString();
        public SelectorObj(UnitIDType nUnitID, int nRID)
            : base(nUnitID, nRID)
        {

        }

        public COBRASELAREA SrcArea
        {
            get
            {
                return GetSrcArea();
            }
            set
            {
                // Written through SetInt32Value, so a stereo partner gets the same area; both the
                // value and its text are then announced.
                SetSrcArea((int)value);
                NotifyPropertyChange("SrcArea");
                NotifyPropertyChange("SrcAreaText");
            }
        }

        public string SrcAreaText
        {
            get
            {
                // The text is the enum member name.
                return GetSrcAreaString();
            }
        }

        public int SrcChannel
        {
            get
            {
                return GetSrcChannel();
            }
            set
            {
                SetSrcChannel(value);
                NotifyPropertyChange("SrcChannel");
                NotifyPropertyChange("SrcChannelText");
            }
        }

        public string SrcChannelText
        {
            get
            {
                return SrcChannel.ToString();
            }
        }

        protected override BOXTYPE GetBoxType()
        {
            return BOXTYPE.OUT_COBRASELECTOR;
        }

        protected override string GetTableName()
        {
            return TableName;
        }

        protected override CHAREA GetChArea()
        {
            return CHAREA.COBRAOutput;
        }

        protected override int GetChannel()
        {
            return GetInt32Value("DSTCH", 0);
        }

        /// <summary>
        /// Raised when stored data changes so bindings re-read the source area and channel.
        /// </summary>
        public override void OnNotifyDataChanged(object state)
        {
            NotifyPropertyChange("SrcArea");
            NotifyPropertyChange("SrcAreaText");
            NotifyPropertyChange("SrcChannel");
        }
        protected override void SetInt32Value(string sParam, int nValue)
        {
            // Unlike the matrix, the value is copied unchanged: the same parameter is written to
            // the partner record whose DSTCH is Channel + 1 for an odd channel or Channel - 1 for
            // an even one. Example: writing SRCCH on channel 5 also writes it to channel 6.
            DataParam.GetDB(UnitID).SetInt32Value(GetTableName(), sParam, nValue, RID, true);
            if (IsStereo)
            {
                Dictionary<string, object> wheres = GetWhereObj();
                if (wheres.ContainsKey("DSTCH"))
                {
                    if ((Channel & 1) == 1)
                    {
                        wheres["DSTCH"] = Channel + 1;
                    }
                    else
                    {
                        wheres["DSTCH"] = Channel - 1;
                    }
                    DataParam.GetDB(UnitID).SetInt32Value(GetTableName(), sParam, nValue, wheres, true);
                }
            }
        }

        /// <summary>
        /// DSTCH alone keys the record; SetInt32Value swaps it for the partner channel.
        /// </summary>
        public override Dictionary<string, object> GetWhereObj()
        {
            Dictionary<string, object> wheres = new Dictionary<string, object>();
            wheres["DSTCH"] = Channel;
            return wheres;
        }

        public COBRASELAREA GetSrcArea()
        {
            return (COBRASELAREA)GetInt32Value("SRCCHAREA", 0);
        }

        public void SetSrcArea(int nValue)
        {
            SetInt32Value("SRCCHAREA", nValue);
        }

        public string GetSrcAreaString()
        {
            return string.Format("{0}", SrcArea.ToString());
        }

        public int GetSrcChannel()
        {
            return GetInt32Value("SRCCH", 0);
        }

        public void SetSrcChannel(int nValue)
        {
            SetInt32Value("SRCCH", nValue);
        }
    }
}
