using System;
using System.Collections.Generic;
using System.Data.Common;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// Data base attached parameter for Slot Satatus
    /// </summary>
    public class DBSlotStatus : DBStatusBase, IPermanent
    {
        /// <summary>
        /// Each Record Format String of Create Table
        /// </summary>
        private static readonly string[] aryCreateTableFormat =
        {
            "PHYSICALNO",
            "ENABLED",
            "D2KCARD"
        };

        /// <summary>
        /// Each Table Record Insert String
        /// </summary>
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

        /// <summary>
        /// List of <see cref="DataParamType"/> that can be edited.
        /// </summary>
        private static List<DataParamType> m_lstStatusParam;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cnn">Database Connection</param>
        /// <param name="sTableName">Target BaseTable Name</param>
        /// <param name="nUnitID">Unit ID</param>
        public DBSlotStatus(DbConnection cnn, string sTableName, UnitIDType nUnitID) : base(cnn, sTableName, nUnitID)
        {
            CreateTable(GetInitializeTable(aryCreateTableFormat));
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        static DBSlotStatus()
        {
            m_lstStatusParam = new List<DataParamType>();
            m_lstStatusParam.Add(new DataParamType("PHYSICALNO", true, TypeCode.Byte));
            m_lstStatusParam.Add(new DataParamType("ENABLED", false, TypeCode.Byte));
            m_lstStatusParam.Add(new DataParamType("D2KCARD", false, TypeCode.Byte));
        }

        /// <summary>
        /// Initialize this entry.
        /// </summary>
        public void Initialize()
        {
            Initialize(TableName);
        }

        /// <summary>
        /// Initialize this entry.
        /// </summary>
        /// <param name="sTableName">Target base table name</param>
        public void Initialize(string sTableName)
        {
            // Delete runs first so that re-initializing never leaves duplicate slot rows.
            Delete();

            DbCommand cmd = Connection.CreateCommand();
            foreach (PhysicalNo physicalNo in DataConst.SlotEnumeration())
            {
                // Every slot starts disabled (ENABLED 0) with a Blank card type.
                cmd.CommandText = string.Format(sInsertRecordFormat
                                              , sTableName
                                              , (int)physicalNo
                                              , 0
                                              , (int)LANVEMEXCard.Blank);
                cmd.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Returns the edited <see cref="DataParamType"/>s.
        /// </summary>
        /// <returns>List of edited <see cref="DataParamType"/></returns>
        public override List<DataParamType> GetStatusParams()
        {
            return m_lstStatusParam;
        }
    }
}
