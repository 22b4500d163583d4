/*
 * Keeps one observable contact status item per contact in a single contact area of one unit, and
 * keeps each item's on/off state in step with the unit's live status. The constructor builds the
 * items from the area's contact list and then subscribes to the unit status object's DataChanged
 * event. On each event the handler picks the packed bit word for this area and, when it differs
 * from the last word applied, passes it to every item. Each item then takes its own bit from that
 * word. Attach and Detach add and remove that subscription, and both do nothing when called twice
 * in a row.
 */
using System;
using System.Collections.ObjectModel;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class ContactStatusObjCollection : ObservableCollection<ContactStatusObj>
    {
        private UnitIDType UnitID { get; set; }
        private CONTACTAREA ContactArea { get; set; }

        /// <summary>
        /// Member : Actual Statuses object.
        /// </summary>
        protected UnitStatusObj m_objStatus;

        /// <summary>
        /// Last bit word passed to the items. It starts at 0, which matches the items' initial
        /// false state, so a first event carrying 0 correctly changes nothing.
        /// </summary>
        private int BinSlot { get; set; }

        public ContactStatusObjCollection( UnitIDType nUnitID, CONTACTAREA nContactArea )
        {
            try {
                UnitID = nUnitID;
                ContactArea = nContactArea;
                BinSlot = 0;

                // Each contact the area enumerates gets one item, in enumeration order.
                foreach ( var info in ContactAreaInfo.ContactAreaInfoEnumeration( ContactArea ) ) {
                    ContactStatusObj obj = new ContactStatusObj( UnitID, info );
                    if ( obj != null ) {
                        this.Add( obj );
                    }
                }
                // Subscribing only after all items are added means the first DataChanged call sees
                // the complete collection.
                Attach();
            } catch ( Exception e ) {
                LoggingHelper.ErrorLog( e );
                throw e;
            }
        }

        void objStatus_DataChanged( object sender, EventArgs e )
        {
            try {
                int n = 0;
                // Any area other than these four leaves n at 0, which turns every item's status
                // off.
                switch ( ContactArea ) {
                    case CONTACTAREA.Input_Slot7:
                        n = m_objStatus.BinSlot7Inputs;
                        break;
                    case CONTACTAREA.Input_Slot8:
                        n = m_objStatus.BinSlot8Inputs;
                        break;
                    case CONTACTAREA.Output_Slot7:
                        n = m_objStatus.BinSlot7Outputs;
                        break;
                    case CONTACTAREA.Output_Slot8:
                        n = m_objStatus.BinSlot8Outputs;
                        break;
                }

                // For example, a word of 0x05 sets the items with pin positions 1 and 3 to true
                // and all the others to false. Only items whose bit actually changed raise a
                // change notification.
                if ( BinSlot != n ) {
                    foreach ( var item in this ) {
                        item.ApplyBinStatus( n );
                    }
                    BinSlot = n;
                }
            } catch ( Exception ex ) {
                LoggingHelper.ErrorLog( ex );
            }
        }

        /// <summary>
        /// Attach event.
        /// </summary>
        public void Attach()
        {
            // If DataDynamic or its status object is not available yet, m_objStatus stays null, so
            // a later call to Attach tries again.
            if ( m_objStatus == null ) {
                DataDynamic dyn = DataDynamic.GetDB( UnitID );
                if ( dyn != null ) {
                    this.m_objStatus = dyn.GetUnitStatusObj();
                    if ( this.m_objStatus != null ) {
                        this.m_objStatus.DataChanged += new EventHandler( objStatus_DataChanged );
                    }
                }
            }
        }

        /// <summary>
        /// Remove event.
        /// </summary>
        public void Detach()
        {
            if ( m_objStatus != null ) {
                // A new delegate removes the existing handler because delegates compare equal when
                // their target and method are the same.
                m_objStatus.DataChanged -= new EventHandler( objStatus_DataChanged );
                m_objStatus = null;
            }
        }    
    }
}
