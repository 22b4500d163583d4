/*
 * Serves live level-meter status for each level area and channel. Initialize builds one row per
 * area and channel pair from LevelAreaInfo, skipping LEVELAREA.None. Incoming LEVEL values are not
 * stored in the table. SetInt32Values turns each one into ten times the base-10 logarithm of the
 * level scaled by 100, and pushes it to the matching meter object from DataDynamic.
 * ResetStatusData drives every meter to the floor value -71.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// 出力状態テーブル
    ///
    /// </summary>
    internal class DBStatusLevel : DBStatusBase, IRequireInitialize, IDynamicStatus
    {
        /// <summary>
        /// The table has only the key columns. LEVEL appears in the parameter list but not here.
        /// </summary>
        private static readonly string[] aryCreateTableFormat = new string[]{
                        "LEVELAREA", "CH"};

        /// <summary>
        /// Built once from the key columns and filled with the table name, level area and channel.
        /// </summary>
        private static readonly string sInsertRecordFormat = DBTableBase.GetInsertTable(aryCreateTableFormat);

        /// <summary>
        /// Shared by every instance and filled once by the static constructor.
        /// </summary>
        private static List<DataParamType> m_lstStatusParam = new List<DataParamType>();

        public DBStatusLevel(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(DBTableBase.GetInitializeTable(aryCreateTableFormat));
        }
        static DBStatusLevel()
        {
            m_lstStatusParam.Add(new DataParamType("LEVELAREA", true, TypeCode.Byte));
            m_lstStatusParam.Add(new DataParamType("CH", true, TypeCode.Byte));
            m_lstStatusParam.Add(new DataParamType("LEVEL", false, TypeCode.UInt32));
        }

        public void Initialize()
        {
            // Old rows are removed first, so repeated calls do not duplicate entries.
            Delete();
            var cmd = Connection.CreateCommand();
            //最初から全部作成する。


            Action<LEVELAREA> addProc = (LEVELAREA nLevelArea) =>
            {
                foreach (var levelAreaInfo in LevelAreaInfo.LevelAreaInfoEnumeration(nLevelArea))
                {
                    cmd.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(levelAreaInfo.LevelArea), levelAreaInfo.Channel);
                    cmd.ExecuteNonQuery();
                }
            };


            // Every LEVELAREA value except None is expanded into its channels.
            Array enumArray = Enum.GetValues(typeof(LEVELAREA));

            foreach (var nLevelArea in enumArray)
            {
                if ((LEVELAREA)nLevelArea == LEVELAREA.None) { continue; }
                addProc((LEVELAREA)nLevelArea);
            }
        }
        public override List<DataParamType> GetStatusParams()
        {
            return m_lstStatusParam;
        }

        /// <summary>
        /// ステータスデータの設定
        /// </summary>
        /// <param name="dicParam"></param>
        /// <returns></returns>
        public override int[] SetInt32Values(Dictionary<string, object> dicParam, Dictionary<string, object> dicWhere)
        {

            int[] arySum = new int[0];
            // If LEVELAREA, CH or LEVEL is missing, nothing changes and the empty array is
            // returned.
            if (dicWhere.ContainsKey("LEVELAREA") == false) { return arySum; }
            if (dicWhere.ContainsKey("CH") == false) { return arySum; }
            if (dicParam.ContainsKey("LEVEL") == false) { return arySum; }

            LEVELAREA nLevelArea = (LEVELAREA)Convert.ToInt32(dicWhere["LEVELAREA"]);
            int nCh = Convert.ToInt32(dicWhere["CH"]);
            LevelAreaInfo info = LevelAreaInfo.GetLevelAreaInfo(nLevelArea, nCh);
            var meterInfo = DataDynamic.GetDB(UnitID).GetLevelStatusObj(info);
            // If no meter exists for the area and channel, the value is dropped.
            if (meterInfo != null)
            {

                float fLevelAverage;
                fLevelAverage = ConvetNetInt32ToLocalSingle(dicParam["LEVEL"]);

                // Levels below 1e-9, including zero and negatives, map to -71. Without this, Log10
                // of 0 gives negative infinity and Convert.ToInt32 would throw OverflowException.
                if (fLevelAverage < 1e-09)
                {
                    meterInfo.UpdateLevel(-71);//全く音がない
                }
                else
                {
                    //メーターに設定する値は10倍値
                    int nLevelAverage = Convert.ToInt32(10.0 * Math.Log10(fLevelAverage * 100.0f));
                    // For example, a level of 1.0 gives 10*log10(100)=20, and 0.01 gives 0.
                    // Convert.ToInt32 rounds halves to even.
                    meterInfo.UpdateLevel(nLevelAverage);
                }
            }

            // The result is always an empty array. The work is done through the meter object.
            return arySum;

        }
        /// <summary>
        /// Sends -71, the same value used for silence above, to every meter that exists for each
        /// area and channel.
        /// </summary>
        public void ResetStatusData()
        {
            var cmd = Connection.CreateCommand();

            Action<LEVELAREA> resetProc = (LEVELAREA nLevelArea) =>
            {
                foreach (var info in LevelAreaInfo.LevelAreaInfoEnumeration(nLevelArea))
                {
                    var meterInfo = DataDynamic.GetDB((UnitIDType)UnitID).GetLevelStatusObj(info);
                    if (meterInfo != null)
                    {
                        meterInfo.UpdateLevel(-71);
                    }
                }


            };

            Array enumArray = Enum.GetValues(typeof(LEVELAREA));

            foreach (var nLevelArea in enumArray)
            {
                if ((LEVELAREA)nLevelArea == LEVELAREA.None) { continue; }
                resetProc((LEVELAREA)nLevelArea);
            }

        }

    }

}
