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
