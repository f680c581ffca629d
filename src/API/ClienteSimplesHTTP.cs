using System.Net.Http;
using Flurl.Http;
using Newtonsoft.Json;

namespace GerenciadorQUAVOTO.API;

/// <summary>
/// One HTTP request sent with Flurl; the reply body is read as text when T is string, else as JSON
/// into T.
/// </summary>
public class ClienteSimplesHTTP
{
    private readonly HttpMethod metodo;
    private readonly string endpoint;
    private readonly object? corpo;

    public ClienteSimplesHTTP(HttpMethod metodo, string endpoint, object? corpo)
    {
        this.metodo = metodo;
        this.endpoint = endpoint;
        this.corpo = corpo;
    }

    public T Executa<T>()
    {
        IFlurlResponse resposta = (corpo == null ? endpoint.SendAsync(metodo) : endpoint.SendJsonAsync(metodo, corpo)).Result;
        string texto = resposta.GetStringAsync().Result;
        Conteudo conteudo = typeof(T) == typeof(string) ? Conteudo.TEXTO : Conteudo.JSON;
        return conteudo == Conteudo.TEXTO ? (T)(object)texto : JsonConvert.DeserializeObject<T>(texto)!;
    }
}
