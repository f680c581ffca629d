using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GerenciadorQUAVOTO.CasosDeUso;
using GerenciadorQUAVOTO.Modelos;
using GerenciadorQUAVOTO.ZalroNo;
using Xunit;

namespace GerenciadorQUAVOTO.Tests
{
    public class EstacaoTests
    {
        /// <summary>
        /// The address the station process listens on.
        /// </summary>
        private const string IP = "127.0.0.2";

        [Fact]
        public void AdicionarEstacaoValidaOEnderecoDoServicoQUAVOTO()
        {
            // Disposing stops the process, so the checks after this block run with no station at
            // this address.
            using (Servico.Estacao(IP, "CAIXA01"))
            {
                Assert.True(NetworkBrowser.ehAlcancavel(IP));
                Assert.True(NetworkBrowser.ehServidorQUAVOTO(IP));
                Estacao estacao = NetworkBrowser.ValidaEstacao(IP)!;
                Assert.Equal(IP, estacao.enderecoIP);
                Assert.Equal("CAIXA01", estacao.ObterNome());
                Assert.Equal(new[] { "C:\\Sistemas" }, estacao.ObterLocalizacoesRaiz());
            }
            Assert.False(NetworkBrowser.ehServidorQUAVOTO("127.0.0.9"));
            Assert.Null(NetworkBrowser.ValidaEstacao("127.0.0.9"));
        }

        [Fact]
        public void LocalizarEncontraAsEstacoesDaSubrede()
        {
            using (Servico.Estacao("127.0.0.2", "CAIXA01"))
            using (Servico.Estacao("127.0.0.3", "CAIXA02"))
            {
                var encontradas = new IPSegment("127.0.0.0", "255.255.255.248").Hosts()
                    .Select(h => NetworkBrowser.ValidaEstacao(IpHelpers.ToIpString(h)))
                    .Where(e => e != null)
                    .Select(e => $"{e!.enderecoIP} {e.ObterNome()}");
                Assert.Equal(new[] { "127.0.0.2 CAIXA01", "127.0.0.3 CAIXA02" }, encontradas);
            }
        }

        [Fact]
        public void GerenciadorDeEstacaoAlteraAsOpcoesDeForcarAtualizacao()
        {
            using (Servico.Estacao(IP, "GER01"))
            {
                Estacao estacao = NetworkBrowser.ValidaEstacao(IP)!;
                new AlterarForcarAtualizacaoSRVCusto(IP).Alterar(true);
                new AlterarForcarAtualizacaoEnterprise(IP).Alterar(true);
                StatusDaEstacaoCompleto status = new ObterStatusDaEstacao(IP).Obter()!;
                Assert.True(status.forcar_atualizacao_srvcusto);
                Assert.True(status.forcar_atualizacao_enterprise);

                // The local copy is changed as well, then saved and reloaded, to check that the
                // flag survives the round trip.
                estacao.status!.forcar_atualizacao_srvcusto = true;
                Assert.True(Registros.SalvaEstacao(estacao));
                Assert.True(Registros.ObterEstacoes(true)!.Single(e => e.ObterNome() == "GER01").status!.forcar_atualizacao_srvcusto);
                // Removes the saved record so later tests do not find GER01.
                Registros.ExcluiEstacao(estacao);
            }
            // With the station stopped, this call throws instead of returning false.
            Assert.Throws<InvalidOperationException>(() => new AlterarForcarAtualizacaoSRVCusto(IP).Alterar(false));
        }

        [Fact]
        public void TarefasPendentesViramORoteiroDaEstacao()
        {
            // Built without a running station. It is set as the selected station because
            // `Registros.Tarefa` resolves tasks through it.
            var estacao = new Estacao { enderecoIP = IP, status = Servico.StatusDeExemplo("TAR01"), RaizSelecionada = "C:\\Sistemas", SubdiretorioSelecionado = "Loja" };
            Registros.estacaoSelecionada = estacao;
            TarefaQUAVOTO tarefa = Registros.Tarefa("pdv_caixa")!;
            // Both calls give the same instance, so edits made through either one are seen by the
            // other.
            Assert.Same(tarefa, estacao.Tarefa("pdv_caixa"));
            Assert.Equal("Versão Instalada: 5.2.1", tarefa.DescricaoVersao);
            // The example status has no srvcusto in Loja, so its installed version is null.
            Assert.Null(estacao.Tarefa("srvcusto")!.Versao);

            tarefa.Acao = AcaoQUAVOTO.ALTERAR;
            Assert.True(estacao.HaTarefasPendentes());
            // An action with no new version makes the station pending, yet it gives no entry in
            // the list.
            Assert.Empty(estacao.ObterListaDeTarefasPendentes());
            tarefa.NovaVersao = "5.3.0";
            Assert.Equal("Atualizar/Alterar \"Pdv Caixa\" de 5.2.1 para a versão 5.3.0 em \"C:\\Sistemas\\Loja\"", tarefa.ToString());

            Registros.SalvaEstacao(estacao);
            // The script is written to a file named after the station.
            Registros.SalvaRoteiroDeTarefas(estacao);
            string arquivo = Registros.ArquivoRoteiro("TAR01");
            var roteiro = new YamlDotNet.Serialization.DeserializerBuilder().Build().Deserialize<RoteiroDeTarefas>(File.ReadAllText(arquivo));
            Assert.Equal(IP, roteiro.endereco_ip);
            TarefaConfigurada configurada = Assert.Single(roteiro.tarefas);
            Assert.Equal(("pdv_caixa", "C:\\Sistemas", "Loja", AcaoQUAVOTO.ALTERAR, "5.3.0"),
                (configurada.pacote, configurada.localizacao, configurada.subdiretorio, configurada.acao, configurada.nova_versao));

            tarefa.Acao = AcaoQUAVOTO.NENHUMA;
            Registros.SalvaRoteiroDeTarefas(estacao);
            // When nothing is pending, saving the script deletes the existing file.
            Assert.False(File.Exists(arquivo));
            Registros.ExcluiEstacao(estacao);
        }

        /// <summary>
        /// Polls the execution status as ExecutorQUAVOTO does, gathering the log lines.
        /// </summary>
        private static StatusDeExecucao AguardaTarefa(List<string> log)
        {
            // Polls at most 100 times, 100 ms apart, which is about 10 seconds. It stops early
            // once the status is neither running nor cancel-requested. The log read after the loop
            // catches lines written after the last poll.
            StatusDeExecucao status = new ObterStatusDeExecucao(IP).Obter();
            for (int i = 0; i < 100 && (status == StatusDeExecucao.CORRENDO || status == StatusDeExecucao.CANCELAMENTO_SOLICITADO); i++)
            {
                Thread.Sleep(100);
                log.AddRange(new ObterLog(IP).Obter().log);
                status = new ObterStatusDeExecucao(IP).Obter();
            }
            log.AddRange(new ObterLog(IP).Obter().log);
            return status;
        }

        /// <summary>
        /// Expects exactly one installation root with a Loja subfolder. It returns null when the
        /// package is not installed there.
        /// </summary>
        private static string? VersaoNaLoja(string pacote) =>
            new ObterStatusDaEstacao(IP).Obter()!.instalacoes.Single().subdiretorios.Single(s => s.nome == "Loja").sistemas.SingleOrDefault(s => s.sistema == pacote)?.versao;

        [Fact]
        public void RoteiroInstalaEDesinstalaNaPastaEscolhida()
        {
            using var servico = Servico.Estacao(IP, "EXE01");
            // A location that is missing on the station is refused. Version changes are also
            // refused until a location and subfolder are set.
            Assert.False(new AlterarLocalDeInstalacao(IP).Alterar("D:\\Inexistente"));
            Assert.False(new AlterarVersaoInstalada(IP).Alterar("pdv_caixa", "5.3.0"));
            Assert.True(new AlterarLocalDeInstalacao(IP).Alterar("C:\\Sistemas"));
            // Deposito is not among the station's subfolders, so only Loja is accepted.
            Assert.False(new AlterarSubdiretorio(IP).Alterar("Deposito"));
            Assert.True(new AlterarSubdiretorio(IP).Alterar("Loja"));

            var log = new List<string>();
            Assert.True(new AlterarVersaoInstalada(IP).Alterar("pdv_caixa", "5.3.0"));
            // Called while the install just started, so the uninstall is refused.
            Assert.False(new DesinstalarPacoteMU(IP).Desinstalar("pdv_caixa"));
            Assert.Equal(StatusDeExecucao.CONCLUIDO, AguardaTarefa(log));
            Assert.Contains(log, l => l.Contains("instalar pdv_caixa 5.3.0"));
            Assert.Equal("5.3.0", VersaoNaLoja("pdv_caixa"));

            Assert.True(new DesinstalarPacoteMU(IP).Desinstalar("pdv_caixa"));
            Assert.Equal(StatusDeExecucao.CONCLUIDO, AguardaTarefa(log));
            Assert.Null(VersaoNaLoja("pdv_caixa"));
            // The package is already gone, so a second uninstall is refused.
            Assert.False(new DesinstalarPacoteMU(IP).Desinstalar("pdv_caixa"));
        }

        [Fact]
        public void TarefaCanceladaOuMortaNaoAlteraAEstacao()
        {
            // A 3-second task duration leaves time to cancel or kill the task before it finishes.
            using (Servico.Estacao(IP, "EXE02", duracao: 3))
            {
                new AlterarLocalDeInstalacao(IP).Alterar("C:\\Sistemas");
                new AlterarSubdiretorio(IP).Alterar("Loja");
                Assert.True(new AlterarVersaoInstalada(IP).Alterar("pdv_caixa", "5.1.0"));
                Assert.True(new CancelarTarefa(IP).Cancelar());
                Assert.Equal(StatusDeExecucao.CANCELADO, AguardaTarefa(new List<string>()));

                Assert.True(new AlterarVersaoInstalada(IP).Alterar("pdv_caixa", "5.1.0"));
                Assert.True(new MatarTarefa(IP).Matar());
                // A kill is reported at once, with no polling.
                Assert.Equal(StatusDeExecucao.MORTO, new ObterStatusDeExecucao(IP).Obter());
                Assert.Equal("5.2.1", VersaoNaLoja("pdv_caixa"));
            }
            // Once the station is stopped, these calls return false and report not-started rather
            // than throwing.
            Assert.False(new AlterarLocalDeInstalacao(IP).Alterar("C:\\Sistemas"));
            Assert.Equal(StatusDeExecucao.NAO_INICIADO, new ObterStatusDeExecucao(IP).Obter());
        }
    }
}
