/*
 * Builds Windows route add and route delete commands from parsed addresses and runs them through
 * Utils.ExecutaComando. It returns false without running anything when any argument fails to
 * parse.
 */
using System.Net;

namespace GerenciadorQUAVOTO.ZalroNo
{
    public static class Route
    {
        public static bool AdicionaSubrede(string destino, string mascara, string gateway)
        {
            if (!IPAddress.TryParse(destino, out var ipDestino) || !IPAddress.TryParse(mascara, out var ipMascara) || !IPAddress.TryParse(gateway, out var ipGateway))
                return false;

            // The parsed values are formatted back to text, so only normalized address text
            // reaches the command string.
            string cmd = $"route add {ipDestino} MASK {ipMascara} {ipGateway}";

            return Utils.ExecutaComando(cmd);
        }


        public static bool RemoverSubrede(string destino, string mascara)
        {
            if (!IPAddress.TryParse(destino, out var ipDestino) || !IPAddress.TryParse(mascara, out var ipMascara))
                return false;

            return Utils.ExecutaComando("route delete " + ipDestino + " MASK " + ipMascara);
        }
    }
}
