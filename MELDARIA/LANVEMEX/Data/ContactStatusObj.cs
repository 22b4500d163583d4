using System;
using System.ComponentModel;
using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Per ContactArea statuses object.
    /// </summary>
    public class ContactStatusObj : INotifyPropertyChanged
    {
        /// <summary>
        /// Member : Unit ID.
        /// </summary>
        private UnitIDType m_nUnitID;
        /// <summary>
        /// Member : Current Contact status.
        /// </summary>
        private bool m_bContactStatus;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="nUnitID">The UnitID.</param>
        /// <param name="cai">The area.</param>
        public ContactStatusObj( UnitIDType nUnitID, ContactAreaInfo cai )
        {
            try {
                m_nUnitID = nUnitID;
                ContactAreaInfo = cai;
            } catch ( Exception e ) {
                LoggingHelper.ErrorLog( e );
                throw e;
            }
        }

        /// <summary>
        /// Property : Contact area info.
        /// </summary>
        public ContactAreaInfo ContactAreaInfo { get; private set; }

        /// <summary>
        /// Property : Contact Name Object.
        /// </summary>
        public ContactNameObj NameObj { get { return DataStatic.GetDB( m_nUnitID ).GetContactNameObj( ContactAreaInfo ); } }

        /// <summary>
        /// Contact Status.
        /// </summary>
        public bool ContactStatus { get { return m_bContactStatus; } }

		/// <summary>
		/// Fire property change event.
		/// </summary>
		/// <param name="sPropertyName">The property name.</param>
        public void NotifyPropertyChange(string sPropertyName)
        {
            if ( PropertyChanged != null ) {
                PropertyChanged( this, new PropertyChangedEventArgs( sPropertyName ) );
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        public void ApplyBinStatus( int nBinSlot )
        {
            // PinPos is 1-based: pin 1 reads bit 0 and pin 3 reads bit 2, so 0x0004 sets only pin
            // 3 to on.
            bool b = ((nBinSlot >> ( ContactAreaInfo.PinPos - 1 ) ) & 0x0001) != 0;
            // The change event fires only when the state actually flips, so repeated identical
            // slot values cause no UI updates.
            if ( this.m_bContactStatus != b ) {
                m_bContactStatus = b;
                NotifyPropertyChange( "ContactStatus" );
            }
        }
    }
}
