using System;
using System.Net;
using System.Text;

namespace MELDARIA.IPConfigHelper
{
    /// <summary>
    /// IP configuration of one unit, as a search reply carries it and as a write sends it back.
    /// Wire layout (38 bytes): MAC address 6, host address 4, subnet mask 4, default gateway 4,
    /// model name 16 (ASCII, NUL padded), version 4 (big-endian).
    /// </summary>
    public class TOAIPCFG
    {
        public const int Length = 38;

        public TOAIPCFG(IPAddress ipaHost)
        {
            HostAddress = ipaHost;
            SubnetMask = IPAddress.Any;
            DefaultGW = IPAddress.Any;
            ModelName = "";
        }

        public ulong MACAddress { get; set; }
        public IPAddress HostAddress { get; set; }
        public IPAddress SubnetMask { get; set; }
        public IPAddress DefaultGW { get; set; }
        public string ModelName { get; set; }
        public uint VersionNo { get; set; }
        /// <summary>Local address the reply came in on.</summary>
        public IPAddress NICAddress { get; set; }
        /// <summary>Subnet mask of that local address.</summary>
        public IPAddress NICIPv4Mask { get; set; }

        public byte[] ToBytes()
        {
            byte[] ary = new byte[Length];
            IPConfig.PutMAC(ary, 0, MACAddress);
            Array.Copy(HostAddress.GetAddressBytes(), 0, ary, 6, 4);
            Array.Copy(SubnetMask.GetAddressBytes(), 0, ary, 10, 4);
            Array.Copy(DefaultGW.GetAddressBytes(), 0, ary, 14, 4);
            byte[] name = Encoding.ASCII.GetBytes(ModelName ?? "");
            Array.Copy(name, 0, ary, 18, Math.Min(name.Length, 16));
            ary[34] = (byte)(VersionNo >> 24);
            ary[35] = (byte)(VersionNo >> 16);
            ary[36] = (byte)(VersionNo >> 8);
            ary[37] = (byte)VersionNo;
            return ary;
        }

        public static TOAIPCFG FromBytes(byte[] ary, int nOffset)
        {
            Func<int, IPAddress> ip = (n) => new IPAddress(new byte[] { ary[nOffset + n], ary[nOffset + n + 1], ary[nOffset + n + 2], ary[nOffset + n + 3] });
            TOAIPCFG cfg = new TOAIPCFG(ip(6));
            cfg.MACAddress = IPConfig.GetMAC(ary, nOffset);
            cfg.SubnetMask = ip(10);
            cfg.DefaultGW = ip(14);
            cfg.ModelName = Encoding.ASCII.GetString(ary, nOffset + 18, 16).TrimEnd('\0');
            cfg.VersionNo = ((uint)ary[nOffset + 34] << 24) | ((uint)ary[nOffset + 35] << 16) | ((uint)ary[nOffset + 36] << 8) | ary[nOffset + 37];
            return cfg;
        }

        public override bool Equals(object obj)
        {
            TOAIPCFG cfg = obj as TOAIPCFG;
            if (cfg == null) return false;
            return MACAddress == cfg.MACAddress && object.Equals(HostAddress, cfg.HostAddress);
        }

        public override int GetHashCode()
        {
            return MACAddress.GetHashCode() ^ (HostAddress == null ? 0 : HostAddress.GetHashCode());
        }
    }

    /// <summary>Control commands a unit takes by MAC address.</summary>
    public enum CTRLCMD : byte
    {
        /// <summary>restart</summary>
        RST = 1,
        /// <summary>test on</summary>
        M2SADDR = 2,
        /// <summary>test off</summary>
        S2MADDR = 3,
    }

    /// <summary>Control request and its acknowledge: command 1, MAC address 6.</summary>
    public class TOAIPCTRLACK
    {
        public TOAIPCTRLACK(CTRLCMD nCommand, ulong nMACAddress)
        {
            nCtrlCommand = nCommand;
            this.nMACAddress = nMACAddress;
        }

        public CTRLCMD nCtrlCommand { get; private set; }
        public ulong nMACAddress { get; private set; }
    }

    /// <summary>Acknowledge of a configuration write: MAC address 6.</summary>
    public class TOAIPWRIACK
    {
        public TOAIPWRIACK(ulong nMACAddress)
        {
            this.nMACAddress = nMACAddress;
        }

        public ulong nMACAddress { get; private set; }
    }
}
