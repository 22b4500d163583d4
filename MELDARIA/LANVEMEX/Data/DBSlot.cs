/*
 * Holds one row per physical slot of a unit, with the card code in that slot, plus running totals
 * of audio input and output channels taken from those cards. Initialize fills a row per slot with
 * card 0. Load and Attach insert rows, and SetPhysicalInfo changes one slot. Each of these three
 * then recomputes InputChNum and OutputChNum through CalcChannelNum. Save copies this unit's rows
 * to a file table with the same columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// ユニット内のカードを管理するテーブル
    /// </summary>
    internal class DBSlot : DBTableBase, IRequireInitialize,
        IRequireFileIO
    {

        /// <summary>
        /// Rows carry no unit column.
        /// </summary>
        private const string sCreateTableFormat =
                        "[RID] INTEGER PRIMARY KEY," +
                        "[PHYSICALNO] INTEGER," +
                        "[D2KCARD] INTEGER";

        private const string sInsertRecordFormat = "INSERT INTO {0} (PHYSICALNO, D2KCARD) " +
                                         "VALUES({1}, {2})";

        /// <summary>
        /// File layout, identical to the working layout.
        /// </summary>
        private const string sCreateTableFormat2 =
                        "[RID] INTEGER PRIMARY KEY," +
                        "[PHYSICALNO] INTEGER," +
                        "[D2KCARD] INTEGER";

        private const string sReplaceRecordFormat = "REPLACE INTO {0} (PHYSICALNO, D2KCARD) " +
                                        "VALUES({1}, {2})";


        /// <summary>
        /// Sum of ChannelNum over AudioIn cards, refreshed by CalcChannelNum. It stays 0 until the
        /// first recompute.
        /// </summary>
        public int InputChNum { get; private set; }
        /// <summary>
        /// The same sum for AudioOut cards.
        /// </summary>
        public int OutputChNum { get; private set; }


        public DBSlot(DbConnection cnn, string sTableName, UnitIDType nUnitID)
            : base(cnn, sTableName, nUnitID)
        {
            CreateTable(sCreateTableFormat);
            InputChNum = 0;
            OutputChNum = 0;
        }
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            var cmd = Connection.CreateCommand();
            //最初から全部作成する。
            foreach (var nPhysicalNo in DataConst.PhysicalEnumeration())
            {
                // Every slot starts with card code 0. The channel totals are not recomputed here.
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName, Convert.ToInt32(nPhysicalNo), 0);
                cmd.ExecuteNonQuery();

            }
        }
        /// <summary>
        /// 機器情報から、スロット情報DBへ読み込む。
        /// </summary>
        /// <param name="cmdFile"></param>
        /// <param name="nFileVersion"></param>
        public void Load(SQLiteCommand cmdFile, uint nFileVersion)
        {
            // Clears the working rows so the file rows replace them.
            Delete();
            var dtRows = DBHelper.GetAllValues(this.Select(cmdFile), TableName);
            var cmd = Connection.CreateCommand();


            // InputChNum and OutputChNum are recomputed after the rows are inserted.
            foreach (DataRow drRow in dtRows)
            {

                // PHYSICALNO and D2KCARD are copied as integers. RID is not carried over.
                cmd.CommandText = string.Format(sInsertRecordFormat
                    , TableName
                    , Convert.ToInt32(drRow["PHYSICALNO"])
                    , Convert.ToInt32(drRow["D2KCARD"]));




                cmd.ExecuteNonQuery();
            }

            CalcChannelNum();
        }

        /// <summary>
        /// スロット情報DBから、機器情報へ。
        /// </summary>
        /// <param name="cmdFile"></param>
        /// <param name="nFileVersion"></param>
        public void Save(DbCommand cmdFile, uint nFileVersion)
        {
            // CREATE TABLE has no IF NOT EXISTS, so the file must not already hold this table.
            var sQuery = string.Format("CREATE TABLE {0} ({1})", TableName, sCreateTableFormat2);
            cmdFile.CommandText = sQuery;
            cmdFile.ExecuteNonQuery();

            var dtRows = GetAllValues(UnitID);
            if (dtRows != null)
            {
                foreach (var drRow in dtRows.Rows)
                {
                    var dr = drRow as DataRow;
                    if (dr != null)
                    {

                        // REPLACE omits RID, so each statement stores its row under a new rowid.
                        cmdFile.CommandText = string.Format(sReplaceRecordFormat
                            , TableName
                            , Convert.ToInt32(dr["PHYSICALNO"])
                            , Convert.ToInt32(dr["D2KCARD"])
                            );


                        cmdFile.ExecuteNonQuery();
                    }
                }
            }

        }
        public override void Attach(object obj)
        {
            // Objects of other types are ignored.
            DBSlotEnt entity = obj as DBSlotEnt;
            if (entity != null)
            {
                var cmd = Connection.CreateCommand();
                cmd.CommandText = string.Format(sInsertRecordFormat, TableName
                    , entity.PHYSICALNO, entity.D2KCARD);

                cmd.ExecuteNonQuery();

                // Keeps the channel totals in step with the added card.
                CalcChannelNum();

            }
        }
        /// <summary>
        /// 物理スロットにあるD2Kカードの情報を取得
        /// </summary>
        /// <param name="nPhysicalNo"></param>
        /// <returns></returns>
        public LANVEMEXCard GetPhysicalInfo(PhysicalNo nPhysicalNo)
        {
            var dicParam = new Dictionary<string, object>();
            dicParam["PHYSICALNO"] = nPhysicalNo;
            // Reads D2KCARD for rows whose PHYSICALNO matches. If several come back, the first one
            // wins.
            var values = GetInt32Value("D2KCARD", dicParam);
            // A slot with no row reports a blank card.
            if (values.Length < 1) { return LANVEMEXCard.Blank; }


            return (LANVEMEXCard)values[0];

        }

        /// <summary>
        /// 物理スロットに対してD2Kカードの情報を設定
        /// </summary>
        /// <param name="nPhysicalNo"></param>
        /// <param name="cardInfo"></param>
        public void SetPhysicalInfo(PhysicalNo nPhysicalNo, LANVEMEXCard cardInfo)
        {
            var att = CardAttribute.GetAttribute(cardInfo);
            var dicParam = new Dictionary<string, object>();
            dicParam["PHYSICALNO"] = nPhysicalNo;
            // The card enum is stored as its integer code.
            var dicValues = new Dictionary<string, object>() { { "D2KCARD", Convert.ToInt32(cardInfo) } };
            SetInt32Values(dicValues, dicParam);
            CalcChannelNum();
        }
        /// <summary>
        /// Rebuilds both totals from zero over the D2KCARD codes returned with no filter. For
        /// example, two AudioIn cards of 8 channels and one AudioOut card of 4 give InputChNum
        /// 8+8=16 and OutputChNum 4. Other card types add nothing.
        /// </summary>
        private void CalcChannelNum()
        {
            var dicParam = new Dictionary<string, object>();
            var cardInfos = GetInt32Value("D2KCARD", dicParam);
            InputChNum = 0;
            OutputChNum = 0;
            foreach (int nVal in cardInfos)
            {
                var att= CardAttribute.GetAttribute((LANVEMEXCard)nVal);
                if (att.Type == CardType.AudioIn)
                {
                    InputChNum += att.ChannelNum;
                }
                else if (att.Type == CardType.AudioOut)
                {
                    OutputChNum += att.ChannelNum;

                }
            }

        }

        /// <summary>
        /// データ型
        /// </summary>
        /// <returns></returns>
        public override Type GetDataType()
        {
            // Entities for this table are DBSlotEnt.
            return typeof(DBSlotEnt);
        }

    }

}
