/*
 * Tests the local station records kept by `Registros`. A saved station loads back with its status,
 * dates and folder tree, and deleting it removes its folder. A file with broken YAML is skipped
 * and logged. Names that would escape the stations folder are rejected.
 */
using System;
using System.IO;
using System.Linq;
using GerenciadorQUAVOTO.Modelos;
using Xunit;

namespace GerenciadorQUAVOTO.Tests
{
    public class RegistrosTests
    {
        [Fact]
        public void EstacaoSalvaVoltaComStatusEArvoreEExcluiApagaAPasta()
        {
            var estacao = new Estacao { enderecoIP = "127.0.0.2", status = Servico.StatusDeExemplo("REG01") };
            Assert.True(Registros.SalvaEstacao(estacao));

            Estacao carregada = Registros.ObterEstacoes(true)!.Single(e => e.ObterNome() == "REG01");
            Assert.Equal("127.0.0.2", carregada.enderecoIP);
            Assert.Equal("2.1.0", carregada.status!.versao_srvcusto);
            // The date must come back unchanged after the save and load.
            Assert.Equal(new DateTime(2026, 11, 30, 18, 0, 0), carregada.status.data_ultima_operacao);
            Assert.Equal(new[] { "C:\\Sistemas" }, carregada.ObterLocalizacoesRaiz());
            carregada.RaizSelecionada = "C:\\Sistemas";
            // The empty string comes first, ahead of the named subfolders of the selected root.
            Assert.Equal(new[] { "", "Loja", "Retaguarda" }, carregada.ObterLocalizacaoSubdiretorios());

            Assert.True(Registros.ExcluiEstacao(carregada));
            Assert.False(Directory.Exists(Registros.DirEstacao("REG01")));
            Assert.DoesNotContain(Registros.ObterEstacoes(true)!, e => e.ObterNome() == "REG01");
        }

        [Fact]
        public void EstacaoComYamlQuebradoEhPuladaERegistradaNoLog()
        {
            string pasta = Registros.DirEstacao("QUEBRADA");
            Directory.CreateDirectory(pasta);
            // Unreadable YAML written straight into the station file, bypassing `SalvaEstacao`.
            File.WriteAllText(pasta + "\\" + Registros.ARQUIVO_ESTACAO, "enderecoIP: [sem fim\nstatus: {");
            try
            {
                // Loading skips the broken station instead of throwing. The log records the
                // station's name and the YamlDotNet error.
                Assert.DoesNotContain(Registros.CarregaEstacoes(), e => e.status?.nome_da_estacao == "QUEBRADA");
                string log = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA")!, "QUAVOTO", "Log", "cliente-quavoto.log"));
                Assert.Contains("estação QUEBRADA", log);
                Assert.Contains("YamlDotNet", log);
            }
            finally
            {
                // Removed even when an assert fails, so later loads do not meet the broken file.
                Directory.Delete(pasta, true);
            }
        }

        [Fact]
        public void NomeDeEstacaoQueSaiDoCatalogoEhRecusado()
        {
            Assert.Throws<ArgumentException>(() => Registros.DirEstacao(".."));
            Assert.Throws<ArgumentException>(() => Registros.DirEstacao("../Log"));
            // `SalvaEstacao` returns false for such a name, while `DirEstacao` throws.
            Assert.False(Registros.SalvaEstacao(new Estacao { enderecoIP = "127.0.0.2", status = Servico.StatusDeExemplo("..") }));
        }
    }
}
