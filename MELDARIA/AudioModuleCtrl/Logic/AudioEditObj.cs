/*
 * Keeps a unit's audio module settings objects in step with the audio module table, and hands
 * those objects to WPF element trees. The collection constructor reads the RID of each table row,
 * builds two objects per row with start offsets 0 and 2, and then attaches to the table's
 * notifications. When a data adapter for the table is created, its RowUpdated event is hooked.
 * Each updated row then refreshes the objects that share its RID and raises the unit-wide
 * data-changed event. BindAudioModuleObject does all its work in its constructors, passing the
 * object or array to each element that implements the matching binding interface.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using MELDARIA.LANVEMEX.Data;
using MELDARIA.WPFHelper;

namespace MELDARIA.AudioModuleCtrl.Logic
{
    public class AudioModuleObjCollection : ObservableCollection<AudioModuleObj>, MELDARIA.LANVEMEX.Data.ISQLRowUpdate
    {
        public AudioModuleObjCollection(MELDARIA.LANVEMEX.Data.UnitIDType nUnitID) 
        {
            try
            {
                UnitID = nUnitID;
                //建立Audio object
                int[] arrRIDs = MELDARIA.LANVEMEX.Data.DataParam.GetDB(nUnitID).GetInt32Value(AudioModuleObj.TableName, "RID", (Dictionary<string, object>)null);
                foreach (int rid in arrRIDs)
                {
                    // Offset 0 maps to the PHANTOM1/2 and PAD1/2 columns and offset 2 to
                    // PHANTOM3/4 and PAD3/4, so each row yields one object per connector pair.
                    this.Add(new AudioModuleObj(nUnitID, rid, 0));
                    this.Add(new AudioModuleObj(nUnitID, rid, 2));
                }
                Attach();
            }
            catch (Exception ex)
            {
                // Any registration is undone before rethrowing, so a half-built collection leaves
                // no handler attached to the table.
                LoggingHelper.ErrorLog(ex);
                Detach();
                throw ex;
            }
        }

        public MELDARIA.LANVEMEX.Data.UnitIDType UnitID
        {
            get;
            private set;
        }

        void adpt_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            try
            {
                // Both objects built from this row share its RID, so both are notified. Exceptions
                // here are logged and not rethrown, so a bad row does not break the adapter's
                // update.
                int nRID = Convert.ToInt32(e.Row["RID"]);

                foreach (AudioModuleObj obj in this)
                {
                    if (obj.RID == nRID)
                    {
                        obj.OnNotifyDataChanged(e);
                    }
                }
                //偵測到有修改時, 會發送事件通知
                DataParam.GetDB(UnitID).OnDataChanged();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        private void OnNotifyDataAdapter(object sender, MELDARIA.LANVEMEX.Data.NotifyDataAdapterEventArgs e)
        {
            try
            {
                // Hooking when an adapter is created and unhooking when it goes away keeps one
                // handler per adapter. Removing a freshly built delegate works because delegates
                // compare by target and method.
                if (e.IsCreated)
                {
                    e.DataAdapter.RowUpdated += new EventHandler<System.Data.Common.RowUpdatedEventArgs>(adpt_RowUpdated);
                }
                else
                {
                    e.DataAdapter.RowUpdated -= new EventHandler<System.Data.Common.RowUpdatedEventArgs>(adpt_RowUpdated);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
            }
        }

        /// <summary>
        /// Register table changed when Select
        /// </summary>
        public void Attach()
        {
            DataParam.GetDB(UnitID).RegisterNotify(AudioModuleObj.TableName, OnNotifyDataAdapter);
        }

        /// <summary>
        /// unregister table changed event when unselect
        /// </summary>
        public void Detach()
        {
            DataParam.GetDB(UnitID).UnregisterNotify(AudioModuleObj.TableName, OnNotifyDataAdapter);
        }

        public void EnableUpdate(MELDARIA.LANVEMEX.Data.UnitIDType nUnitID)
        {
            Attach();
        }

        public void DisableUpdate()
        {
            Detach();
        }

        /// <summary>
        /// Searches linearly and returns the first object whose physical number and start offset
        /// both match, or null if none does. The physical number is read from the data row on each
        /// comparison.
        /// </summary>
        public AudioModuleObj QueryAudioModuleObj(PhysicalNo nPhysicalNo, int nStartOffset)
        {
            foreach (AudioModuleObj obj in this)
            {
                if (obj.PhysicalNumber == nPhysicalNo && obj.StartOffset == nStartOffset)
                {
                    return obj;
                }
            }
            return null;
        }
    }

    public class BindAudioModuleObject
    {
        public BindAudioModuleObject(AudioModuleObj objAudioModule, FrameworkElement startElement)
        {
            try
            {
                // Only elements implementing the single-object interface are collected, and the
                // as-check below still skips anything else.
                List<FrameworkElement> lstElement = WPFTreeHelper.EnumElements(startElement, typeof(IBindAudioModuleObject));
                foreach (var ele in lstElement)
                {
                    IBindAudioModuleObject iBind = ele as IBindAudioModuleObject;
                    if (iBind != null)
                    {
                        iBind.BindObject(objAudioModule);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        public BindAudioModuleObject(AudioModuleObj[] objects, FrameworkElement startElement)
        {
            try
            {
                // This is the same tree walk as the single-object constructor, but it targets
                // elements that take the whole array.
                List<FrameworkElement> lstElement = WPFTreeHelper.EnumElements(startElement, typeof(IBindAudioModuleObjects));
                foreach (var ele in lstElement)
                {
                    IBindAudioModuleObjects iBind = ele as IBindAudioModuleObjects;
                    if (iBind != null)
                    {
                        iBind.BindObjects(objects);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
    }
}
