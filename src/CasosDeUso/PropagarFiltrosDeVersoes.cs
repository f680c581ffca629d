using GerenciadorQUAVOTO.Comum.Filtram;
using GerenciadorQUAVOTO.Modelos;
using System.Collections.Generic;

namespace GerenciadorQUAVOTO.CasosDeUso
{
    public static class PropagarFiltrosDeVersoes
    {
        /// <summary>
        /// Sends each catalogued station the filters of the groups that hold it (none when it is
        /// in no group). Returns the names of the stations that did not confirm.
        /// </summary>
        public static List<string> Propagar(ConfiguracoesCliente configuracoes, List<Estacao> estacoes)
        {
            List<string> falhas = new();
            foreach (Estacao estacao in estacoes)
            {
                using var chamada = new AlterarFiltrosDeVersoes(estacao.enderecoIP);
                if (!chamada.Alterar(configuracoes.FiltrosDaEstacao(estacao.ObterNome())))
                    falhas.Add(estacao.ObterNome());
            }
            return falhas;
        }
    }
}
