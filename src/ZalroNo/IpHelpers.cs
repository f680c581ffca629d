using System.Net;

namespace GerenciadorQUAVOTO.ZalroNo
{
    public class RegistroDeIP
    {
        public IPAddress ip;
        public IPAddress mascara;
    }
    public class RegistroDeRota
    {
        public IPAddress destino { get; set; }
        public IPAddress mascara { get; set; }
        public IPAddress roteador { get; set; }

        /// <summary>
        /// Destination followed by "/" and IpHelpers.MaskToCidr of the mask. A null mascara throws.
        /// </summary>
        public string destinoComposto { get { return destino+"/"+IpHelpers.MaskToCidr(mascara.ToString()); }

        }
        public bool selecionado { get; set; }
    }
}

namespace GerenciadorQUAVOTO.ZalroNo
{
    public static class IpHelpers
    {
        /// <summary>
        /// Number of bits set in a dotted mask, e.g. "255.255.255.0" gives 24.
        /// </summary>
        public static int MaskToCidr(string mascara)
        {
            uint bits = ToUint(mascara);
            int cidr = 0;
            for (; bits != 0; bits <<= 1)
                cidr++;
            return cidr;
        }

        public static uint ToUint(string ip)
        {
            byte[] b = IPAddress.Parse(ip).GetAddressBytes();
            return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
        }

        public static string ToIpString(uint ip) => $"{ip >> 24}.{(ip >> 16) & 255}.{(ip >> 8) & 255}.{ip & 255}";
    }

    /// <summary>
    /// An IPv4 network given by an address and its mask; addresses are numbers in host order.
    /// </summary>
    public class IPSegment
    {
        public uint NetworkAddress { get; }
        public uint BroadcastAddress { get; }

        public IPSegment(string ip, string mascara)
        {
            uint bitsMascara = IpHelpers.ToUint(mascara);
            NetworkAddress = IpHelpers.ToUint(ip) & bitsMascara;
            BroadcastAddress = NetworkAddress | ~bitsMascara;
        }

        /// <summary>
        /// Addresses between the network and broadcast addresses: 254 for a /24.
        /// </summary>
        public uint NumberOfHosts => BroadcastAddress > NetworkAddress ? BroadcastAddress - NetworkAddress - 1 : 0;

        public System.Collections.Generic.IEnumerable<uint> Hosts()
        {
            for (ulong host = NetworkAddress + 1UL; host < BroadcastAddress; host++)
                yield return (uint)host;
        }
    }
}
