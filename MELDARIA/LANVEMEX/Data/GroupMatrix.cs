/*
 * Models the change-safe group of each matrix crosspoint for data binding. Each
 * ChangeSafeGroupMatrixBaseObj names one crosspoint by unit, source area, bus area, channel, bus
 * offset and matrix location, and reads or writes its group through the unit's database on every
 * access. The collection builds one object per crosspoint block across seven source-to-bus area
 * pairs. It also finds one by its coordinates and raises SafeGroup changes for all of them at
 * once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class ChangeSafeGroupMatrixBaseObj : INotifyPropertyChanged
    {
        public ChangeSafeGroupMatrixBaseObj(DataStatic dbStatic, UnitIDType nUnitID, CHAREA nChArea, 
            CHAREA nBusArea, int nChannel, int nOffset, int nLocation)
        {
            // Any exception from the assignments is logged and then rethrown, so a failed
            // construction still reaches the caller.
            try
            {
                DBStatic = dbStatic;
                UnitID = nUnitID;
                ChArea = nChArea;
                BusArea = nBusArea;
                Channel = nChannel;
                Offset = nOffset;
                Location = nLocation;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// データベースインスタンスへの参照
        /// </summary>
        protected DataStatic DBStatic { get; private set; }

        public UnitIDType UnitID { get; private set; }

        public CHAREA ChArea { get; private set; }

        public int Channel { get; private set; }

        public CHAREA BusArea { get; private set; }

        public int Offset { get; private set; }

        public int Location { get; private set; }

        public ChangeSafeGroup SafeGroup
        {
            // Fetched from DataStatic.GetDB(UnitID) on each access, not through the DBStatic
            // instance given to the constructor; the setter raises no event, so
            // NotifyUpdatedSafeGroup must follow a write.
            get { return DataStatic.GetDB(UnitID).GetChangeSafeGroupMatrix(ChArea, BusArea, Channel, Offset, Location); }
            set { DataStatic.GetDB(UnitID).SetChangeSafeGroupMatrix(ChArea, BusArea, Channel, Offset, Location, value); }
        }

        #region Notify Method

        /// <summary>
        /// プロパティ変更時に渡すデリゲート
        /// </summary>
        private PropertyChangedEventHandler m_eventHandler;

        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            // The Synchronized attribute makes each accessor lock on this instance, so concurrent
            // subscribe and unsubscribe calls cannot lose a handler.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                m_eventHandler += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_eventHandler -= value;
            }
        }

        /// <summary>
        /// プロパティを変更したことをNotifyする
        /// </summary>
        public void NotifyPropertyChange(string sPropertyName)
        {
            // With no subscribers the field is null, and the check keeps the call from throwing
            // when nothing is bound.
            if (m_eventHandler != null)
            {
                m_eventHandler(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        public void NotifyUpdatedSafeGroup()
        {
            NotifyPropertyChange("SafeGroup");
        }

        #endregion
    }

    /// <summary>
    /// Filled once in the constructor; entries follow the order of the area pairs, then source
    /// channel, bus block and matrix location.
    /// </summary>
    public class ChangeSafeGroupMatrixBaseObjCollection : List<ChangeSafeGroupMatrixBaseObj>
    {
        public ChangeSafeGroupMatrixBaseObjCollection(DataStatic dbStatic, UnitIDType nUnitID)
        {
            {
                Action<CHAREA, CHAREA> setupAction = (nChArea, nBusArea) =>
                    {
                        foreach (int nChannel in DataConst.MaxChannelEnumeration(nChArea))
                        {
                            foreach (int nChannelOn in DataConst.MaxChannelEnumeration(nBusArea))
                            {
                                // Keeps only bus channels 1, 5, 9 and so on, one per block of
                                // four, so each entry stands for a block of bus channels rather
                                // than a single one.
                                if ((nChannelOn & 3) == 1)
                                {
                                    // Block index from the block's first channel: channel 1 gives
                                    // offset 0, 5 gives 1, 9 gives 2.
                                    int nOffset = (nChannelOn - 1) / 4;

                                    foreach (int nMatrixLocation in DBMatrix.MatrixLocationEnumeration())
                                    {
                                        Add(new ChangeSafeGroupMatrixBaseObj(dbStatic, nUnitID, nChArea, nBusArea,
                                            nChannel, nOffset, nMatrixLocation));
                                    }
                                }
                            }
                        }
                    };

                // Only these seven source-to-bus pairings get entries, so
                // QueryChangeSafeGroupMatrixBaseObj returns null for any other pairing.
                setupAction(CHAREA.Input, CHAREA.AudioBus);
                setupAction(CHAREA.COBRAInput, CHAREA.AudioBus);
                setupAction(CHAREA.Output, CHAREA.AudioBus);
                setupAction(CHAREA.Output, CHAREA.ExtInBus);
                setupAction(CHAREA.Output, CHAREA.CobraBus);
                setupAction(CHAREA.COBRAOutput, CHAREA.AudioBus);
                setupAction(CHAREA.COBRAOutput, CHAREA.ExtInBus);
            }
        }

        /// <summary>
        /// Linear scan over every entry, returning the first whose five coordinates all match, or
        /// null when none does.
        /// </summary>
        public ChangeSafeGroupMatrixBaseObj QueryChangeSafeGroupMatrixBaseObj(CHAREA nChArea,
            CHAREA nBusArea, int nChannel, int nOffset, int nLocation)
        {
            foreach (ChangeSafeGroupMatrixBaseObj g in this)
            {
                if (g.ChArea == nChArea && g.BusArea == nBusArea && g.Channel == nChannel && g.Offset == nOffset && g.Location == nLocation)
                {
                    return g;
                }
            }

            return null;
        }

        public void NotifyUpdatedSafeGroupAll()
        {
            {
                foreach (ChangeSafeGroupMatrixBaseObj g in this)
                {
                    g.NotifyUpdatedSafeGroup();
                }
            }
        }
    }
}
