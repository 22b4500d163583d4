/*
 * Holds one change-safe row for a unit as bytes and converts it from a DataRow or to and from a
 * binary stream. Read and Write use the same fixed order of six single bytes, UNITID first, so the
 * two methods must change together.
 */
using System;
using System.Data;
using System.IO;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEX.Data
{
  internal class DBChangeSafePresetEnt : DBEntity
  {
    public byte UNITID;
    public byte MEMORYNO;
    public byte GROUPA;
    public byte GROUPB;
    public byte GROUPC;
    public byte GROUPD;

    public DBChangeSafePresetEnt()
    {
    }

    /// <summary>
    /// Each column goes through Convert.ToInt64 and then a byte cast, which in the default
    /// unchecked context keeps the low eight bits, so 300 becomes 44. Conversion errors are logged
    /// and rethrown.
    /// </summary>
    public DBChangeSafePresetEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
    {
      try
      {
        this.UNITID = (byte) Convert.ToInt64(nUnitID);
        this.MEMORYNO = (byte) Convert.ToInt64(dtRow["MEMORYNO"]);
        this.GROUPA = (byte) Convert.ToInt64(dtRow["GROUPA"]);
        this.GROUPB = (byte) Convert.ToInt64(dtRow["GROUPB"]);
        this.GROUPC = (byte) Convert.ToInt64(dtRow["GROUPC"]);
        this.GROUPD = (byte) Convert.ToInt64(dtRow["GROUPD"]);
      }
      catch (Exception ex)
      {
        LoggingHelper.ErrorLog(ex);
        throw ex;
      }
    }

    public override void Read(Stream ms, uint nFileVersion)
    {
      BinaryReader binaryReader = new BinaryReader(ms);
      this.UNITID = binaryReader.ReadByte();
      this.MEMORYNO = binaryReader.ReadByte();
      this.GROUPA = binaryReader.ReadByte();
      this.GROUPB = binaryReader.ReadByte();
      this.GROUPC = binaryReader.ReadByte();
      this.GROUPD = binaryReader.ReadByte();
    }

    /// <summary>
    /// Reads the stored bytes, then replaces UNITID with the destination unit so the record lands
    /// there.
    /// </summary>
    public override void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID)
    {
      this.Read(ms, nFileVersion);
      this.UNITID = (byte) nDstUnitID;
    }

    public override void Write(Stream ms)
    {
      BinaryWriter binaryWriter = new BinaryWriter(ms);
      binaryWriter.Write(this.UNITID);
      binaryWriter.Write(this.MEMORYNO);
      binaryWriter.Write(this.GROUPA);
      binaryWriter.Write(this.GROUPB);
      binaryWriter.Write(this.GROUPC);
      binaryWriter.Write(this.GROUPD);
    }
  }
}
