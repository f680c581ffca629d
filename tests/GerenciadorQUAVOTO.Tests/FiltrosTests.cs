/*
 * Tests that version filters and station groups survive a save and load, and that
 * `PropagarFiltrosDeVersoes` pushes a group's filters to a live station. They also check that it
 * clears them again when given empty settings.
 */
using System.Collections.Generic;
using System.Linq;
using GerenciadorQUAVOTO.CasosDeUso;
using GerenciadorQUAVOTO.Comum.Filtram;
using GerenciadorQUAVOTO.Modelos;
using GerenciadorQUAVOTO.ZalroNo;
using Xunit;

namespace GerenciadorQUAVOTO.Tests
{
    public class FiltrosTests
    {
        /// <summary>
        /// One group, Lojas, holds station FIL01 and uses the PDV filter by name. The srvcusto
        /// filter exists but is assigned to no group.
        /// </summary>
        private static ConfiguracoesCliente Configuracoes() => new()
        {
            grupos = new() { new GrupoDeEstacoes { nome = "Lojas", estacoes = new() { "FIL01" }, filtros = new() { "PDV estável" } } },
            filtros = new()
            {
                new FiltroDeVersoes { nome = "PDV estável", pacote = "pdv_caixa", versoes = new() { "5.3.0", "5.2.1" } },
                new FiltroDeVersoes { nome = "SRVCusto novo", pacote = "srvcusto", versoes = new() { "2.2.0" } }
            }
        };

        [Fact]
        public void GruposEFiltrosSalvosVoltamComoForamSalvos()
        {
            Registros.SalvaConfiguracoes(Configuracoes());
            ConfiguracoesCliente carregadas = Registros.CarregaConfiguracoes();
            GrupoDeEstacoes grupo = Assert.Single(carregadas.grupos);
            Assert.Equal(("Lojas", "FIL01", "PDV estável"), (grupo.nome, grupo.estacoes.Single(), grupo.filtros.Single()));
            Assert.Equal(new[] { "pdv_caixa 5.3.0,5.2.1", "srvcusto 2.2.0" }, carregadas.filtros.Select(f => f.pacote + " " + string.Join(",", f.versoes)));
            Assert.Equal(new[] { "PDV estável" }, carregadas.FiltrosDaEstacao("FIL01").Select(f => f.nome));
            // A station in no group gets no filters.
            Assert.Empty(carregadas.FiltrosDaEstacao("FORA"));
        }

        [Fact]
        public void AplicarLevaOsFiltrosDoGrupoAEstacao()
        {
            const string ip = "127.0.0.2";
            using var servico = Servico.Estacao(ip, "FIL01");
            Estacao estacao = NetworkBrowser.ValidaEstacao(ip)!;
            // An empty result is expected when the push succeeds.
            Assert.Empty(PropagarFiltrosDeVersoes.Propagar(Configuracoes(), new List<Estacao> { estacao }));
            Assert.True(new ObterStatusDaEstacao(ip).Obter()!.usando_filtros_de_pacotes);

            new AlterarLocalDeInstalacao(ip).Alterar("C:\\Sistemas");
            // 5.1.0 is not in the PDV filter and is refused. srvcusto 2.1.0 is accepted because
            // the srvcusto filter is not assigned to FIL01's group.
            Assert.False(new AlterarVersaoInstalada(ip).Alterar("pdv_caixa", "5.1.0"));
            Assert.True(new AlterarVersaoInstalada(ip).Alterar("srvcusto", "2.1.0"));

            // Empty settings remove the filters from the station.
            Assert.Empty(PropagarFiltrosDeVersoes.Propagar(new ConfiguracoesCliente(), new List<Estacao> { estacao }));
            Assert.False(new ObterStatusDaEstacao(ip).Obter()!.usando_filtros_de_pacotes);
        }
    }
}
