/*
 * In-memory task for one package at a station location. It holds the installed version read from
 * status, plus the action and target version the user picks. Pendente, PacoteInstalado and
 * DescricaoVersao are derived from these fields, and ToString builds a Portuguese description.
 */
namespace GerenciadorQUAVOTO.Modelos
{    
    public class TarefaQUAVOTO
    {
        public string Estacao { get; set; }
        public string Pacote { get; set; }
        public string? Versao { get; set; }
        public string Localizacao { get; set; }
        public string Subdiretorio { get; set; }
        public AcaoQUAVOTO Acao { get; set; }
        public string? NovaVersao { get; set; }

        /// <summary>
        /// Any action other than NENHUMA counts as pending even before NovaVersao is set;
        /// Estacao.ObterListaDeTarefasPendentes filters out those cases.
        /// </summary>
        public bool Pendente { get { return Acao != AcaoQUAVOTO.NENHUMA; } }

        public bool PacoteInstalado { get { return Versao != null; } }

        public string DescricaoVersao { get {  
                if(Versao==null)
                    return "Não instalado";
                else
                    return "Versão Instalada: "+Versao;
            } }

        public TarefaQUAVOTO(string estacao, string localizacao, string subdiretorio, string pacote, string versao)
        {
            Estacao = estacao;
            Localizacao = localizacao;
            Subdiretorio = subdiretorio; 
            Pacote = pacote;
            Versao = versao;
        }     

        public override string ToString()
        {
            // Example: Localizacao C:\Apps with Subdiretorio x gives C:\Apps\x, while a null or
            // empty subdirectory gives just C:\Apps.
            string destino = Subdiretorio==null || Subdiretorio=="" ? Localizacao : Localizacao +"\\"+ Subdiretorio;
            // Kept for NENHUMA or any action not handled below.
            string descricaoTarefa = "Não configurada";

            switch (Acao)
            {
                case AcaoQUAVOTO.INSTALAR:
                    descricaoTarefa = "Instalar '" + ZalroNo.Utils.NomeAmigavel(Pacote) + "' versão " + NovaVersao + " em '" + destino+"'";
                    break;
                case AcaoQUAVOTO.ALTERAR:
                    descricaoTarefa = "Atualizar/Alterar '" + ZalroNo.Utils.NomeAmigavel(Pacote) + "' de " + Versao + " para a versão " + NovaVersao + " em '" + destino + "'";
                    break;

                case AcaoQUAVOTO.DESINSTALAR:
                    descricaoTarefa = "Desinstalar '" + ZalroNo.Utils.NomeAmigavel(Pacote) + "' em '" + destino + "'";
                    break;
            }
            // Single quotes are swapped for double quotes at the end, so any ' inside a package
            // name or path is changed too.
            return descricaoTarefa.Replace("'", "\"");
        }

    }
}
