/*
 * Shows one ContactAssign row per contact-closure pin of a unit's slot, for either input or
 * output, and keeps pin settings consistent while they are edited. The constructor asks DataConfig
 * for the pin count, reads each pin's stored setting, and resets settings whose target is gone. It
 * builds a row and a separate backup ContactInfo for each pin. Row events keep a VolumeUp pin and
 * the VolumeDown pin after it in step, and pass ConsoleSwitch rows to a caller-supplied delegate.
 * Each event then copies the changed field into the backup. Apply writes changed rows back to
 * DataStatic. The lookup methods search the rows or the backups with a caller-supplied predicate
 * and return unit-wide pin numbers, where Slot8 is offset by 24.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.SettingWindow
{
    /// <summary>
    /// Interaction logic for ContactClosureCtrl.xaml
    /// </summary>
    public partial class ContactClosureCtrl : System.Windows.Controls.UserControl
    {

        #region Private Member
        /// <summary>
        /// Rows in pin order, so list index i holds pin i+1. Every handler relies on this when it
        /// turns No into an index.
        /// </summary>
        private List<ContactAssign> m_lstContactAssign;
        /// <summary>
        /// Backups in the same pin order as the rows. Each handler updates a backup only after
        /// acting, so during a FunctionChanged event the backup still holds the pin's function from
        /// before the change.
        /// </summary>
        private List<ContactInfo> m_lstContactInfoBackUp;
        /// <summary>
        /// Called with the changed row and this slot whenever a ConsoleSwitch row changes its
        /// function, control, position or selection.
        /// </summary>
        private Action<ContactAssign, PhysicalNo> m_dlgInitOriginContactInfoForConsoleSwitch;
        #endregion Private Member

        #region Constructor/Destructor
        public ContactClosureCtrl(UnitIDType nUnitID, 
                                  PhysicalNo nPhysicalNo, 
                                  bool bOutput,
                                  Action< ContactAssign, PhysicalNo > dlgInitOriginContactInfoForConsoleSwitch )
        {
            try
            {
                InitializeComponent();

                UnitID = nUnitID;
                PhysicalNo = nPhysicalNo;
                this.bOutput = bOutput;

                m_dlgInitOriginContactInfoForConsoleSwitch = dlgInitOriginContactInfoForConsoleSwitch;
                
                m_lstContactAssign = new List<ContactAssign>();
                m_lstContactInfoBackUp = new List<ContactInfo>();
                // A pin count of zero leaves the panel and both lists empty.
                int cuNumberOfPins = DataConfig.GetDB( UnitID ).GetContactPinNum( PhysicalNo, bOutput );
                for( int nContactNo = 1; nContactNo <= cuNumberOfPins; nContactNo ++ )
                {
                    ContactClosureInfo cInfo = CheckAndGetContactClosureInfo( nContactNo );
                    // The row and the backup are built as two distinct ContactInfo instances from
                    // the same stored setting, so row edits go to the row's instance and the
                    // backup is changed only by the handlers.
                    ContactInfo cc = new ContactInfo( nContactNo,cInfo);
                    m_dpItemList.Children.Add( CreateContactAssign( cc ) );
                    ContactInfo backUp = new ContactInfo( nContactNo, cInfo );
                    m_lstContactInfoBackUp.Add( backUp);

                }

                 //Set ContactClosureCtrl SP Text.
                m_txtNo.Text = Properties.Resources.H_No;
                m_txtFunction.Text = Properties.Resources.H_Function;
                m_txtParameter.Text = Properties.Resources.H_Parameter;
                m_txtControl.Text = Properties.Resources.H_Control;
                m_txtPosition.Text = Properties.Resources.H_Position;
                m_txtSelection.Text = Properties.Resources.H_Selection;          
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog( ex );
                throw ex;
            }
        }
        #endregion Constructor/Destructor

        #region Public Property
        public UnitIDType UnitID
        {
            get;
            private set;
        }
        
        public PhysicalNo PhysicalNo
        {
            get;
            private set;
        }
        public bool bOutput
        {
            get;
            private set;
        }

        /// <summary>
        /// Looks up the card for this slot on each read. The dictionary indexer throws
        /// KeyNotFoundException if the slot has no entry.
        /// </summary>
        public LANVEMEXCard LANVEMEXCard
        {
            get
            {
                Dictionary<PhysicalNo, LANVEMEXCard> dic = DataConfig.GetDB( UnitID ).GetPhysicalInfo();
                LANVEMEXCard card = dic[ PhysicalNo ];
                return card;
            }
        }

        public List<ContactAssign> lstContactAssign 
        {       
            get{return m_lstContactAssign;}
        }
        #endregion Public Property

        #region Private Event Method
        /// <summary>
        /// "No" is 1-based, so index - 1 is the changed pin and index is the pin after it.
        /// VolumeUp uses that next pin as its paired VolumeDown pin. On the last pin, index is past the end of
        /// the list and the access throws; the catch below logs it.
        /// </summary>
        void cAssign_FunctionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                ContactAssign contact = sender as ContactAssign;
                // index is No, which is 1-based. The handlers use index - 1 for this pin, index
                // for the next pin, and index - 2 for the previous pin.
                int index = contact.ContactInfo.No;

                // When the pin's previous function was VolumeUp, the pin after it loses its paired
                // force-stop role.
                if( m_lstContactInfoBackUp[ index - 1 ].Function == CCFunction.IF_VolumeUp )
                {
                    m_lstContactAssign[ index].ContactInfo.Function = CCFunction.None;
                    m_lstContactInfoBackUp[ index ].Function = CCFunction.None;
                }

                // Choosing VolumeUp turns the next pin into VolumeDown automatically.
                if ( contact.ContactInfo.Function == CCFunction.IF_VolumeUp )
                {
                    m_lstContactAssign[ index ].ContactInfo.Function = CCFunction.IF_VolumeDown;
                    m_lstContactInfoBackUp[ index ].Function = CCFunction.IF_VolumeDown;
                }

                // Passes the changed row to the caller's ConsoleSwitch handling.
                if( contact.ContactInfo.Function == CCFunction.OF_ConsoleSwitch )
                {
                    m_dlgInitOriginContactInfoForConsoleSwitch( contact, PhysicalNo );
                }
                
                // The backup is updated last, on purpose. The VolumeUp test above must see the
                // function from before this change.
                m_lstContactInfoBackUp[ index - 1 ].Function = m_lstContactAssign[ index - 1].ContactInfo.Function;
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog( ex );
            }
        }
        /// <summary>
        /// Control changes affect no paired pin. The handler only notifies for ConsoleSwitch and
        /// records the new control in the backup.
        /// </summary>
        void cAssign_ControlChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                ContactAssign contact = sender as ContactAssign;
                int index = contact.ContactInfo.No;

                if( contact.ContactInfo.Function == CCFunction.OF_ConsoleSwitch )
                {
                    m_dlgInitOriginContactInfoForConsoleSwitch( contact, PhysicalNo );
                }

                m_lstContactInfoBackUp[ index - 1 ].Control = m_lstContactAssign[ index -1 ].ContactInfo.Control;                
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog( ex );
            }
        }
        /// <summary>
        /// A VolumeUp pin and the VolumeDown pin after it share the same position, with selection
        /// reset to 1. Editing either pin updates the other.
        /// </summary>
        void cAssign_PositionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                ContactAssign ca = sender as ContactAssign;
                int index = ca.ContactInfo.No;

                // For example, moving VolumeUp on pin 4 to a new position copies that position to
                // pin 5 and sets selection 1 on both pins.
                if( ca.ContactInfo.Function == CCFunction.IF_VolumeUp )
                {
                    m_lstContactAssign[ index - 1 ].ContactInfo.Selection = 1;
                    m_lstContactAssign[ index ].ContactInfo.Position = ca.ContactInfo.Position;
                    m_lstContactAssign[ index ].ContactInfo.Selection = 1;
                }
                else if ( ca.ContactInfo.Function == CCFunction.IF_VolumeDown )
                {
                    // index - 2 is the pin before this one, which is the VolumeUp pin of the pair. On
                    // pin 1 this index is negative and throws.
                    m_lstContactAssign[ index - 2 ].ContactInfo.Position = ca.ContactInfo.Position;
                }

                // For these functions a new position starts from selection 1.
                if ( ca.ContactInfo.Function == CCFunction.IF_ChannelOnOff ||
                     ca.ContactInfo.Function == CCFunction.OF_ChannelOnOff ||
                     ca.ContactInfo.Function == CCFunction.OF_ConsoleSwitch )
                {
                    m_lstContactAssign[ index - 1 ].ContactInfo.Selection = 1;
                }

                if( ca.ContactInfo.Function == CCFunction.OF_ConsoleSwitch )
                {
                    m_dlgInitOriginContactInfoForConsoleSwitch( ca, PhysicalNo );
                }

                // Records the position in the backup after any paired pin has been adjusted.
                m_lstContactInfoBackUp[ index - 1 ].Position = m_lstContactAssign[ index - 1].ContactInfo.Position;               
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog( ex );
            }
        }
        /// <summary>
        /// Selection is kept in step across a VolumeUp/VolumeDown pair in the same way as position.
        /// </summary>
        void cAssign_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                ContactAssign ca = sender as ContactAssign;
                int index = ca.ContactInfo.No;

                // For example, VolumeUp on pin 4 with selection 3 sets pin 5 to 3, and VolumeDown
                // on pin 5 sets pin 4 to 3. VolumeUp on the last pin or VolumeDown on pin 1
                // throws, and the catch logs it.
                if( ca.ContactInfo.Function == CCFunction.IF_VolumeUp )
                {
                    m_lstContactAssign[ index ].ContactInfo.Selection = ca.ContactInfo.Selection;
                }
                else if( ca.ContactInfo.Function == CCFunction.IF_VolumeDown )
                {
                    m_lstContactAssign[ index - 2 ].ContactInfo.Selection = ca.ContactInfo.Selection;
                }

                if( ca.ContactInfo.Function == CCFunction.OF_ConsoleSwitch )
                {
                    m_dlgInitOriginContactInfoForConsoleSwitch( ca, PhysicalNo );
                }

                // Records this pin's selection in its backup. The backup of the paired pin is not
                // touched here.
                m_lstContactInfoBackUp[ index - 1 ].Selection =  m_lstContactAssign[ index - 1].ContactInfo.Selection;
            }
            catch(Exception ex)
            {
                LoggingHelper.ErrorLog( ex );
            }
        }
        #endregion Private Event Method

        #region Private Method
        /// <summary>
        /// Reads a pin's stored setting and resets it to NoFunction when the target it points to is
        /// no longer available. For the volume and channel on/off functions that means the channel
        /// area; for module functions, the stereo input module; for ConsoleSwitch, the console ID. A reset is
        /// written back at once and raises OnDataChanged.
        /// </summary>
        private ContactClosureInfo CheckAndGetContactClosureInfo( int nContactNo )
        {
            // Reads the stored setting. A pin with no function is returned unchecked.
            ContactClosureInfo info = DataStatic.GetDB( UnitID ).GetContactClosureInfo( PhysicalNo, bOutput, nContactNo );
            if( info.Function != CCFunction.None )
            {
                bool bCleared = false;
                switch( info.Function )
                {
                    case CCFunction.IF_VolumeUp:
                    case CCFunction.IF_VolumeDown:
                    case CCFunction.IF_ChannelOnOff:
                    case CCFunction.OF_ChannelOnOff:
                        {
                            // Position is read as a channel area and Selection as the index within
                            // it. Together they name the channel the pin controls.
                            if( !DataConfig.GetDB( UnitID ).IsEnableChannelAreaInfo( ChannelAreaInfo.GetChannelAreaInfo( (CHAREA)info.Position, info.Selection ) ) )
                            {
                                bCleared = true;
                            }
                            break;
                        }
                    case CCFunction.IF_ModuleCtrl:
                    case CCFunction.OF_ModuleCtrl:
                        {
                            // For module functions, Position holds the slot number of the target
                            // module.
                            if( !DataConfig.GetDB( UnitID ).IsStereoInputModule( (PhysicalNo)info.Position ) )
                            {
                                bCleared = true;
                            }
                            break;
                        }
                    
                    case CCFunction.OF_ConsoleSwitch:
                        {
                            if( !DataStatic.IsEnableConsoleID( (ConsoleIDType)info.Position ) )
                            {
                                bCleared = true;
                            }
                            break;
                        }
                }
                if( bCleared )
                {
                    // A cleared setting zeroes every field, and this cleared value is what the row
                    // is built from.
                    info = new ContactClosureInfo( CCFunction.None, 0, 0, 0, 0 );
                    DataStatic.GetDB( UnitID ).SetContactClosureInfo( PhysicalNo, bOutput, nContactNo, info );
                    DataParam.GetDB( UnitID ).OnDataChanged();              
                }
            }
            return info;
        }
        private ContactAssign CreateContactAssign( ContactInfo ci )
        {
            // Each row is added to m_lstContactAssign as it is created, so creation order sets the
            // list index. The constructor creates rows from pin 1 upward.
            ContactAssign ca = new ContactAssign( UnitID, PhysicalNo, bOutput, ci );
            
            m_lstContactAssign.Add( ca );
            ca.FunctionChanged += new RoutedEventHandler( cAssign_FunctionChanged );
            ca.ControlChanged += new RoutedEventHandler( cAssign_ControlChanged );
            ca.PositionChanged += new RoutedEventHandler( cAssign_PositionChanged );
            ca.SelectionChanged += new RoutedEventHandler( cAssign_SelectionChanged );
            ca.Margin = new Thickness( 10, 3, 5, 2 );
            DockPanel.SetDock( ca, Dock.Top );
            return ca;
        }
        #endregion Private Method

        #region Public Method
        /// <summary>
        /// Compares each row with the stored setting through Equals on all five fields. Only rows
        /// that differ are written. Returns true if at least one pin was written, false if none.
        /// The backups are not changed here.
        /// </summary>
        public bool Apply()
        {
            bool bReturn = false;
            foreach( ContactAssign ca in lstContactAssign )
            {
                ContactClosureInfo ccNew = new ContactClosureInfo( ca.ContactInfo.Function, ca.ContactInfo.Parameter,
                                         ca.ContactInfo.Control, ca.ContactInfo.Position, ca.ContactInfo.Selection );
                ContactClosureInfo ccOld = DataStatic.GetDB(UnitID ).GetContactClosureInfo( PhysicalNo, bOutput, ca.ContactInfo.No );
                if( !ccNew.Equals( ccOld ) )
                {
                    DataStatic.GetDB( UnitID ).SetContactClosureInfo( PhysicalNo, bOutput, ca.ContactInfo.No, ccNew );
                    bReturn = true;
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Returns the first pin that matches infoOrigin, as a pin number across the whole unit.
        /// Slot8 pins come after the first 24, so Slot8 pin 3 is returned as 27. Returns 0 when nothing
        /// matches. When bOld is true, the pre-edit backups are searched instead of the current
        /// rows.
        /// </summary>
        public int GetMasterPhysicalPinNo( ContactInfo infoOrigin, 
                                           Func< ContactInfo, ContactInfo, bool > dlgIsTheSameContactInfo,
                                           bool bOld )
        {
            // Returns the first match in pin order from whichever list bOld picks.
            if( !bOld )
            {
                foreach( ContactAssign ca in m_lstContactAssign )
                {
                    if( dlgIsTheSameContactInfo( ca.ContactInfo, infoOrigin ) )
                    {
                        return ca.ContactInfo.No + (PhysicalNo == PhysicalNo.Slot8 ? 24 : 0);  
                    }
                }
            }
            else
            {
                foreach( ContactInfo docOld in m_lstContactInfoBackUp )
                {
                    if( dlgIsTheSameContactInfo( docOld, infoOrigin ) )
                    {
                        return docOld.No + (PhysicalNo == PhysicalNo.Slot8 ? 24 : 0); 
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Same search as GetMasterPhysicalPinNo, but when bSameSlot is true the pin whose No
        /// equals infoOrigin.No is skipped, so the origin does not match itself. For example, on
        /// Slot8 with origin pin 5 and matches on pins 5 and 9, the result is 9 + 24 = 33.
        /// </summary>
        public int GetFirstSlavePhysicalPinNo( ContactInfo infoOrigin ,
                                               bool bSameSlot,
                                               Func<ContactInfo, ContactInfo, bool> dlgIsTheSameContactInfo,
                                               bool bOld )
        {
            if( !bOld )
            {
                foreach( ContactAssign ca in m_lstContactAssign )
                {
                    if( bSameSlot == false ||
                       ca.ContactInfo.No != infoOrigin.No )
                    {
                        if( dlgIsTheSameContactInfo( ca.ContactInfo, infoOrigin ) )
                        {
                            return ca.ContactInfo.No + (PhysicalNo == PhysicalNo.Slot8 ? 24 : 0);                           
                        }
                    }
                }
            }
            else
            {
                foreach( ContactInfo docOld in m_lstContactInfoBackUp )
                {
                    if( bSameSlot == false ||
                       docOld.No != infoOrigin.No )
                    {
                        if( dlgIsTheSameContactInfo( docOld, infoOrigin ) )
                        {
                            return docOld.No + (PhysicalNo == PhysicalNo.Slot8 ? 24 : 0);
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns a 24-element array indexed by pin number - 1. Non-matching pins are left null,
        /// and the same-slot origin pin is skipped as in GetFirstSlavePhysicalPinNo. A pin number
        /// above 24 would throw IndexOutOfRangeException.
        /// </summary>
        public ContactAssign[] GetSlaveContactAssign( ContactInfo infoOrigin,
                                                      bool bSameSlot,
                                                      Func< ContactInfo, ContactInfo, bool > dlgIsTheSameContactInfo )
        {
            ContactAssign[] ca = new ContactAssign[24];
            foreach( ContactAssign cav in m_lstContactAssign )
            {
                if( bSameSlot == false ||
                cav.ContactInfo.No != infoOrigin.No )
                {
                    if( dlgIsTheSameContactInfo( cav.ContactInfo, infoOrigin ) )
                    {
                        ca[ cav.ContactInfo.No - 1 ] = cav;
                    }
                }
            }
            return ca;              
        }

        /// <summary>
        /// Turns a unit-wide pin number back into a backup index, reversing the Slot8 offset of 24.
        /// For example, 27 on Slot8 becomes index 2.
        /// </summary>
        public ContactInfo GetOldContactInfo( int nPhysicalPinNo )
        {
           // A pin number that is not on this slot gives an index outside the backup list, and the
           // list indexer throws.
           return m_lstContactInfoBackUp[ nPhysicalPinNo - 1 - (PhysicalNo == PhysicalNo.Slot8 ? 24 : 0) ];
        }

        #endregion Public Method
    }

}
