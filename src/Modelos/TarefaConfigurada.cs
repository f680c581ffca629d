/*
 * Serializable form of one task: package, root, subdirectory, action and an optional new version,
 * held in RoteiroDeTarefas.tarefas under snake_case names.
 */
namespace GerenciadorQUAVOTO.Modelos
{
    public class TarefaConfigurada
    {
        public string pacote { get; set; }

        public string localizacao { get; set; }

        public string subdiretorio { get; set; }

        public AcaoQUAVOTO acao { get; set; }

        public string? nova_versao { get; set; }

        /// <summary>
        /// Leaves every field at its default; the other constructor sets all five.
        /// </summary>
        public TarefaConfigurada()
        {
        }
        public TarefaConfigurada(string Pacote, string Localizacao, string Subdiretorio, AcaoQUAVOTO Acao, string NovaVersao)
        {                    
            pacote = Pacote;
            localizacao = Localizacao;
            subdiretorio=Subdiretorio;
            acao = Acao;
            nova_versao = NovaVersao;
        }
    }
}
