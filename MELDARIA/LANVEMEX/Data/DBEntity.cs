using System;
using System.IO;

namespace MELDARIA.LANVEMEX.Data
{
    /// <summary>
    /// One record of a parameter table. Read and Write must use the same byte layout, because the
    /// load paths read exactly as many entities as the count says.
    /// </summary>
    [Serializable]
    public abstract class DBEntity
    {
        /// <summary>
        /// ストリームから読み込む
        /// </summary>
        /// <param name="ms"></param>
        public abstract void Read(Stream ms, uint nFileVersion);

        /// <summary>
        /// インポートする
        /// </summary>
        /// <param name="ms"></param>
        /// <param name="nDstUnitID"></param>
        public abstract void Import(Stream ms, uint nFileVersion, UnitIDType nDstUnitID);

        /// <summary>
        /// ストリームに書き出す
        /// </summary>
        /// <param name="ms"></param>
        public abstract void Write(Stream ms);
    }
}
