/*
 * Tests sign-in, session persistence, release notes, the client's FTP version list and the package
 * catalogue. Each runs against a local HTTP process started by `Servico`. Most point
 * `Registros.UrlApiIntranet` at that process before calling the use cases. Several also check the
 * files kept under PROGRAMDATA\QUAVOTO.
 */
using System;
using System.IO;
using System.Reflection;
using GerenciadorQUAVOTO.CasosDeUso;
using GerenciadorQUAVOTO.CasosDeUso.Intranet;
using GerenciadorQUAVOTO.Comum;
using GerenciadorQUAVOTO.Modelos;
using Xunit;

namespace GerenciadorQUAVOTO.Tests
{
    public class IntranetTests
    {
        /// <summary>
        /// Session file that is written on sign-in and deleted on sign-out.
        /// </summary>
        private static readonly string ArquivoDeSessao = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA")!, "QUAVOTO", "autenticacao.json");

        /// <summary>
        /// What LoginIntranet does with a successful sign-in.
        /// </summary>
        private static void Entrar(string usuario, string senha)
        {
            var resposta = new AutenticarUsuario(null).Autenticar(usuario, senha).RBang();
            // Stores the token, client id and user flag as the current session.
            Registros.autenticacaoAtual = new RespostaAutenticacaoIntranet { token = resposta.Token, oidCliente = resposta.OidCliente, usuarioGalraro = resposta.UsuarioGalraro };
        }

        [Fact]
        public void LoginUsaAApiEscolhidaEDistingueIntranetExtranetESenhaErrada()
        {
            // Port 1 on loopback does not answer, so sign-in reports `ERRO` instead of throwing.
            Registros.UrlApiIntranet = "http://127.0.0.1:1";
            Assert.Equal(StatusOperacao.ERRO, new AutenticarUsuario(null).Autenticar("ana.souza", "segredo1").Status);

            using var intranet = Servico.Intranet();
            Registros.UrlApiIntranet = Servico.UrlIntranet;
            // A null argument uses `Registros.UrlApiIntranet`, while an explicit URL is used as
            // given.
            var interno = new AutenticarUsuario(null).Autenticar("ana.souza", "segredo1");
            Assert.Equal(StatusOperacao.SUCESSO, interno.Status);
            Assert.False(string.IsNullOrEmpty(interno.RBang().Token));
            Assert.True(interno.RBang().UsuarioGalraro);

            var externo = new AutenticarUsuario(Servico.UrlIntranet).Autenticar("loja.centro", "segredo2").RBang();
            Assert.Equal(4321, externo.OidCliente);
            Assert.False(externo.UsuarioGalraro);
            Assert.NotEqual(interno.RBang().Token, externo.Token);

            var errado = new AutenticarUsuario(null).Autenticar("ana.souza", "errada");
            Assert.Equal("Falha de autenticacao", errado.Erro!.Mensagem);
            // A wrong password still gives a response object, but with an empty token and an error
            // message.
            Assert.True(string.IsNullOrEmpty(errado.RBang().Token));
        }

        [Fact]
        public void SessaoSobreviveAoReinicioEValeEnquantoOServidorConheceOToken()
        {
            using var intranet = Servico.Intranet();
            Registros.UrlApiIntranet = Servico.UrlIntranet;
            Entrar("ana.souza", "segredo1");
            string token = Registros.autenticacaoAtual!.token;
            // Clears the private cached field, so the next read of `autenticacaoAtual` must load
            // it from the session file, as after a restart.
            typeof(Registros).GetField("_autenticacaoAtual", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
            Assert.Equal(token, Registros.autenticacaoAtual!.token);
            Assert.True(new ObterDadosUsuarioAtual().Obter());

            Registros.autenticacaoAtual = new RespostaAutenticacaoIntranet { token = "desconhecido" };
            // A token the server does not know fails the user-data check.
            Assert.False(new ObterDadosUsuarioAtual().Obter());

            // Setting the session to null deletes the file and ends the authenticated state.
            Registros.autenticacaoAtual = null;
            Assert.False(File.Exists(ArquivoDeSessao));
            Assert.False(Registros.autenticadoNaIntranet);
        }

        [Fact]
        public void NotasDaVersaoVemDecodificadas()
        {
            using var intranet = Servico.Intranet();
            Registros.UrlApiIntranet = Servico.UrlIntranet;
            Assert.Equal("Versão 5.3.0\nCorreção na emissão de cupons.", new ObterNotasDaVersao().Obter("pdv_caixa", "5.3.0"));
            // An unknown version makes the call throw.
            Assert.ThrowsAny<Exception>(() => new ObterNotasDaVersao().Obter("pdv_caixa", "9.9.9"));
        }

        [Fact]
        public void VersoesFtpDoClienteSaoGuardadasSoQuandoMudam()
        {
            using var intranet = Servico.Intranet();
            Registros.UrlApiIntranet = Servico.UrlIntranet;
            Entrar("loja.centro", "segredo2");
            string versoes = new ObterVersoesFtpDoUsuario().Obter(Registros.autenticacaoAtual!.oidCliente);
            Assert.Equal("pdv_caixa 5.3.0\nsrvcusto 2.2.0", versoes);

            Registros.versoesFTPCliente = versoes;
            string arquivo = Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA")!, "QUAVOTO", "versoes-ftp-cliente.txt");
            Assert.Equal(versoes, File.ReadAllText(arquivo));
            Assert.True(Registros.versoesFtpAtualizado);
            File.Delete(arquivo);
            // The value is unchanged, so the file deleted above is not written again.
            Registros.versoesFTPCliente = versoes;
            Assert.False(File.Exists(arquivo));
            Registros.autenticacaoAtual = null;

            Directory.Delete(Path.GetDirectoryName(arquivo)!, true);
            // A new value recreates the missing folder as well as the file.
            Registros.versoesFTPCliente = "srvcusto 2.2.0";
            Assert.Equal("srvcusto 2.2.0", File.ReadAllText(arquivo));
        }

        [Fact]
        public void CatalogoDePacotesBaixadoEhSalvoEServeQuandoODownloadFalha()
        {
            using (Servico.Fornecedor())
            {
                PacotesMU pacotes = new ObterPacotesMU(Servico.UrlPacotes).Obter()!;
                Assert.Equal(new[] { "5.3.0", "5.2.1", "5.1.0" }, pacotes.pacotes[0].versoes_no_ftp);
                // A successful download is saved and flagged as updated.
                Assert.True(Registros.pacotesMUAtualizado);
            }
            Registros.pacotesMU = null;
            Registros.CarregaPacotesMU();
            // The saved copy holds the version field of the served file.
            Assert.Equal("37", Registros.pacotesMU!.versao);

            Registros.pacotesMU = null;
            // With the server stopped, `Obter` falls back to the saved catalogue instead of
            // returning null.
            PacotesMU salvo = new ObterPacotesMU(Servico.UrlPacotes).Obter()!;
            Assert.Equal(new[] { "pdv_caixa", "srvcusto" }, salvo.pacotes.ConvertAll(p => p.nome));
        }
    }
}
