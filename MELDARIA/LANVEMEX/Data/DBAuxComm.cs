/*
 * Keeps one unit's auxiliary communication settings in a database table and moves them to and from
 * files: comm speed, TCP port, TCP/IP use and fine-gain use. DBAuxComm owns the table. Its
 * constructor creates the table, Initialize or Attach insert a row, Load and Save copy rows
 * between the live connection and a file database, and the Get/Set pairs read or write one column
 * through GetParam and SetParam. DBAuxCommEnt is the per-row record: it reads rows from file
 * tables or binary streams by file version, supplies 0 for columns that older versions lack, and
 * writes the full current layout.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Data;
using System.Data.Common;
using System.Data.SQLite;

using MELDARIA.WPFHelper;

namespace MELDARIA.LANVEMEX.Data
{
    public class DBAuxComm : DBStaticBase, IRequireInitialize, IRequireFileIO
    {
        #region     Constructor

        /// <summary>
        /// The columns come from aryCreateTableFormat, the same list that Save and the insert and
        /// replace formats derive from, so adding a column there reaches all of them.
        /// </summary>
        public DBAuxComm(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            this.CreateTable(DBTableBase.GetInitializeTable(DBAuxComm.aryCreateTableFormat));
        }

        #endregion

        #region     IRequireInitialize 멤버

        /// <summary>
        /// Inserts the default row: COMMSPEED 3, TCPPORTNO 3000, with TCP/IP and fine gain off. The
        /// values are formatted straight into the SQL text as plain numbers.
        /// </summary>
        public void Initialize()
        {
            DbCommand cmdAux = this.Connection.CreateCommand();
            cmdAux.CommandText = string.Format(DBAuxComm.sInsertRecordFormat
                , this.TableName    // 0
                , 3              //COMMSPEED         1
                , 3000           //TCPPORTNO         2
                , (byte)0        //USETCPIP          3
                , (byte)0        //USEFINEGAIN       4
                );
            cmdAux.ExecuteNonQuery();
        }

        #endregion

        #region     DBStaticBase에서 상속되는 함수들

        /// <summary>
        /// Inserts a row from a DBAuxCommEnt's values and ignores any other object type without
        /// error. UNITID is not among the formatted values.
        /// </summary>
        public override void Attach(object obj)
        {
            DBAuxCommEnt aux = obj as DBAuxCommEnt;
            if (aux != null)
            {
                DbCommand cmdAux = this.Connection.CreateCommand();
                cmdAux.CommandText = string.Format(DBAuxComm.sInsertRecordFormat
                    , this.TableName    // 0
                    , aux.COMMSPEED     // 1
                    , aux.TCPPORTNO     // 2
                    , aux.USETCPIP      // 3
                    , aux.USEFINEGAIN   // 4
                    );
                cmdAux.ExecuteNonQuery();
            }
        }

        #endregion

        #region     IRequireFileIO 멤버

        /// <summary>
        /// Calls Delete first, then passes each row read from the file through cmdFile into
        /// DBAuxCommEnt, so version defaults apply: files before version 7 give port and TCP/IP 0,
        /// and files before version 9 give fine gain 0. Each row is then written back with REPLACE.
        /// </summary>
        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            this.Delete();

            // One command is reused, and only its CommandText changes per row.
            DbCommand cmdAux = this.Connection.CreateCommand();
            foreach (DataRow dtRow in DBHelper.GetAllValues((DbDataAdapter)this.Select(cmdFile), this.TableName))
            {
                DBAuxCommEnt aux = new DBAuxCommEnt(this.UnitID, dtRow, nFileVersion);
                cmdAux.CommandText = string.Format(DBAuxComm.sReplaceRecordFormat1
                    , this.TableName    // 0
                    , aux.COMMSPEED     // 1
                    , aux.TCPPORTNO     // 2
                    , aux.USETCPIP      // 3
                    , aux.USEFINEGAIN   // 4
                    );
                cmdAux.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes a CREATE TABLE with the same columns into the file behind cmdFile, then one
        /// REPLACE per row. The plain CREATE TABLE fails if the file already holds a table of this
        /// name, so cmdFile must point at a file without it. If GetAllValues returns null, the file
        /// gets an empty table.
        /// </summary>
        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            string sCreateTable = string.Format("CREATE TABLE {0} ({1})", this.TableName, DBTableBase.GetInitializeTable(DBAuxComm.aryCreateTableFormat));
            cmdFile.CommandText = sCreateTable;
            cmdFile.ExecuteNonQuery();

            DataTable dtAux = this.GetAllValues(this.UnitID, this.TableName);
            if (dtAux != null)
            {
                foreach (object objRow in dtAux.Rows)
                {
                    DataRow dtRow = objRow as DataRow;
                    if (dtRow != null)
                    {
                        cmdFile.CommandText = string.Format(DBAuxComm.sReplaceRecordFormat2
                            , this.TableName                                                                            // 0
                            , DBTableBase.GetReplaceBody(DBAuxComm.aryCreateTableFormat, dtRow));
                        cmdFile.ExecuteNonQuery();
                    }
                }
            }
        }

        #endregion

        #region     멤버 변수

        /// <summary>
        /// Lists its columns explicitly, so the argument order in Load, not aryCreateTableFormat,
        /// decides which value lands in which column.
        /// </summary>
        private const string sReplaceRecordFormat1 = "REPLACE INTO {0} (COMMSPEED, TCPPORTNO, USETCPIP, USEFINEGAIN) VALUES({1}, {2}, {3}, {4})";

        /// <summary>
        /// The single source of the column list: the table definition, the insert format, the
        /// replace header and the file copy all derive from it.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = new string[] { "COMMSPEED", "TCPPORTNO", "USETCPIP", "USEFINEGAIN" };
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(DBAuxComm.aryCreateTableFormat);               // "INSERT OR IGNORE INTO {0} " + ...
        private static readonly string sReplaceRecordFormat2 = DBTableBase.GetReplaceHeader(DBAuxComm.aryCreateTableFormat);           // "REPLACE INTO {0} " + ...
        /// <summary>
        /// TCPPORTNO is typed UInt16 and the rest Byte, matching DBAuxCommEnt's fields.
        /// GetEditParams returns this same static instance, so every caller shares it.
        /// </summary>
        private static List<DataParamType> m_lstEditParam = new List<DataParamType>
        {
            new DataParamType("COMMSPEED", false, TypeCode.Byte),
            new DataParamType("TCPPORTNO", false, TypeCode.UInt16),
            new DataParamType("USETCPIP", false, TypeCode.Byte),
            new DataParamType("USEFINEGAIN", false, TypeCode.Byte)
        };

        #endregion

        #region     DataStatic 에서 상속되는 함수들

        public override List<DataParamType> GetEditParams()
        {
            return m_lstEditParam;
        }

        public override Type GetDataType()
        {
            return typeof(DBAuxCommEnt);
        }

        #endregion

        #region     Set/Get 기능 함수들

        /// <summary>
        /// Puts only the named column in the parameter list and converts the first returned row's
        /// value to int. With no row it returns 0, so a missing row reads the same as a stored 0.
        /// </summary>
        public int GetParam(string sParamName)
        {
            Dictionary<string, object> dicParamList = new Dictionary<string, object>();
            dicParamList[sParamName] = 0;

            DataTable dtAux = this.GetSelectedValues(dicParamList, null);

            if ((dtAux != null) && (dtAux.Rows.Count > 0))
            {
                return Convert.ToInt32(dtAux.Rows[0][sParamName]);
            }
            return 0;
        }

        /// <summary>
        /// Writes the value into every row found by RID and sets the send flag for each through the
        /// unit's DataStatic, so the change reaches all rows, not just the first one that GetParam
        /// reads.
        /// </summary>
        public void SetParam(string sParamName, int nParamValue)
        {
            Dictionary<string, object> dicParamList = new Dictionary<string, object>();
            dicParamList[sParamName] = nParamValue;

            int[] aryRID = this.GetInt32Value("RID", null);
            foreach (int nRID in aryRID)
            {
                this.SetInt32Values(dicParamList, nRID);
                DataStatic.GetDB(this.UnitID).SetSendFlag(this.TableName, nRID);
            }
        }

        public int GetCommSpeed()
        {
            return this.GetParam("COMMSPEED");
        }

        public void SetCommSpeed(int nCommSpeed)
        {
            this.SetParam("COMMSPEED", nCommSpeed);
        }

        public int GetTcpPortNo()
        {
            return this.GetParam("TCPPORTNO");
        }

        public void SetTcpPortNo(int nTcpPortNo)
        {
            this.SetParam("TCPPORTNO", nTcpPortNo);
        }

        /// <summary>
        /// Any nonzero stored value counts as on. A missing row yields 0 and so reads as off.
        /// </summary>
        public bool IsUsingTCPIP()
        {
            if (this.GetParam("USETCPIP") == 0)
            {
                return false;
            }
            return true;
        }

        public void SetUsingTCPIP(bool bUsingTcpIp)
        {
            this.SetParam("USETCPIP", bUsingTcpIp ? 1 : 0);
        }

        public bool IsUsingFineGain()
        {
            if (this.GetParam("USEFINEGAIN") == 0)
            {
                return false;
            }
            return true;
        }

        public void SetUsingFineGain(bool bUsingFineGain)
        {
            this.SetParam("USEFINEGAIN", bUsingFineGain ? 1 : 0);
        }
        #endregion
    }

    /// <summary>
    /// Field order here is also the binary layout that Write produces: UNITID and COMMSPEED as
    /// bytes, TCPPORTNO as UInt16, then USETCPIP and USEFINEGAIN as bytes, six bytes in all.
    /// </summary>
    internal class DBAuxCommEnt : DBEntity
    {
        public byte     UNITID;         //PK
        public byte     COMMSPEED;
        public UInt16   TCPPORTNO;
        public byte     USETCPIP;
        public byte     USEFINEGAIN;

        public DBAuxCommEnt()
        {
        }

        /// <summary>
        /// Builds the record from a file-table row; any failure is logged and rethrown to the
        /// caller.
        /// </summary>
        public DBAuxCommEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            try
            {
                this.Load(nUnitID, dtRow, nFileVersion);
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        /// <summary>
        /// UNITID comes from the argument, not the row. COMMSPEED is required at every version, so
        /// a file table without it makes the constructor throw. Later columns are read only from
        /// versions that have them.
        /// </summary>
        private void Load(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
        {
            this.UNITID         = (byte)Convert.ToInt64(nUnitID);
            this.COMMSPEED      = (byte)Convert.ToInt64(dtRow["COMMSPEED"]);
            if(nFileVersion >= 7)
            {
                // Both fields fall back to 0 together: if TCPPORTNO converts but USETCPIP is
                // missing or bad, the port value that was read is discarded too.
                try
                {
                    this.TCPPORTNO = (UInt16)Convert.ToInt64(dtRow["TCPPORTNO"]);
                    this.USETCPIP = (byte)Convert.ToInt64(dtRow["USETCPIP"]);
                }
                catch(Exception)
                {
                    this.TCPPORTNO = 0;
                    this.USETCPIP = 0;
                }
            }
            else
            {
                this.TCPPORTNO = 0;
                this.USETCPIP = 0;
            }
            if(nFileVersion >= 9)
            {
                try
                {
                    this.USEFINEGAIN = (byte)Convert.ToInt64(dtRow["USEFINEGAIN"]);
                }
                catch(Exception)
                {
                    this.USEFINEGAIN = 0;
                }
            }
            else
            {
                this.USEFINEGAIN = 0;
            }
        }

        #region     IFileRead, IFileWrite 멤버
        /// <summary>
        /// The bytes read depend on the version: 2 before version 7, 5 for versions 7 and 8, and 6
        /// from version 9 on, with TCPPORTNO as a little-endian UInt16. Reading a different count
        /// than was written leaves the stream misaligned for the next record.
        /// </summary>
        public override void Read(Stream ms, uint nFileVersion)
        {
            // The reader is not disposed, so ms stays open for the caller.
            BinaryReader br = new BinaryReader(ms);
            this.UNITID         = br.ReadByte();
            this.COMMSPEED      = br.ReadByte();

            if (nFileVersion >= 7)
            {
                this.TCPPORTNO = br.ReadUInt16();
                this.USETCPIP = br.ReadByte();
            }
            else
            {
                this.TCPPORTNO = 0;
                this.USETCPIP = 0;
            }

            if (nFileVersion >= 9)
            {
                this.USEFINEGAIN = br.ReadByte();
            }
            else
            {
                this.USEFINEGAIN = 0;
            }
        }

        /// <summary>
        /// Reads the record as stored, then overwrites UNITID with the target unit, so one unit's
        /// settings can be loaded into another.
        /// </summary>
        public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
        {
            this.Read(ms, nFileVersion);
            this.UNITID = (byte)nDstUnitID;
        }
        
        /// <summary>
        /// Always writes the full six-byte layout that Read expects from version 9 on, whatever
        /// version the record came from.
        /// </summary>
        public override void Write(Stream ms)
        {
            BinaryWriter bw     = new BinaryWriter(ms);
            bw.Write(this.UNITID);
            bw.Write(this.COMMSPEED);
            bw.Write(this.TCPPORTNO);
            bw.Write(this.USETCPIP);
            bw.Write(this.USEFINEGAIN);
        }
        #endregion
    }
}
