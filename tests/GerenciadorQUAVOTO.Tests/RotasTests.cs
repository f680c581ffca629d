/*
 * Tests adding and removing subnet routes and the route list read by `NetworkBrowser`. Route
 * commands run through a command interpreter in stubs/, which `PATH` and `CMD_ROTAS` point at.
 * Also checks the address arithmetic in `IpHelpers` and `IPSegment`.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GerenciadorQUAVOTO.ZalroNo;
using Xunit;

namespace GerenciadorQUAVOTO.Tests
{
    public class RotasTests
    {
        public RotasTests()
        {
            // The command interpreter is the stand-in of stubs/, with a route table of its own.
            string stubs = Path.Combine(Servico.Raiz, "stubs");
            // xUnit builds a new instance for every test, so the check stops the folder from being
            // prepended again and again.
            if (!Environment.GetEnvironmentVariable("PATH")!.StartsWith(stubs))
                Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("CMD_ROTAS", Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA")!, "cmd-rotas.json"));
        }

        private static RegistroDeRota? Rota(string destino)
        {
            // The routes are re-read before every lookup, so they reflect the latest add or
            // remove.
            NetworkBrowser.Init();
            return NetworkBrowser.Rotas.SingleOrDefault(r => r.destino.ToString() == destino);
        }

        [Fact]
        public void SubredeAdicionadaApareceNasRotasEEhRemovida()
        {
            Assert.True(Route.AdicionaSubrede("198.51.100.0", "255.255.255.0", "127.0.0.1"));
            RegistroDeRota rota = Rota("198.51.100.0")!;
            // The composed destination is in CIDR form, network/prefix.
            Assert.Equal("198.51.100.0/24", rota.destinoComposto);
            Assert.Equal(IPAddress.Loopback, rota.roteador);

            // A destination with extra text after the address is refused, and no route is added.
            Assert.False(Route.AdicionaSubrede("198.51.101.0 & calc", "255.255.255.0", "127.0.0.1"));
            Assert.Null(Rota("198.51.101.0"));

            Assert.True(Route.RemoverSubrede("198.51.100.0", "255.255.255.0"));
            Assert.Null(Rota("198.51.100.0"));
            // A second removal of the same subnet reports false.
            Assert.False(Route.RemoverSubrede("198.51.100.0", "255.255.255.0"));
        }

        [Fact]
        public void ListaDeRotasDoCatalogoGuardaSoAsSubredesPesquisaveis()
        {
            Route.AdicionaSubrede("198.51.100.0", "255.255.255.0", "127.0.0.1");
            try
            {
                NetworkBrowser.Init();
                // Only the added subnet passes `DestinoValido`. The other routes are listed but
                // filtered out.
                var validas = NetworkBrowser.Rotas.Where(r => NetworkBrowser.DestinoValido(r.destino, r.mascara)).Select(r => r.destinoComposto);
                Assert.Equal(new[] { "198.51.100.0/24" }, validas);
                Assert.Equal(6, NetworkBrowser.Rotas.Count);
            }
            finally
            {
                // Removed even if an assert fails, so the route table stays as the other tests
                // expect.
                Route.RemoverSubrede("198.51.100.0", "255.255.255.0");
            }

            RegistroDeIP preferencial = NetworkBrowser.IPPreferencial();
            Assert.Equal(AddressFamily.InterNetwork, preferencial.ip.AddressFamily);
            // The preferred address is IPv4, with a mask prefix between 1 and 32.
            Assert.InRange(IpHelpers.MaskToCidr(preferencial.mascara.ToString()), 1, 32);
        }

        [Fact]
        public void AritmeticaDeEnderecos()
        {
            Assert.Equal(24, IpHelpers.MaskToCidr("255.255.255.0"));
            Assert.Equal(30, IpHelpers.MaskToCidr("255.255.255.252"));
            Assert.Equal(0, IpHelpers.MaskToCidr("0.0.0.0"));
            // 0xC000020A splits into the bytes C0, 00, 02 and 0A, which are 192, 0, 2 and 10.
            Assert.Equal("192.0.2.10", IpHelpers.ToIpString(0xC000020A));

            var rede24 = new IPSegment("192.0.2.77", "255.255.255.0");
            Assert.Equal("192.0.2.0", IpHelpers.ToIpString(rede24.NetworkAddress));
            // /24 from .77: the network is .0, and 256 addresses minus the network and broadcast
            // leave 254 hosts, .1 to .254.
            Assert.Equal(254u, rede24.NumberOfHosts);
            Assert.Equal("192.0.2.1", IpHelpers.ToIpString(rede24.Hosts().First()));
            Assert.Equal("192.0.2.254", IpHelpers.ToIpString(rede24.Hosts().Last()));
            Assert.Equal(254, rede24.Hosts().Count());

            var rede30 = new IPSegment("192.0.2.6", "255.255.255.252");
            // /30 from .6: 6 AND 252 gives 4, so the network is .4 and the only hosts are .5 and
            // .6.
            Assert.Equal("192.0.2.4", IpHelpers.ToIpString(rede30.NetworkAddress));
            Assert.Equal(2u, rede30.NumberOfHosts);
            Assert.Equal(new[] { "192.0.2.5", "192.0.2.6" }, rede30.Hosts().Select(IpHelpers.ToIpString));
        }
    }
}
