using System;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// Swaps the byte order of 16 and 32 bit values: the messages and the tables' binary
    /// import/export hold them big-endian, BinaryReader/BinaryWriter little-endian.
    /// </summary>
    public static class EndianHelper
    {
        public static short Change(short nValue)
        {
            return (short)Change((ushort)nValue);
        }

        public static ushort Change(ushort nValue)
        {
            return (ushort)(((nValue & 0x00FF) << 8) | ((nValue & 0xFF00) >> 8));
        }

        public static int Change(int nValue)
        {
            return (int)Change((uint)nValue);
        }

        public static uint Change(uint nValue)
        {
            return ((nValue & 0x000000FFU) << 24)
                | ((nValue & 0x0000FF00U) << 8)
                | ((nValue & 0x00FF0000U) >> 8)
                | ((nValue & 0xFF000000U) >> 24);
        }
    }
}
