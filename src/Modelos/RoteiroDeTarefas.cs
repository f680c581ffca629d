/*
 * Groups the configured tasks for one station, identified by nome_estacao and endereco_ip.
 */
using System.Collections.Generic;

namespace GerenciadorQUAVOTO.Modelos
{
    public class RoteiroDeTarefas
    {
        public string nome_estacao { get; set; }
        public string endereco_ip { get; set; }
        public List<TarefaConfigurada> tarefas { get; set; }
        /// <summary>
        /// Leaves tarefas null, while the two-argument constructor starts it as an empty list.
        /// </summary>
        public RoteiroDeTarefas()
        {
        }

        public RoteiroDeTarefas(string NomeDaEstacao, string EnderecoIP)
        {
            nome_estacao = NomeDaEstacao;
            endereco_ip = EnderecoIP;
            tarefas = new List<TarefaConfigurada>();
        }
    }
}
