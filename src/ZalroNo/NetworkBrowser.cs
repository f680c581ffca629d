using GerenciadorQUAVOTO.CasosDeUso;
using GerenciadorQUAVOTO.Modelos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace GerenciadorQUAVOTO.ZalroNo
{
    /// <summary>
    /// The machine's routes and preferred address, and the checks that find QUAVOTO stations.
    /// </summary>
    public static class NetworkBrowser
    {
        /// <summary>
        /// Ping timeout in milliseconds and number of tries.
        /// </summary>
        public static int timeoutAtual = 1000;
        public static int retentativasAtual = 1;
        public static List<RegistroDeRota> Rotas { get; private set; } = new();

        /// <summary>
        /// Reads the route table from "route print": every row that starts with a dotted
        /// destination and mask. A gateway that is not an address ("On-link") is left null.
        /// </summary>
        public static void Init()
        {
            Rotas = new();
            Utils.ExecutaComando("route print", out string saida);
            foreach (string linha in saida.Split('\n'))
            {
                string[] campos = linha.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                if (campos.Length >= 3 && EnderecoIPv4(campos[0], out var destino) && EnderecoIPv4(campos[1], out var mascara))
                {
                    EnderecoIPv4(campos[2], out var roteador);
                    Rotas.Add(new RegistroDeRota { destino = destino, mascara = mascara, roteador = roteador });
                }
            }
        }

        private static bool EnderecoIPv4(string texto, out IPAddress endereco) =>
            IPAddress.TryParse(texto, out endereco) && texto.Count(c => c == '.') == 3;

        /// <summary>
        /// IPv4 address and mask of the first active interface with a gateway; without one, of
        /// the first active interface.
        /// </summary>
        public static RegistroDeIP IPPreferencial()
        {
            var interfaces = NetworkInterface.GetAllNetworkInterfaces()
                .Where(i => i.OperationalStatus == OperationalStatus.Up)
                .OrderByDescending(i => i.GetIPProperties().GatewayAddresses.Any(g => g.Address.AddressFamily == AddressFamily.InterNetwork));
            foreach (var placa in interfaces)
                foreach (var endereco in placa.GetIPProperties().UnicastAddresses)
                    if (endereco.Address.AddressFamily == AddressFamily.InterNetwork)
                        return new RegistroDeIP { ip = endereco.Address, mascara = endereco.IPv4Mask };
            return new RegistroDeIP { ip = IPAddress.Loopback, mascara = IPAddress.Parse("255.0.0.0") };
        }

        /// <summary>
        /// A route worth scanning: not the default route, a single host, multicast, broadcast or
        /// loopback.
        /// </summary>
        public static bool DestinoValido(IPAddress destino, IPAddress mascara)
        {
            byte primeiro = destino.GetAddressBytes()[0];
            return !destino.Equals(IPAddress.Any)
                && !mascara.Equals(IPAddress.Broadcast)
                && !destino.Equals(IPAddress.Broadcast)
                && !IPAddress.IsLoopback(destino)
                && (primeiro < 224 || primeiro > 239);
        }

        public static bool ehAlcancavel(string ip)
        {
            using Ping ping = new();
            for (int tentativa = 0; tentativa < Math.Max(1, retentativasAtual); tentativa++)
            {
                try
                {
                    if (ping.Send(ip, timeoutAtual).Status == IPStatus.Success)
                        return true;
                }
                catch (PingException) { }
            }
            return false;
        }

        public static bool ehServidorQUAVOTO(string ip)
        {
            using var cliente = new ObterStatusDaEstacao(ip);
            return cliente.Disponivel();
        }

        /// <summary>
        /// The station at the address, with the status it reports; null when the address is not
        /// reachable (ping, with timeoutAtual and retentativasAtual) or no station answers.
        /// </summary>
        public static Estacao? ValidaEstacao(string ip)
        {
            if (!ehAlcancavel(ip))
                return null;
            using var cliente = new ObterStatusDaEstacao(ip);
            StatusDaEstacaoCompleto? status = cliente.Disponivel() ? cliente.Obter() : null;
            return status == null ? null : new Estacao { enderecoIP = ip, status = status };
        }
    }
}
