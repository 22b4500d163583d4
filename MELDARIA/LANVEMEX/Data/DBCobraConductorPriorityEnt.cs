/*
 * Holds a unit's conductor priority as two bytes and converts it from a DataRow or to and from a
 * binary stream, writing UNITID then PRIORITY in both Read and Write.
 */
using System;
using System.Data;
using System.IO;
using MELDARIA.WPFHelper;
using MELDARIA.LANVEMEX.Data;

namespace MELDARIA.LANVEMEX.Data
{
    internal class DBCobraConductorPriorityEnt : DBEntity
  {
    public byte UNITID;
    public byte PRIORITY;

    public DBCobraConductorPriorityEnt()
    {
    }

    /// <summary>
    /// Conversion errors from Load are logged and rethrown to the caller.
    /// </summary>
    public DBCobraConductorPriorityEnt(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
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

    private void Load(UnitIDType nUnitID, DataRow dtRow, uint nFileVersion)
    {
      this.UNITID = (byte) Convert.ToInt64(nUnitID);
      this.PRIORITY = (byte) Convert.ToInt64(dtRow["PRIORITY"]);
    }

    public override void Read(Stream ms, uint nFileVersion)
    {
      BinaryReader binaryReader = new BinaryReader(ms);
      this.UNITID = binaryReader.ReadByte();
      this.PRIORITY = binaryReader.ReadByte();
    }

    /// <summary>
    /// The stream's UNITID is read and then replaced by the destination unit.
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
      binaryWriter.Write(this.PRIORITY);
    }
  }
}
