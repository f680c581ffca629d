using System.Collections.Generic;
using System.Linq;

namespace GerenciadorQUAVOTO.Comum.Filtram
{
    /// <summary>
    /// A named set of catalogued stations and the names of the version filters assigned to it.
    /// </summary>
    public class GrupoDeEstacoes
    {
        public string nome { get; set; }
        public List<string> estacoes { get; set; } = new();
        public List<string> filtros { get; set; } = new();

        public override string ToString() => nome;
    }

    /// <summary>
    /// The versions of one package that a station may install.
    /// </summary>
    public class FiltroDeVersoes
    {
        public string nome { get; set; }
        public string pacote { get; set; }
        public List<string> versoes { get; set; } = new();

        public override string ToString() => nome;
    }

    /// <summary>
    /// Contents of the client settings file: the station groups and the version filters.
    /// </summary>
    public class ConfiguracoesCliente
    {
        public List<GrupoDeEstacoes> grupos { get; set; } = new();
        public List<FiltroDeVersoes> filtros { get; set; } = new();

        /// <summary>
        /// All the filters of the groups that hold the station; empty when it is in none.
        /// </summary>
        public List<FiltroDeVersoes> FiltrosDaEstacao(string nomeDaEstacao) =>
            filtros.Where(f => grupos.Any(g => g.estacoes.Contains(nomeDaEstacao) && g.filtros.Contains(f.nome))).ToList();
    }
}
