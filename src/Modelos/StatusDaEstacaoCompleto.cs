/*
 * The full station status adds the installed software tree. Each Localizacao holds a root folder
 * and its subfolders, and each folder lists system names with their versions. Estacao looks up
 * roots and subfolders by nome and packages by sistema, always taking the first match.
 */
using System.Collections.Generic;

namespace GerenciadorQUAVOTO.Modelos
{
    public class SistemaLocal
    {
        public string sistema { get; set; }
        public string versao { get; set; }
        public SistemaLocal()
        {
        }
    }
    public class PastaDeInstalacao
    {
        public string nome { get; set; }
        public List<SistemaLocal> sistemas { get; set; }
        public PastaDeInstalacao()
        {
        }
    }
    public class Localizacao
    {
        [YamlDotNet.Serialization.YamlMember(Order = 1)]
        public PastaDeInstalacao raiz { get; set; }
        [YamlDotNet.Serialization.YamlMember(Order = 2)]
        public List<PastaDeInstalacao> subdiretorios { get; set; } 

        public Localizacao()
        {
        }
    }
    public class StatusDaEstacaoCompleto : StatusDaEstacaoBasico
    {
        /// <summary>
        /// Shares Order 9 with usando_filtros_de_pacotes in the base class.
        /// </summary>
        [YamlDotNet.Serialization.YamlMember(Order = 9)]
        public List<Localizacao> instalacoes { get; set; }
    }

}
