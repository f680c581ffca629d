/*
 * Base class for clients that talk to a station over HTTP on a fixed port. The constructor checks
 * the IP, builds a base URL under the path quavoto, and creates one HttpClient that derived
 * classes share. Derived classes call Consultar to GET JSON, getting the object or null; Enviar to
 * POST a command, getting the station's sucesso flag; and TestarConectividade for a raw TCP probe.
 * Each helper blocks on its async call and turns any exception into null or false. Dispose
 * releases the shared client.
 */
using GerenciadorQUAVOTO.Modelos;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;

namespace GerenciadorQUAVOTO.Comum
{
    /// <summary>
    /// Classe base para clientes da API do QUAVOTO
    /// </summary>
    public abstract class ApiClienteBase : IDisposable
    {
        protected readonly HttpClient HttpClient;
        protected readonly string BaseUrl;
        private const int DefaultTimeoutMs = 2000;
        private const int DefaultPort = 9986;

        protected ApiClienteBase(string enderecoIP)
        {
            // The whitespace check runs before parsing. TryParse accepts IPv4 and IPv6 literals
            // and rejects host names, so DNS names cannot be used.
            if (string.IsNullOrWhiteSpace(enderecoIP) || !IsValidIpAddress(enderecoIP))
                throw new ArgumentException("Endereço IP inválido", nameof(enderecoIP));

            // UriBuilder puts an IPv6 literal in brackets, as a URL needs.
            BaseUrl = new UriBuilder("http", enderecoIP, DefaultPort, "quavoto").Uri.AbsoluteUri;
            HttpClient = new HttpClient { Timeout = TimeSpan.FromMilliseconds(DefaultTimeoutMs) };
        }

        protected bool TestarConectividade(int timeoutMs = 1000)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    var uri = new Uri(BaseUrl);
                    var host = uri.Host;

                    // The connect attempt races a delay. If the delay finishes first, the method
                    // returns false, and the using block disposes the socket while the attempt is
                    // still pending.
                    var connectTask = client.ConnectAsync(host, DefaultPort);
                    var timeoutTask = Task.Delay(timeoutMs);

                    if (Task.WhenAny(connectTask, timeoutTask).GetAwaiter().GetResult() == timeoutTask)
                        return false;

                    // The task has already completed here, so this only rethrows a failed connect,
                    // which the catch turns into false.
                    connectTask.GetAwaiter().GetResult(); // throws if exception
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// GET of a station resource; null when the station does not answer.
        /// </summary>
        protected T? Consultar<T>(string caminho) where T : class
        {
            try
            {
                // GetFromJsonAsync throws on a non-success status, a timeout or malformed JSON;
                // each of these becomes null.
                return HttpClient.GetFromJsonAsync<T>(BaseUrl + caminho).GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// POST of a station command; true only when the station answers with sucesso.
        /// </summary>
        protected bool Enviar(string caminho, object? corpo = null)
        {
            try
            {
                var resposta = HttpClient.PostAsJsonAsync(BaseUrl + caminho, corpo).GetAwaiter().GetResult();
                // The HTTP status is not checked; the body is read either way. An empty JSON body
                // or a missing flag gives false.
                return resposta.Content.ReadFromJsonAsync<RespostaPadrao>().GetAwaiter().GetResult()?.sucesso ?? false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool IsValidIpAddress(string ip)
        {
            return System.Net.IPAddress.TryParse(ip, out _);
        }

        public void Dispose()
        {
            HttpClient?.Dispose();
        }
    }
}
