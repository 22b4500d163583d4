/*
 * Stores one protection level per box location of every channel of a unit in a database table, and
 * moves that table to and from a SQLite file. A static map names the box locations each channel
 * area has. Initialize inserts a row with protection 0 for every channel and every mapped
 * location. Load empties the table and refills it from a file command, and Save creates the table
 * in a file and copies every row into it. GetProtectionLevel and SetProtectionLevel turn
 * ProtectionLevel values into stored integers and back, and every write also raises the unit's
 * send flag for the row.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using System.Data.Common;
using MELDARIA.WPFHelper;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBBoxProtection : DBStaticBase, IRequireInitialize, IRequireFileIO
    {
        // [Unit] [CH_AREA] [CH] [BOXLOCATION] [PROTECTION]
        static readonly string[] aryCreateTableFormat = { "CHAREA", "CH", "BOXLOCATION", "PROTECTION" };

        static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable( aryCreateTableFormat );
        static readonly string sReplaceRecordFormat1 = DBTableBase.GetReplaceHeader( aryCreateTableFormat );
        static readonly string sReplaceRecordFormat2 = DBTableBase.GetReplaceHeader( aryCreateTableFormat );

        /// <summary>
        /// Filled by the static constructor. The three key columns are registered with true and
        /// PROTECTION with false. GetEditParams hands out this same list instance.
        /// </summary>
        static List<DataParamType> m_lstEditParam = new List<DataParamType>();
        static readonly List<BOXLOCATION> m_lstAudioInput = new List<BOXLOCATION>() {    BOXLOCATION.IN_CONNECTOR, BOXLOCATION.IN_TRIM, BOXLOCATION.IN_FILTER,
                                                                                BOXLOCATION.IN_COMP, BOXLOCATION.IN_AUTOMIX, BOXLOCATION.IN_FADER};
        static readonly List<BOXLOCATION> m_lstCobraInput = new List<BOXLOCATION>() {  BOXLOCATION.IN_FADER};
        static readonly List<BOXLOCATION> m_lstAudioBus = new List<BOXLOCATION>() {     BOXLOCATION.BUS_DELAY, BOXLOCATION.BUS_SUBINMIX,
                                                                               BOXLOCATION.BUS_FBS, BOXLOCATION.BUS_FADER };
        static readonly List<BOXLOCATION> m_lstExtInBus = new List<BOXLOCATION>() {     BOXLOCATION.IN_CONNECTOR, BOXLOCATION.BUS_FADER };
        static readonly List<BOXLOCATION> m_lstCobraNetBus = new List<BOXLOCATION>() {  BOXLOCATION.BUS_FADER };
        static readonly List<BOXLOCATION> m_lstAudioOutput = new List<BOXLOCATION>() {  BOXLOCATION.OUT_FADER, BOXLOCATION.OUT_XOVER, BOXLOCATION.OUT_FILTER,
                                                                                 BOXLOCATION.OUT_COMP, BOXLOCATION.OUT_DELAY, BOXLOCATION.OUT_MUTE };
        static readonly List<BOXLOCATION> m_lstCobraOutput = new List<BOXLOCATION>() {  BOXLOCATION.OUT_FADER, BOXLOCATION.OUT_MUTE };

        /// <summary>
        /// Channel areas that are missing from this map get no rows from Initialize. For example,
        /// an Input channel gets six rows, while a COBRAOutput channel gets two.
        /// </summary>
        static readonly Dictionary<CHAREA, List<BOXLOCATION>> m_dicBoxLocation = new Dictionary<CHAREA, List<BOXLOCATION>>() {  { CHAREA.Input, m_lstAudioInput }, { CHAREA.COBRAInput, m_lstCobraInput },
                                                                                     { CHAREA.AudioBus, m_lstAudioBus }, {CHAREA.ExtInBus, m_lstExtInBus }, { CHAREA.CobraBus, m_lstCobraNetBus },
                                                                                     { CHAREA.Output, m_lstAudioOutput }, { CHAREA.COBRAOutput, m_lstCobraOutput } };

        /// <summary>
        /// The table is created as soon as the object is constructed, so the other members can rely
        /// on it existing.
        /// </summary>
        public DBBoxProtection( DbConnection cnn, string sTableName, UnitIDType nUnitID ) : base( cnn, sTableName, nUnitID )
        {
            UnitID = nUnitID;
            CreateTable( DBTableBase.GetInitializeTable( aryCreateTableFormat ) );
        }

        static DBBoxProtection()
        {
            m_lstEditParam.Add( new DataParamType( "CHAREA", true, TypeCode.Byte ) );
            m_lstEditParam.Add( new DataParamType( "CH", true, TypeCode.Byte ) );
            m_lstEditParam.Add( new DataParamType( "BOXLOCATION", true, TypeCode.Byte ) );
            m_lstEditParam.Add( new DataParamType( "PROTECTION", false, TypeCode.Byte ) );
        }

        // IRequireInitialize
        public void Initialize()
        {
            // A single command is reused, with only its text replaced for each row. The enum
            // values are written as plain integers, and the starting protection is 0, which
            // GetProtectionLevel reads as None.
            DbCommand cmd = Connection.CreateCommand();
            foreach ( ChannelAreaInfo info in ChannelAreaInfo.ChannelAreaInfoEnumeration() ) {
                if ( m_dicBoxLocation.ContainsKey( info.ChArea ) ) {
                    foreach ( BOXLOCATION boxLoc in m_dicBoxLocation[info.ChArea] ) {
                        cmd.CommandText = string.Format( sInsertRecordFormat, TableName,
                                                         Convert.ToInt32( info.ChArea ), info.Channel, Convert.ToInt32( boxLoc ), 0 );
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        // Make Parameter String
        public override void Attach(object obj)
        {
            // Any object that is not a DBBoxProtectionEnt is ignored and nothing is written.
            DBBoxProtectionEnt ent = obj as DBBoxProtectionEnt;
            if ( ent != null ) {
                DbCommand cmd = Connection.CreateCommand();
                cmd.CommandText = string.Format( sInsertRecordFormat, TableName, ent.CHAREA, ent.CH, ent.BOXLOCATION, ent.PROTECTION );
                cmd.ExecuteNonQuery();
            }
        }

        public void Load( SQLiteCommand cmdFile, UInt32 nFileVersion )
        {
            // Delete runs first, so afterwards the table holds only the rows read from the file
            // through cmdFile.
            Delete();
            DbCommand cmd = Connection.CreateCommand();
            DataRow[] aryRow = DBHelper.GetAllValues( Select( cmdFile ), TableName );
            foreach ( DataRow row in aryRow ) {
                cmd.CommandText = string.Format( sReplaceRecordFormat1, TableName,
                                                 DBTableBase.GetReplaceBody( aryCreateTableFormat, row ) );
                cmd.ExecuteNonQuery();
            }
        }

        public void Save( DbCommand cmdFile, UInt32 nFileVersion )
        {
            // CREATE TABLE without IF NOT EXISTS fails in SQLite when the table is already there,
            // so the target file must not contain this table yet.
            string sSQL = string.Format( "CREATE TABLE {0} ({1})", TableName, DBTableBase.GetInitializeTable( aryCreateTableFormat ) );
            cmdFile.CommandText = sSQL;
            cmdFile.ExecuteNonQuery();

            // If the read returns null, the file gets the empty table and no rows.
            DataTable table = GetAllValues( UnitID, TableName );
            if ( table != null ) {
                foreach ( var obj in table.Rows ) {
                    var row = obj as DataRow;
                    if ( row != null ) {
                        cmdFile.CommandText = string.Format( sReplaceRecordFormat2, TableName,
                                                             DBTableBase.GetReplaceBody( aryCreateTableFormat, row ) );
                        cmdFile.ExecuteNonQuery();
                    }
                }
            }
        }

        public ProtectionLevel GetProtectionLevel( ChannelAreaInfo cai, BOXLOCATION nBoxLoc )
        {
            // These three columns together pick out one box of one channel.
            var listKeys = new Dictionary<string, object>();
            listKeys["CHAREA"] = cai.ChArea;
            listKeys["CH"] = cai.Channel;
            listKeys["BOXLOCATION"] = nBoxLoc;

            var listValues = new Dictionary<string, object>();
            listValues["PROTECTION"] = 0;

            var tbl = GetSelectedValues( TableName, listValues, listKeys );
            if ( tbl != null && tbl.Rows.Count > 0) {
                var row = tbl.Rows[0];

                // A stored 1, 2 or 3 maps to Low, Mid or High. A stored 0 or any other number, and
                // also a missing row, gives None.
                switch ( Convert.ToInt32( row["PROTECTION"] ) ){
                    case 1:
                        return ProtectionLevel.Low;
                    case 2:
                        return ProtectionLevel.Mid;
                    case 3:
                        return ProtectionLevel.High;
                }
            }
            return ProtectionLevel.None;
        }

        public void SetProtectionLevel( ChannelAreaInfo cai, BOXLOCATION nBoxLoc, ProtectionLevel nProtectionLevel )
        {
            var listKeys = new Dictionary<string, object>();
            listKeys["CHAREA"] = cai.ChArea;
            listKeys["CH"] = cai.Channel;
            listKeys["BOXLOCATION"] = nBoxLoc;

            var listValues = new Dictionary<string, object>();
            // The enum is stored as its integer value. GetProtectionLevel only recognises 1 to 3,
            // so reading a level back gives the same level only when Low, Mid and High have those
            // numbers.
            listValues["PROTECTION"] = Convert.ToInt32( nProtectionLevel );

            // Every row that matches the keys is updated and flagged. When no row matches, nothing
            // is written and no row is created.
            int[] aryRID = GetInt32Value( "RID", listKeys );
            foreach ( var rid in aryRID ) {
                SetInt32Values( listValues, rid );
                // After each row is written, the table name and row id are passed to the unit's
                // DataStatic SetSendFlag.
                DataStatic.GetDB( UnitID ).SetSendFlag( TableName, rid );
            }
        }

        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        public override Type GetDataType()
        {
            return typeof( DBBoxProtectionEnt );
        }
    }

    /// <summary>
    /// One row of the table held as five bytes. Read and Write use the fixed order UNITID, CHAREA,
    /// CH, BOXLOCATION, PROTECTION.
    /// </summary>
    class DBBoxProtectionEnt : DBEntity
    {
        public byte UNITID;
        public byte CHAREA;
        public byte CH;
        public byte BOXLOCATION;
        public byte PROTECTION;

        public DBBoxProtectionEnt()
        {
        }

        /// <summary>
        /// Each column value is converted to Int64 and then cast to a byte. Unless checked
        /// arithmetic is on, a value above 255 keeps only its low 8 bits; for example, 300 becomes
        /// 44.
        /// </summary>
        public DBBoxProtectionEnt( UnitIDType nUnitID, DataRow dtRow, UInt32 nFileVersion )
        {
            try {
                this.UNITID = (Byte)Convert.ToInt64( nUnitID );
                this.CHAREA = (Byte)Convert.ToInt64( dtRow["CHAREA"] );
                this.CH = (Byte)Convert.ToInt64( dtRow["CH"] );
                this.BOXLOCATION = (Byte)Convert.ToInt64( dtRow["BOXLOCATION"] );
                this.PROTECTION = (Byte)Convert.ToInt64( dtRow["PROTECTION"] );
            } catch ( Exception e ) {
                LoggingHelper.ErrorLog( e );
                throw e;
            }
        }

        public override void Read( Stream ms, UInt32 nFileVersion )
        {
            BinaryReader br = new BinaryReader( ms );
            this.UNITID = br.ReadByte();
            this.CHAREA = br.ReadByte();
            this.CH = br.ReadByte();
            this.BOXLOCATION = br.ReadByte();
            this.PROTECTION = br.ReadByte();
        }

        public override void Import( Stream ms, UInt32 nFileVersion, UnitIDType nDstUnitID )
        {
            // The stored unit id is read and then replaced with the destination unit's id, so the
            // imported row belongs to nDstUnitID.
            Read( ms, nFileVersion );
            this.UNITID = (Byte)nDstUnitID;
        }

        public override void Write( Stream ms )
        {
            BinaryWriter bw = new BinaryWriter( ms );
            bw.Write( this.UNITID );
            bw.Write( this.CHAREA );
            bw.Write( this.CH );
            bw.Write( this.BOXLOCATION );
            bw.Write( this.PROTECTION );
        }
    }
}
