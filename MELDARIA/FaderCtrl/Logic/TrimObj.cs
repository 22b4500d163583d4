/*
 * Presents channel trim and fader settings stored in per-unit database tables as bindable objects,
 * and keeps lists of them refreshed when rows change. TrimObj, FaderObj and SubInFaderObj read and
 * write integer columns of their own row through the ParamBaseObj accessors. They limit values to
 * a fixed range, map extreme lows to a stored -2048 shown as "-∞", and raise property-change
 * notices for each value and its display string together. The collections build one object per RID
 * in the table and register with the unit database for data-adapter notices. On each RowUpdated
 * they find the matching object by RID and refresh it; the fader collection delays this through a
 * timer per object. The Bind helpers walk the WPF element tree from a start element and hand the
 * objects to every element that implements the matching binding interface.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Data.SQLite;

using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.FaderCtrl.Logic
{
    /// <summary>
    /// Input-channel trim: a gain held in tenths (shown with one decimal) plus a polarity flag,
    /// both stored as integers in the trim table row.
    /// </summary>
    public class TrimObj : ParamBaseObj
    {
        public TrimObj( UnitIDType nUnitID, int nRID )
            : base( nUnitID, nRID )
        {
        }

        static readonly public string TableName = DataParam.TableName.DBTrim.ToString();

        /// <summary>
        /// Read-only; nothing in this class writes ENABLED, and a missing value reads as 0, so the
        /// trim counts as disabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return GetInt32Value( "ENABLED", 0 ) != 0;
            }
        }
        /// <summary>
        /// The setter goes through SetGain, so the stored value is limited to -150..150 before the
        /// value and its string are both announced.
        /// </summary>
        public int TrimGain
        {
            get
            {
                return this.GetGain();
            }
            set
            {
                this.SetGain( value );

                NotifyPropertyChange( "TrimGain" );
                NotifyPropertyChange( "TrimGainString" );
            }
        }
        public string TrimGainString
        {
            get
            {
                return GetGainValueString();
            }
        }
        /// <summary>
        /// Stored as POLARITY 1 (inverse) or 0 (normal); any nonzero stored value reads as inverse.
        /// </summary>
        public bool IsPolarityInverse
        {
            get
            {
                return GetPolarity();
            }
            set
            {
                this.SetPolarity( value );

                NotifyPropertyChange( "IsPolarityInverse" );
                NotifyPropertyChange( "IsPolarityString" );
            }
        }
        public string IsPolarityString
        {
            get
            {
                if ( false == GetPolarity() )
                    return "Normal";
                return "Inverse";
            }
        }

        protected override string GetTableName()
        {
            return TableName;
        }
        /// <summary>
        /// Called when the row changed outside this object; re-announces every bound value so the
        /// UI re-reads it. IsEnabled is not included.
        /// </summary>
        public override void OnNotifyDataChanged( object state )
        {
            NotifyPropertyChange( "TrimGain" );
            NotifyPropertyChange( "TrimGainString" );
            NotifyPropertyChange( "IsPolarityInverse" );
            NotifyPropertyChange( "IsPolarityString" );
        }
        protected override CHAREA GetChArea()
        {
            return CHAREA.Input;
        }
        protected override BOXTYPE GetBoxType()
        {
            return BOXTYPE.IN_TRIM;
        }

        /// <summary>
        /// Rows in the trim table are selected by channel alone; the channel area is implied by
        /// GetChArea, which is always Input.
        /// </summary>
        public override Dictionary<string, object> GetWhereObj()
        {
        	Dictionary<string, object> whereObj = new Dictionary<string, object>();
        	whereObj[ "CH" ] = Channel;
        	
        	return whereObj;
        }

        #region Public Member
        public int GetGain()
        {
            return GetInt32Value( "GAIN", 0 );
        }

        /// <summary>
        /// Keeps the gain within -150..150, e.g. 200 is stored as 150 and shown as "15.0", and -180
        /// is stored as -150.
        /// </summary>
        public void SetGain( int nValue )
        {
            if ( nValue < -150 )
            {
                nValue = -150;
            }
            else if ( nValue > 150 )
                nValue = 150;

            this.SetInt32Value( "GAIN", nValue );
        }

        /// <summary>
        /// Divides the stored tenths by ten for display, e.g. a stored -35 yields "-3.5" and 0
        /// yields "0.0".
        /// </summary>
        public string GetGainValueString()
        {
            int nValue = GetGain();

            return string.Format( "{0:F1}", Convert.ToDouble( nValue ) / 10 );
        }

        public bool GetPolarity()
        {
            if ( 0 == this.GetInt32Value( "POLARITY", 0 ) )
                return false;

            return true;
        }

        public void SetPolarity( bool bInverse )
        {
            this.SetInt32Value( "POLARITY", bInverse ? 1 : 0 );
        }

        /// <summary>
        /// Resets to 0 gain and normal polarity through the plain setters, so no property-change
        /// notice is raised here.
        /// </summary>
        public void ClearData()
        {
            SetGain( 0 );
            SetPolarity( false );
        }

        /// <summary>
        /// Only a DBTrimEnt is accepted; anything else, including null, is ignored. GAIN and
        /// POLARITY are written together in one SetInt32Values call, as they are held in the entry,
        /// without passing through SetGain's -150..150 limit.
        /// </summary>
        public void Paste( object objClipBoardData )
        {
            DBTrimEnt entData = objClipBoardData as DBTrimEnt;
            if ( null != entData )
            {
                Dictionary<string, object> objListSetInt32 = new Dictionary<string, object>();
                objListSetInt32[ "GAIN" ] = entData.GAIN;
                objListSetInt32[ "POLARITY" ] = entData.POLARITY;

                SetInt32Values( objListSetInt32 );
            }
        }
        #endregion Public Member
    }

    /// <summary>
    /// Fader for a channel: the level in tenths, an on/off switch, a grouping number and a group
    /// trim offset from the group's level, all kept in the fader table row.
    /// </summary>
    public class FaderObj : ParamBaseObj
    {
        public FaderObj( UnitIDType nUnitID, int nRID )
            : base( nUnitID, nRID )
        {
        }

        static readonly public string TableName = DataParam.TableName.DBFader.ToString();
        public bool IsEnabled
        {
            get
            {
                return GetInt32Value( "ENABLED", 0 ) != 0;
            }
        }
        /// <summary>
        /// True whenever the fader belongs to a group, i.e. the grouping number is positive; the
        /// group trim only applies then.
        /// </summary>
        public bool IsGrTrimEnabled
        {
            get
            {
                if ( 0 < GetGroupingNo() )
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Joining a group (value &gt; 0) aligns this fader with the group's reference row before
        /// the number is stored. Leaving (value &lt;= 0) folds the group trim back into the fader
        /// level and zeroes it. SetGroupingNo runs last, after the level adjustments.
        /// </summary>
        public int GroupingNo
        {
            get
            {
                return this.GetGroupingNo();
            }
            set
            {
                if ( 0 < value )
                {
                    // Reference values of the group in this channel area; a null or empty result
                    // skips all alignment and only the grouping number is stored.
                    Dictionary< string , object > objRef
                        = DataParam.GetDB( base.UnitID ).GetGroupingReference( this.ChArea, value, DataParam.TableName.DBFader );
                    if ( null != objRef && 0 < objRef.Count )
                    {
                        int nFader = Convert.ToInt32( objRef[ "FADER" ] );
                        // The group's level is floored at -700 so it compares on the same scale as
                        // GetFaderGain, which also floors at -700.
                        if ( nFader <= -700 )
                            nFader = -700;
                        int nFaderOn = Convert.ToInt32( objRef[ "FADERON" ] );

                        int nGain = GetFaderGain();
                        // If this fader is higher, the group is raised to this level through
                        // SetGroupingAdjust. If it is lower, this fader takes the group level and
                        // keeps the gap as group trim, e.g. own -100 and group -50 gives FADER -50
                        // and GRTRIM -50. Equal levels change nothing.
                        if ( nGain > nFader )
                        {
                            Dictionary< string , object > objList =  new Dictionary<string,object>();
                            objList[ "FADER" ] = nGain;
                            DataParam.GetDB( base.UnitID ).SetGroupingAdjust(
                                this.ChArea
                                , value
                                , objList
                                , DataParam.TableName.DBFader
                                );
                        }
                        else if ( nGain < nFader )
                        {
                            SetInt32Value( "FADER", nFader );
                            SetGrTrim( nGain - nFader );
                        }

                        // The fader's on state always follows the group's reference, whichever way
                        // the levels compared.
                        SetInt32Value( "FADERON", nFaderOn );
                    }
                }
                else
                {
                    // GetFaderGain already floors the level at -700, while GRTRIM is read raw, so
                    // a stored trim of -2048 drives the sum below -700.
                    int nFader = this.GetFaderGain();
                    int nGrTrim = this.GetInt32Value( "GRTRIM", 0 );

                    // Restores the effective level, e.g. FADER -50 and GRTRIM -50 become FADER
                    // -100. A sum at or below -700 is stored as -2048 ("-∞"), and a sum above 100
                    // as 100.
                    int nGain = nFader + nGrTrim;
                    if ( nGain <= -700 )
                        nGain = -2048;
                    else if ( nGain > 100 )
                        nGain = 100;

                    SetInt32Value( "FADER", nGain, 0 );
                    SetInt32Value( "GRTRIM", 0, 0 );
                }

                this.SetGroupingNo( value );

                NotifyPropertyChange( "GroupingNo" );
                NotifyPropertyChange( "GroupingNoString" );
                NotifyPropertyChange( "IsGrTrimEnabled" );
            }
        }
        /// <summary>
        /// 0 shows as "Off"; any other number, including a negative one, is shown as its digits.
        /// </summary>
        public string GroupingNoString
        {
            get
            {
                if ( 0 == this.GroupingNo )
                    return "Off";
                return this.GroupingNo.ToString();
            }
        }

        /// <summary>
        /// Reads the level floored at -700 and capped at 100; writes go through SetFaderGain, which
        /// stores -2048 for anything at or below -700.
        /// </summary>
        public int FaderGain
        {
            get
            {
                return this.GetFaderGain();
            }
            set
            {
                SetFaderGain( value );

                NotifyPropertyChange( "FaderGain" );
                NotifyPropertyChange( "FaderValueString" );
            }
        }
        /// <summary>
        /// The position and the gain share the FADER column; a position is converted to a gain by
        /// FaderPositionTable and then limited like a direct gain write.
        /// </summary>
        public int FaderPos
        {
            get
            {
                return this.GetFaderPos();
            }
            set
            {
                this.SetFaderPos( value );

                NotifyPropertyChange( "FaderPos" );
                NotifyPropertyChange( "FaderValueString" );
            }
        }
        public string FaderValueString
        {
            get
            {
                return this.GetFaderValueString();
            }
        }
        public bool IsFaderOn
        {
            get
            {
                return GetFaderOn();
            }
            set
            {
                this.SetFaderOn( value );

                NotifyPropertyChange( "IsFaderOn" );
            }
        }
        /// <summary>
        /// Display string for the on state; it is not among the names announced by the IsFaderOn
        /// setter or OnNotifyDataChanged.
        /// </summary>
        public string IsFaderOnString
        {
            get
            {
                if ( false == GetFaderOn() )
                    return "OFF";
                return "ON";
            }
        }
        /// <summary>
        /// The getter reports -800 for a stored -2048, and the setter stores -2048 for anything at
        /// or below -800, so "-∞" round-trips as -800 in this property.
        /// </summary>
        public int GrTrim
        {
            get
            {
                return GetGrTrim();
            }
            set
            {
                SetGrTrim( value );

                NotifyPropertyChange( "GrTrim" );
                NotifyPropertyChange( "GrTrimString" );
            }
        }
        public string GrTrimString
        {
            get
            {
                return GetGrTrimString();
            }
        }

        protected override string GetTableName()
        {
            return TableName;
        }
        /// <summary>
        /// Re-announces every bound value, including the grouping ones, after the row changed
        /// outside this object.
        /// </summary>
        public override void OnNotifyDataChanged( object state )
        {
            NotifyPropertyChange( "FaderPos" );
            NotifyPropertyChange( "FaderGain" );
            NotifyPropertyChange( "FaderValueString" );
            NotifyPropertyChange( "IsFaderOn" );
            NotifyPropertyChange( "GrTrim" );
            NotifyPropertyChange( "GrTrimString" );
            NotifyPropertyChange( "GroupingNo" );
            NotifyPropertyChange( "GroupingNoString" );
            NotifyPropertyChange( "IsGrTrimEnabled" );
        }

        /// <summary>
        /// Areas not listed give BOXTYPE.NONE.
        /// </summary>
        protected override BOXTYPE GetBoxType()
        {
            // The box type depends on the channel area, which the same FaderObj class can carry
            // for inputs, buses and outputs.
            switch ( this.ChArea )
            {
                case CHAREA.Input:
                case CHAREA.COBRAInput:
                    return BOXTYPE.IN_FADER;

                case CHAREA.AudioBus:
                case CHAREA.ExtInBus:
                case CHAREA.CobraBus:
                    return BOXTYPE.BUS_FADER;

                case CHAREA.Output:
                case CHAREA.COBRAOutput:
                    return BOXTYPE.OUT_FADER;
            }

            return BOXTYPE.NONE;
        }

        /// <summary>
        /// Unlike TrimObj, fader rows are selected by channel area and channel together, because
        /// one table holds several areas.
        /// </summary>
        public override Dictionary<string, object> GetWhereObj()
        {
        	Dictionary<string, object> whereObj = new Dictionary<string, object>();
        	whereObj[ "CHAREA" ] = ChArea;
        	whereObj[ "CH" ] = Channel;
        	
        	return whereObj;
        }

        #region Public Member
        int GetFaderPos()
        {
            int nGain = this.GetInt32Value( "FADER", 0 );

            return FaderPositionTable.ToPos( nGain );
        }
        /// <summary>
        /// Reads FADER and limits it to -700..100; a stored -2048 therefore reads as -700, which
        /// GetFaderValueString turns into "-∞".
        /// </summary>
        int GetFaderGain()
        {
            int nGain = this.GetInt32Value( "FADER", 0 );
            if ( nGain <= -700 )
                nGain = -700;
            else if ( nGain > 100 )
                nGain = 100;

            return nGain;
        }
        void SetFaderPos( int nPos )
        {
            SetFaderGain( FaderPositionTable.ToGain( nPos ) );
        }
        /// <summary>
        /// -700 and anything lower are stored as -2048, values above 100 as 100, and others as
        /// given; e.g. -750 is stored as -2048, reads back as -700 and shows "-∞".
        /// </summary>
        void SetFaderGain( int nGain )
        {
            if ( nGain <= -700 )
                nGain = -2048;
            else if ( nGain > 100 )
                nGain = 100;

            this.SetInt32Value( "FADER", nGain );
        }
        /// <summary>
        /// Shows "-∞" at the floor of -700; otherwise it shows tenths with one decimal, e.g. -125
        /// gives "-12.5".
        /// </summary>
        string GetFaderValueString()
        {
            int value = GetFaderGain();
            if ( -700 == value )
            {
                return "-∞";
            }

            return string.Format( "{0:F1}", Convert.ToDouble( value ) / 10 );
        }
        bool GetFaderOn()
        {
            if ( 0 == this.GetInt32Value( "FADERON", 0 ) )
                return false;

            return true;
        }
        void SetFaderOn( bool bFaderOn )
        {
            this.SetInt32Value( "FADERON", bFaderOn ? 1 : 0 );
        }
        /// <summary>
        /// Maps the stored -2048 to -800 so callers see a finite number at the bottom of the trim
        /// range.
        /// </summary>
        int GetGrTrim()
        {
            int nGrTrim = this.GetInt32Value( "GRTRIM", 0 );
            if ( nGrTrim <= -2048 )
                nGrTrim = -800;

            return nGrTrim;
        }
        /// <summary>
        /// Written with the extra 0 argument of SetInt32Value, like the GRTRIM writes in the
        /// GroupingNo setter. -800 or lower is stored as -2048 and anything above 100 as 100.
        /// </summary>
        void SetGrTrim( int nGrTrim )
        {
            if ( nGrTrim <= -800 )
                nGrTrim = -2048;
            else if ( nGrTrim > 100 )
                nGrTrim = 100;

            this.SetInt32Value( "GRTRIM", nGrTrim, 0 );
        }

        /// <summary>
        /// Reads GRTRIM raw rather than through GetGrTrim, so that -2048 can be recognised and
        /// shown as "-∞".
        /// </summary>
        string GetGrTrimString()
        {
            int nValue = this.GetInt32Value( "GRTRIM", 0 );
            if ( -2048 == nValue )
            {
                return "-∞";
            }

            return string.Format( "{0:F1}", Convert.ToDouble( nValue ) / 10 );
        }
        /// <summary>
        /// Raises change notices for the VCA fader position and gain names and their strings.
        /// </summary>
        void OnChangedVCA()
        {
            NotifyPropertyChange( "VCAFaderPos" );
            NotifyPropertyChange( "VcaFaderPosString" );

            NotifyPropertyChange( "VCAFaderGain" );
            NotifyPropertyChange( "VcaFaderGainString" );
        }

        /// <summary>
        /// Converts between fader position and gain through FaderPositionTable without an instance;
        /// unlike the instance paths, no clamping is applied.
        /// </summary>
        public static int GetFaderPos( int nFaderGain )
        {
            return FaderPositionTable.ToPos( nFaderGain );
        }
        public static int GetFaderGain( int nFaderPos )
        {
            return FaderPositionTable.ToGain( nFaderPos );
        }

        /// <summary>
        /// Input, Cobra input, Ext.In bus and Cobra bus faders reset to "-∞". All other areas reset to 0 dB.
        /// Going through the properties means bound controls are refreshed as well.
        /// </summary>
        public void ClearData( CHAREA nChArea )
        {
            switch ( nChArea )
            {
                case CHAREA.Input:
                case CHAREA.COBRAInput:
                case CHAREA.ExtInBus:
                case CHAREA.CobraBus:
                    // -2048 passes through SetFaderGain's lowest branch unchanged, reads back as
                    // -700 and shows "-∞".
                    this.FaderGain = -2048;
                    break;

                default:
                    this.FaderGain = 0;
                    break;
            }

            // The fader is switched on for every channel area, not only the ones listed above.
            this.IsFaderOn = true;
        }

        /// <summary>
        /// Virtual so SubInFaderObj can accept its own entry type. Only FADERON and FADER are
        /// copied; the grouping number and group trim stay as they were, and the values are not
        /// clamped.
        /// </summary>
        public virtual void Paste( object objClipBoardData )
        {
            DBFaderEnt entData = objClipBoardData as DBFaderEnt;
            if ( null != entData )
            {
                Dictionary<string, object> objListSetInt32 = new Dictionary<string, object>();
                objListSetInt32[ "FADERON" ] = entData.FADERON;
                objListSetInt32[ "FADER" ] = entData.FADER;

                SetInt32Values( objListSetInt32 );
            }
        }
        #endregion Public Member
    }

    /// <summary>
    /// All binding work happens in the constructors; an instance only serves to trigger it.
    /// </summary>
    public class BindFaderObject
    {
        /// <summary>
        /// Finds the elements under startElement that implement IBindFaderObject and binds each to
        /// the single fader; a failure is logged and then passed on to the caller.
        /// </summary>
        public BindFaderObject( FaderObj objFader, System.Windows.FrameworkElement startElement )
        {
            try
            {
                List< System.Windows.FrameworkElement > lstEle = WPFHelper.WPFTreeHelper.EnumElements( startElement, typeof( IBindFaderObject ) );
                foreach ( System.Windows.FrameworkElement ele in lstEle )
                {
                    IBindFaderObject iBind = ele as IBindFaderObject;
                    if ( null != iBind )
                        iBind.BindObject( objFader );
                }
            }
            catch ( Exception e )
            {
                WPFHelper.LoggingHelper.ErrorLog( e );
                throw e;
            }
        }


        /// <summary>
        /// Same walk for IBindFaderObjects, handing the whole array to each element at once.
        /// </summary>
        public BindFaderObject( FaderObj[] objects, System.Windows.FrameworkElement startElement )
        {
            try
            {
                List< System.Windows.FrameworkElement > lstEle = WPFHelper.WPFTreeHelper.EnumElements( startElement, typeof( IBindFaderObjects ) );
                foreach ( System.Windows.FrameworkElement ele in lstEle )
                {
                    IBindFaderObjects iBind = ele as IBindFaderObjects;
                    if ( null != iBind )
                        iBind.BindObjects( objects );
                }
            }
            catch ( Exception e )
            {
                WPFHelper.LoggingHelper.ErrorLog( e );
                throw e;
            }
        }
    }

    /// <summary>
    /// Static counterpart of BindFaderObject for mute objects; exceptions from the tree walk or
    /// binding are not caught here.
    /// </summary>
    public class BindMuteObject
    {
    	public static void Bind( MuteObj objMute, System.Windows.FrameworkElement startElement )
        {
            List< System.Windows.FrameworkElement > lstEle = WPFHelper.WPFTreeHelper.EnumElements( startElement, typeof( IBindMuteObject ) );
            foreach ( System.Windows.FrameworkElement ele in lstEle )
            {
                IBindMuteObject iBind = ele as IBindMuteObject;
                if ( null != iBind )
                    iBind.BindObject( objMute );
            }
        }
    	
        public static void Bind( MuteObj[] objects, System.Windows.FrameworkElement startElement )
        {
            List< System.Windows.FrameworkElement > lstEle = WPFHelper.WPFTreeHelper.EnumElements( startElement, typeof( IBindMuteObjects ) );
            foreach ( System.Windows.FrameworkElement ele in lstEle )
            {
                IBindMuteObjects iBind = ele as IBindMuteObjects;
                if ( null != iBind )
                    iBind.BindObjects( objects );
            }
        }
    }
    
    /// <summary>
    /// Holds every fader row of one unit and refreshes each FaderObj when its row is written.
    /// Refreshes are delayed through one timer per object, so a burst of updates raises its notices
    /// once.
    /// </summary>
    public class FaderObjCollection : ObservableCollection<FaderObj>, ISQLRowUpdate, IDisposable
    {
        /// <summary>
        /// Holds one registered timer per FaderObj, with the object itself as the timer's tag,
        /// which OnNotifyDataChanged uses to find it.
        /// </summary>
        WPFHelper.TimerHelper m_thNotifyDataChanged = new WPFHelper.TimerHelper();
        public FaderObjCollection(UnitIDType nUnitID)
        {
            try
            {
                UnitID = nUnitID;

                // Fetches every RID in the fader table; each becomes one FaderObj, and each object
                // gets its own timer callback.
                int[] parRID = DataParam.GetDB(nUnitID).GetInt32Value(FaderObj.TableName, "RID", null);
                foreach (int rid in parRID)
                {
                    FaderObj obj = new FaderObj(nUnitID, rid);
                    base.Add( obj );

                    this.m_thNotifyDataChanged.RegisterTimer( obj, this.OnNotifyDataChanged );
                }

                // Attach comes last, after the list is filled, so any row update it later delivers
                // has an object to match. On failure, Detach undoes any registration, the error is
                // logged and rethrown.
                this.Attach();
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog( ex );
                this.Detach();
                throw ex;
            }
        }
        #region IDisposable Members
        /// <summary>
        /// Stops any pending refreshes and closes the timer helper; it does not call Detach.
        /// </summary>
        public void Dispose()
        {
            this.m_thNotifyDataChanged.StopAll();
            this.m_thNotifyDataChanged.Close();
        }
        #endregion IDisposable Members

        public UnitIDType UnitID { get; private set; }

        /// <summary>
        /// Called for each row a data adapter writes. The row's RID is matched by a linear search,
        /// and rows with no matching object are ignored.
        /// </summary>
        void adpt_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            try
            {
                int nRID = Convert.ToInt32(e.Row["RID"]);
                FaderObj findObj = null;

                foreach (FaderObj ent in this)
                {
                    if (ent.RID == nRID)
                    {
                        findObj = ent;
                        break;
                    }
                }

                if (null != findObj)
                {
                    // Starts the object's timer with interval 100 only if it is not already
                    // running, so repeated updates before it fires collapse into one refresh.
                    if ( false == this.m_thNotifyDataChanged.IsEnabled( findObj ) )
                    {
                        this.m_thNotifyDataChanged.Start( findObj, 100 );
                    }

                    // Tells the unit database which row and table changed; unlike the refresh
                    // above, this is not delayed.
                    DataParam.GetDB(this.UnitID).OnDataChanged( nRID, FaderObj.TableName );
                }
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog( ex );
            }
        }
        /// <summary>
        /// Subscribes to each data adapter the database creates for the fader table and
        /// unsubscribes when it is released, so RowUpdated reaches adpt_RowUpdated only while an
        /// adapter exists.
        /// </summary>
        void OnNotifyDataAdapter(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
                if (e.IsCreated)
                {
                    e.DataAdapter.RowUpdated += adpt_RowUpdated;
                }
                else
                {
                    e.DataAdapter.RowUpdated -= adpt_RowUpdated;
                }
            }
            catch (Exception ex)
            {
                WPFHelper.LoggingHelper.ErrorLog( ex );
            }
        }
        /// <summary>
        /// Timer callback: stops the timer that fired, so the next row update can start it again,
        /// then refreshes the FaderObj held in its tag.
        /// </summary>
        public void OnNotifyDataChanged( object sender, EventArgs e )
        {
            try
            {
                System.Windows.Threading.DispatcherTimer dclTimer = sender as System.Windows.Threading.DispatcherTimer;
                if ( null != dclTimer )
                    this.m_thNotifyDataChanged.Stop( dclTimer.Tag );

                FaderObj objOnly = dclTimer.Tag as FaderObj;
                if ( null != objOnly )
                    objOnly.OnNotifyDataChanged( e );
            }
            catch ( Exception ex )
            {
                WPFHelper.LoggingHelper.ErrorLog( ex );
            }
        }

        public void Attach()
        {
            DataParam.GetDB(this.UnitID).RegisterNotify(FaderObj.TableName, OnNotifyDataAdapter);
        }

        public void Detach()
        {
            DataParam.GetDB(this.UnitID).UnregisterNotify(FaderObj.TableName, OnNotifyDataAdapter);
        }

        /// <summary>
        /// The unit argument is ignored; registration always uses the UnitID given to the
        /// constructor.
        /// </summary>
        public void EnableUpdate(UnitIDType nUnitID)
        {
            this.Attach();
        }

        public void DisableUpdate()
        {
            Detach();
        }

        /// <summary>
        /// Returns only enabled faders of the given area, in collection order; an empty array when
        /// none match.
        /// </summary>
        public FaderObj[] QueryFaderObj( CHAREA nChArea )
        {
            List< FaderObj > lstObj = new List< FaderObj >();
            foreach ( FaderObj faderObj in this )
            {
                if ( faderObj.ChArea == nChArea )
                {
                    if ( faderObj.IsEnabled )
                    {
                        lstObj.Add( faderObj );
                    }
                }
            }

            return lstObj.ToArray();
        }


        /// <summary>
        /// Returns the first enabled fader with this area and channel, or null when none matches or
        /// the match is disabled.
        /// </summary>
        public FaderObj QueryFaderObj( CHAREA nChArea, int nChannel )
        {
            foreach ( FaderObj faderObj in this )
            {
                if ( faderObj.ChArea == nChArea )
                {
                    if ( faderObj.Channel == nChannel )
                    {
                        if ( faderObj.IsEnabled )
                        {
                            return faderObj;
                        }
                    }
                }
            }

            return null;
        }
     }

    /// <summary>
    /// Fader row of the sub-in mix table. It reuses FaderObj's level and on-state logic but is
    /// always an AudioBus channel with box type BUS_SUBINMIX.
    /// </summary>
    public class SubInFaderObj : FaderObj
    {
        public SubInFaderObj( UnitIDType nUnitID, int nRID )
            : base( nUnitID, nRID )
        {
        }

        /// <summary>
        /// Hides FaderObj.TableName, so code naming SubInFaderObj.TableName, such as
        /// SubInFaderObjCollection, reads the sub-in table.
        /// </summary>
        static new readonly public string TableName = DataParam.TableName.DBSubInFader.ToString();

        protected override string GetTableName()
        {
            return TableName;
        }
		
        /// <summary>
        /// Only the level and on-state notices are raised; the grouping properties are not
        /// announced for sub-in faders.
        /// </summary>
        public override void OnNotifyDataChanged( object state )
        {
            NotifyPropertyChange( "FaderPos" );
            NotifyPropertyChange( "FaderGain" );
            NotifyPropertyChange( "FaderValueString" );
            NotifyPropertyChange( "IsFaderOn" );
        }

        protected override BOXTYPE GetBoxType()
        {
            return BOXTYPE.BUS_SUBINMIX;
        }
        protected override CHAREA GetChArea()
        {
            return CHAREA.AudioBus;
        }

        /// <summary>
        /// Sub-in rows are selected by channel only, as the area is fixed to AudioBus.
        /// </summary>
        public override Dictionary<string, object> GetWhereObj()
        {
        	Dictionary<string, object> whereObj = new Dictionary<string, object>();
        	whereObj[ "CH" ] = Channel;
        	
        	return whereObj;
        }

        /// <summary>
        /// Every two-argument write inherited from FaderObj, such as SetFaderGain and SetFaderOn,
        /// is sent through the three-argument overload with 0.
        /// </summary>
        protected override void SetInt32Value( string sParam, int nValue )
        {
            SetInt32Value( sParam, nValue, 0 );
        }


        /// <summary>
        /// Resets to "-∞" and switched on through the properties, so bound controls are notified;
        /// -2048 is stored as -2048 by SetFaderGain.
        /// </summary>
        public void ClearData()
        {
            FaderGain = -2048;
            IsFaderOn = true;
        }

        /// <summary>
        /// Accepts only DBSubInFaderEnt; a DBFaderEnt or any other object leaves the row unchanged.
        /// </summary>
        public override void Paste( object objClipBoardData )
        {
            DBSubInFaderEnt entData = objClipBoardData as DBSubInFaderEnt;
            if ( null != entData )
            {
                Dictionary<string, object> objListSetInt32 = new Dictionary<string, object>();
                objListSetInt32[ "FADERON" ] = entData.FADERON;
                objListSetInt32[ "FADER" ] = entData.FADER;

                SetInt32Values( objListSetInt32 );
            }
        }

    }


    /// <summary>
    /// Mute counterpart of FaderObjCollection, without the timer: each row update refreshes the
    /// MuteObj at once.
    /// </summary>
    public class MuteObjCollection : ObservableCollection<MuteObj>, ISQLRowUpdate
    {
        public MuteObjCollection(UnitIDType nUnitID)
        {
            try
            {
                UnitID = nUnitID;

                // One MuteObj per RID in the mute table; the same attach-last and
                // detach-on-failure order as the fader collection follows.
                int[] parRID = DataParam.GetDB(nUnitID).GetInt32Value(MuteObj.TableName, "RID", null);
                foreach (int rid in parRID)
                {
                    base.Add( new MuteObj( nUnitID, rid ) );
                }

                this.Attach();
            }
            catch ( Exception ex )
            {
                WPFHelper.LoggingHelper.ErrorLog( ex );
                this.Detach();
                throw ex;
            }
        }

        public UnitIDType UnitID { get; private set; }

        void adpt_RowUpdated( object sender, System.Data.Common.RowUpdatedEventArgs e )
        {
            try
            {
                int nRID = Convert.ToInt32( e.Row[ "RID" ] );
                MuteObj findObj = null;

                foreach ( MuteObj ent in this )
                {
                    if ( ent.RID == nRID )
                    {
                        findObj = ent;
                        break;
                    }
                }

                if ( null != findObj )
                {
                    // Refreshes immediately with the update's event data, then calls OnDataChanged
                    // without naming the row or table.
                    findObj.OnNotifyDataChanged( e );
					DataParam.GetDB( this.UnitID ).OnDataChanged();
                }
            }
            catch ( Exception ex )
            {
                WPFHelper.LoggingHelper.ErrorLog( ex );
            }
        }
        void OnNotifyDataAdapter( object sender, NotifyDataAdapterEventArgs e )
        {
            try
            {
                if ( e.IsCreated )
                {
                    e.DataAdapter.RowUpdated += adpt_RowUpdated;
                }
                else
                {
                    e.DataAdapter.RowUpdated -= adpt_RowUpdated;
                }
            }
            catch ( Exception ex )
            {
                WPFHelper.LoggingHelper.ErrorLog( ex );
            }
        }

        public void Attach()
        {
            DataParam.GetDB( this.UnitID ).RegisterNotify( MuteObj.TableName, OnNotifyDataAdapter );
        }

        public void Detach()
        {
            DataParam.GetDB( this.UnitID ).UnregisterNotify( MuteObj.TableName, OnNotifyDataAdapter );
        }

        /// <summary>
        /// The unit argument is not used; Attach registers with the constructor's unit.
        /// </summary>
        public void EnableUpdate( UnitIDType nUnitID )
        {
            this.Attach();
        }

        public void DisableUpdate()
        {
            this.Detach();
        }

        /// <summary>
        /// Enabled mutes of one area in collection order; an empty array when none match.
        /// </summary>
        public MuteObj[] QueryMuteObj( CHAREA nChArea )
        {
            List< MuteObj > lstObj = new List< MuteObj >();
            foreach ( MuteObj mObj in this )
            {
                if ( mObj.ChArea == nChArea )
                {
                    if ( mObj.IsEnabled )
                    {
                        lstObj.Add( mObj );
                    }
                }
            }

            return lstObj.ToArray();
        }


        /// <summary>
        /// First enabled mute with this area and channel, or null.
        /// </summary>
        public MuteObj QueryMuteObj( CHAREA nChArea, int nChannel )
        {
            foreach ( MuteObj mObj in this )
            {
                if ( mObj.ChArea == nChArea )
                {
                    if ( mObj.Channel == nChannel )
                    {
                        if ( mObj.IsEnabled )
                        {
                            return mObj;
                        }
                    }
                }
            }

            return null;
        }
    }
    
    /// <summary>
    /// Keeps SubInFaderObj rows of one unit, with immediate refresh on each row update, as
    /// MuteObjCollection does.
    /// </summary>
    public class SubInFaderObjCollection : ObservableCollection<SubInFaderObj>, ISQLRowUpdate
    {
        public SubInFaderObjCollection(UnitIDType nUnitID)
        {
            try
            {
                UnitID = nUnitID;

                // SubInFaderObj.TableName is the hiding field, so the sub-in table's RIDs are
                // read, not the fader table's.
                int[] parRID = DataParam.GetDB(nUnitID).GetInt32Value(SubInFaderObj.TableName, "RID", null);
                foreach (int rid in parRID)
                {
                    base.Add( new SubInFaderObj( nUnitID, rid ) );
                }

                this.Attach();
            }
            catch ( Exception ex )
            {
                WPFHelper.LoggingHelper.ErrorLog( ex );
                this.Detach();
                throw ex;
            }
        }

        public UnitIDType UnitID { get; private set; }

        void adpt_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            try
            {
                int nRID = Convert.ToInt32(e.Row["RID"]);
                SubInFaderObj findObj = null;

                foreach (SubInFaderObj ent in this)
                {
                    if (ent.RID == nRID)
                    {
                        findObj = ent;
                        break;
                    }
                }

                if (null != findObj)
                {
                    findObj.OnNotifyDataChanged( e );
					DataParam.GetDB(this.UnitID).OnDataChanged();
                }
            }
            catch ( Exception ex )
            {
                WPFHelper.LoggingHelper.ErrorLog( ex );
            }
        }

        void OnNotifyDataAdapter(object sender, NotifyDataAdapterEventArgs e)
        {
            try
            {
                if (e.IsCreated)
                {
                    e.DataAdapter.RowUpdated += adpt_RowUpdated;
                }
                else
                {
                    e.DataAdapter.RowUpdated -= adpt_RowUpdated;
                }
            }
            catch ( Exception ex )
            {
                WPFHelper.LoggingHelper.ErrorLog( ex );
            }
        }

        public void Attach()
        {
            DataParam.GetDB(this.UnitID).RegisterNotify(SubInFaderObj.TableName, OnNotifyDataAdapter);
        }

        public void Detach()
        {
            DataParam.GetDB(this.UnitID).UnregisterNotify(SubInFaderObj.TableName, OnNotifyDataAdapter);
        }

        public void EnableUpdate(UnitIDType nUnitID)
        {
            this.Attach();
        }

        public void DisableUpdate()
        {
            Detach();
        }

        /// <summary>
        /// No area filter is needed because every sub-in fader reports AudioBus; only disabled ones
        /// are dropped.
        /// </summary>
        public SubInFaderObj[] QuerySubInFaderObj()
        {
            List< SubInFaderObj > lstObj = new List< SubInFaderObj >();
            foreach ( SubInFaderObj faderObj in this )
            {
                if ( faderObj.IsEnabled )
                {
                    lstObj.Add( faderObj );
                }
            }

            return lstObj.ToArray();
        }


        /// <summary>
        /// First enabled sub-in fader on this channel, or null.
        /// </summary>
        public SubInFaderObj QuerySubInFaderObj( int nChannel )
        {
            foreach ( SubInFaderObj faderObj in this )
            {
                if ( faderObj.Channel == nChannel && faderObj.IsEnabled )
                {
                    return faderObj;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Walks the tree under startElement and hands sub-in faders to elements implementing
    /// IBindSubInFaderObject or IBindSubInFaderObjs.
    /// </summary>
    public class BindSubInFaderObject
    {
        public static void Bind( SubInFaderObj objFader, System.Windows.FrameworkElement startElement )
        {
            List< System.Windows.FrameworkElement > lstEle = WPFHelper.WPFTreeHelper.EnumElements( startElement, typeof( IBindSubInFaderObject ) );
            foreach ( System.Windows.FrameworkElement ele in lstEle )
            {
                IBindSubInFaderObject iBind = ele as IBindSubInFaderObject;
                if ( null != iBind )
                    iBind.BindObject( objFader );
            }
        }


        public static void Bind( SubInFaderObj[] objects, System.Windows.FrameworkElement startElement )
        {
            List< System.Windows.FrameworkElement > lstEle = WPFHelper.WPFTreeHelper.EnumElements( startElement, typeof( IBindSubInFaderObjs ) );
            foreach ( System.Windows.FrameworkElement ele in lstEle )
            {
                IBindSubInFaderObjs iBind = ele as IBindSubInFaderObjs;
                if ( null != iBind )
                    iBind.BindObjects( objects );
            }
        }
    }
	
    /// <summary>
    /// Same walk for trim objects, for single and array binding.
    /// </summary>
    public class BindTrimObject
    {
    	public static void Bind( TrimObj objTrim, System.Windows.FrameworkElement startElement )
        {
            List< System.Windows.FrameworkElement > lstEle = WPFHelper.WPFTreeHelper.EnumElements( startElement, typeof( IBindTrimObject ) );
            foreach ( System.Windows.FrameworkElement ele in lstEle )
            {
                IBindTrimObject iBind = ele as IBindTrimObject;
                if ( null != iBind )
                    iBind.BindObject( objTrim );
            }
        }
    	
        public static void Bind( TrimObj[] objects, System.Windows.FrameworkElement startElement )
        {
            List< System.Windows.FrameworkElement > lstEle = WPFHelper.WPFTreeHelper.EnumElements( startElement, typeof( IBindTrimObjects ) );
            foreach ( System.Windows.FrameworkElement ele in lstEle )
            {
                IBindTrimObjects iBind = ele as IBindTrimObjects;
                if ( null != iBind )
                    iBind.BindObjects( objects );
            }
        }
    }
}
