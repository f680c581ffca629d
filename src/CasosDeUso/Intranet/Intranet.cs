/*
 * Calls an intranet HTTP API to log users in, check the current session, fetch version notes and
 * list a client's module versions. Each class reads its base URL from
 * Registros.ObterUrlApiIntranet when constructed, though AutenticarUsuario uses a non-empty URL if
 * one is passed. ObterDadosUsuarioAtual and ObterVersoesFtpDoUsuario send
 * Registros.autenticacaoAtual.token as the Authorization header, so that token must be set before
 * they run. Flurl calls block on .Result, so these methods run synchronously.
 */
using System;
using System.Net.Http;
using GerenciadorQUAVOTO.Comum;
using Newtonsoft.Json;
using Flurl.Http;
using YamlDotNet.Core.Tokens;

using GerenciadorQUAVOTO.API;

using Microsoft.Win32;
using GerenciadorQUAVOTO.ZalroNo;

namespace GerenciadorQUAVOTO.CasosDeUso.Intranet;

public class AutenticarUsuario
{
    string Url { get; set; }
    public AutenticarUsuario(string url = null)
    {
        Url = !string.IsNullOrEmpty(url) ? url : Registros.ObterUrlApiIntranet();
    }

    /// <summary>
    /// Tries the intranet login first and the extranet login only if that returns null. An HTTP 400
    /// from both yields a Falha, and any exception becomes a result through
    /// ObterResultadoOperacaoParaExcecao instead of propagating.
    /// </summary>
    public ResultadoOperacao<ResultadoAutenticacao> Autenticar(string usuario, string senha)
    {
        try
        {
            Func<ResultadoAutenticacao> loginIntranet = () =>
            {
                // AllowHttpStatus(400) makes Flurl return a 400 response instead of throwing, so
                // rejected credentials become null here; other error statuses still throw and
                // reach the outer catch.
                var resultado = (Url + "/api/usuarios/login")
                    .AllowHttpStatus(400)
                    .PostJsonAsync(new
                    {
                        usuario,
                        senha
                    })
                    .Result;

                if(resultado is not null && resultado.StatusCode == 400) return null;

                // The body is parsed as untyped JSON and read dynamically, so field names are
                // checked only at run time.
                dynamic jsonObject = resultado.GetStringAsync().Result
                    .Pipe(x => JsonConvert.DeserializeObject(x));

                // Intranet users always get this fixed client id and are flagged as
                // UsuarioGalraro.
                return new ResultadoAutenticacao()
                {
                    Token = jsonObject.token,
                    OidCliente = 129056,
                    UsuarioGalraro = true
                };
            };

            Func<ResultadoAutenticacao> loginExtranet = () =>
            {
                var resultado = (Url + "/api/usuarios/loginextranet")
                    .AllowHttpStatus(400)
                    .PostJsonAsync(new
                    {
                        usuario,
                        senha
                    })
                    .Result;
                
                if (resultado is not null && resultado.StatusCode == 400) return null;

                dynamic jsonObject = resultado.GetStringAsync().Result
                    .Pipe(x => JsonConvert.DeserializeObject(x));

                // Unlike the intranet path, the client id comes from the response's oidCliente
                // field and is converted to int at run time.
                return new ResultadoAutenticacao()
                {
                    Token = jsonObject.token,
                    OidCliente = jsonObject.oidCliente,
                    UsuarioGalraro = false
                };
            };

            // The ?? operator runs loginExtranet only when loginIntranet returned null, so an
            // extranet user costs two requests; a null from both means failure.
            var resultadoLogin = loginIntranet() ?? loginExtranet();

            return new Switch<ResultadoOperacao<ResultadoAutenticacao>>()
                .Case(resultadoLogin is null, ResultadoOperacao<ResultadoAutenticacao>.Falha(new ErroSistema() { Mensagem = "Falha de autenticacao" }))
                .Default(ResultadoOperacao<ResultadoAutenticacao>.Sucesso(resultadoLogin))
                .Executar();                                                    
        }
        catch (Exception ex) { return ObterResultadoOperacaoParaExcecao<ResultadoAutenticacao>.Obter(ex); }
    }
    
    /// <summary>
    /// Holds what a successful login returns; UsuarioGalraro tells which of the two endpoints
    /// accepted the credentials.
    /// </summary>
    public class ResultadoAutenticacao
    {
        public string Token { get; set; }
        public int OidCliente { get; set; }
        public bool UsuarioGalraro { get; set; }
    }
}

public class DadosAutenticacaoIntranet
{
    public long oid { get; set; }
    public string login { get; set; }
    public string nome { get; set; }
}

public class ObterDadosUsuarioAtual
{
    private string url;

    public ObterDadosUsuarioAtual()
    {
        this.url = Registros.ObterUrlApiIntranet();
    }

    /// <summary>
    /// Returns true only when the response's login field is non-empty. A 401 is let through instead
    /// of throwing, so an unauthorized token gives false unless that body has a login field.
    /// </summary>
    public bool Obter()
    {
        var resultadoRequest = (url + "/api/usuarios/obterdadosusuarioatual")
            .AllowHttpStatus(401)
            .WithHeader("Authorization", Registros.autenticacaoAtual.token).GetStringAsync().Result;

        dynamic resultado = resultadoRequest != null ? resultadoRequest.Pipe(x => JsonConvert.DeserializeObject(x)) : null;

        string login = resultado?.login;

        return !string.IsNullOrEmpty(login);
    }
}

public class ObterNotasDaVersao
{
    private string url;

    public ObterNotasDaVersao()
    {
        this.url = Registros.ObterUrlApiIntranet();
    }

    public string Obter(string pacote, string versao)
    {
        var endpoint = $"{url}/api/quavoto/obternotasdaversao?pacote={pacote}&versao={versao}";

        var clienteHTTP = new ClienteSimplesHTTP(HttpMethod.Get, endpoint, null);

        // The endpoint's text is Base64-decoded before it is returned.
        return ZalroNo.Utils.Base64Decode(clienteHTTP.Executa<string>());
    }    
}

public class ObterVersoesFtpDoUsuario
{
    private string url;

    public ObterVersoesFtpDoUsuario()
    {
        this.url = Registros.ObterUrlApiIntranet();
    }

    /// <summary>
    /// Sends the stored token and converts CRLF to LF, so the returned list uses only LF line
    /// endings; with no AllowHttpStatus, any error status throws.
    /// </summary>
    public string Obter(int oidCliente)
    {
        return (url + $"/api/quavoto/ObterVersoesDosModulos?oidCliente={oidCliente}")
            .WithHeader("Authorization", Registros.autenticacaoAtual.token)
            .GetAsync()
            .ReceiveString()
            .Result
            .Replace("\r\n", "\n");
    }
}
