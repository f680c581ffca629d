/*
 * Starts a Python process from the stubs/ folder, namely a station, the intranet API or a plain
 * HTTP file server for the catalogue. It waits until a TCP connection to the process's port
 * succeeds. Dispose stops the process. The processes use fixed ports and addresses, and the tests
 * share static state in `Registros`, so parallel runs are turned off.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using GerenciadorQUAVOTO.Modelos;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GerenciadorQUAVOTO.Tests
{
    /// <summary>
    /// A stand-in from stubs/, started with fresh data and stopped at Dispose.
    /// </summary>
    public sealed class Servico : IDisposable
    {
        /// <summary>
        /// Walks up from the test binaries' folder to the first folder that contains stubs/.
        /// `First` throws if there is none.
        /// </summary>
        public static readonly string Raiz = Raizes().First(d => Directory.Exists(Path.Combine(d, "stubs")));
        private readonly Process processo;

        private static System.Collections.Generic.IEnumerable<string> Raizes()
        {
            for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
                yield return d.FullName;
        }

        private Servico(string endereco, int porta, params string[] argumentos)
        {
            // Each argument is wrapped in quotes. The working directory is `Raiz`, so the relative
            // stubs/ paths resolve.
            processo = Process.Start(new ProcessStartInfo("python3", string.Join(" ", argumentos.Select(a => $"\"{a}\"")))
            {
                UseShellExecute = false,
                WorkingDirectory = Raiz
            })!;
            // Tries to connect up to 100 times, 100 ms apart. The first successful connect
            // returns. If none succeeds, the process is stopped and a timeout is thrown.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using var cliente = new TcpClient(endereco, porta);
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            Dispose();
            throw new TimeoutException($"O serviço {argumentos[0]} não respondeu em {endereco}:{porta}.");
        }

        /// <summary>
        /// Invariant culture keeps the duration as "0.5" rather than "0,5" on cultures that use a
        /// decimal comma.
        /// </summary>
        public static Servico Estacao(string ip, string nome, double duracao = 0.5) =>
            new(ip, 9986, "stubs/estacao_quavoto.py", ip, "stubs/estacao_exemplo.json", "--nome", nome, "--duracao", duracao.ToString(CultureInfo.InvariantCulture));

        public const string UrlIntranet = "http://127.0.0.1:18085";
        public static Servico Intranet() => new("127.0.0.1", 18085, "stubs/intranet.py", "stubs/intranet_exemplo.json", "--porta", "18085");

        public const string UrlPacotes = "http://127.0.0.1:18086/quavoto/pacotes_mu.yaml";
        /// <summary>
        /// Python's built-in `http.server` serving stubs/fornecedor on port 18086.
        /// </summary>
        public static Servico Fornecedor() => new("127.0.0.1", 18086, "-m", "http.server", "--bind", "127.0.0.1", "18086", "--directory", "stubs/fornecedor");

        /// <summary>
        /// The example station's status, as the station stand-in starts with it.
        /// </summary>
        public static StatusDaEstacaoCompleto StatusDeExemplo(string nome)
        {
            // Reads the same JSON the station process is started with, then renames the station.
            var status = JsonConvert.DeserializeObject<StatusDaEstacaoCompleto>(File.ReadAllText(Path.Combine(Raiz, "stubs", "estacao_exemplo.json")))!;
            status.nome_da_estacao = nome;
            return status;
        }

        public void Dispose()
        {
            if (!processo.HasExited)
                processo.Kill();
            // Waiting for exit lets the next test reuse the port.
            processo.WaitForExit();
        }
    }
}
