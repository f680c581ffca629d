/*
 * Status fields a station reports about itself: name, IPv4 addresses, component versions,
 * behaviour flags, download server and port, and the result and time of its last operation. Each
 * property has a YamlMember Order from 1 to 17, so YamlDotNet writes them in that sequence.
 * StatusDaEstacaoCompleto extends this with the installation tree.
 */
using System;

namespace GerenciadorQUAVOTO.Modelos
{
    public class StatusDaEstacaoBasico
    {
        [YamlDotNet.Serialization.YamlMember(Order = 1)]       
        public string nome_da_estacao { get; set; }
        [YamlDotNet.Serialization.YamlMember(Order = 2)]        
        public string enderecos_ipv4 { get; set; }
        [YamlDotNet.Serialization.YamlMember(Order = 3)]
        public string endereco_preferencial_ipv4 { get; set; }
        [YamlDotNet.Serialization.YamlMember(Order = 4)]
        public string versao_do_quavoto { get; set; }
        /// <summary>
        /// The package, program and runtime versions are integers, while versao_do_quavoto and
        /// versao_srvcusto are strings.
        /// </summary>
        [YamlDotNet.Serialization.YamlMember(Order = 5)]
        public int versao_pacotes_mu { get; set; }
        [YamlDotNet.Serialization.YamlMember(Order = 6)]
        public int versao_programas { get; set; }
        [YamlDotNet.Serialization.YamlMember(Order = 7)]
        public int versao_runtime { get; set; }
        [YamlDotNet.Serialization.YamlMember(Order = 8)]
        public bool usando_catalogo_fixo { get; set; }
        /// <summary>
        /// Order 9 is also given to instalacoes in StatusDaEstacaoCompleto, so their relative
        /// position depends on how YamlDotNet orders equal values.
        /// </summary>
        [YamlDotNet.Serialization.YamlMember(Order = 9)]
        public bool usando_filtros_de_pacotes { get; set; }
        /// <summary>
        /// Read by Estacao.PossuiTSAtivo, which treats a missing status as false.
        /// </summary>
        [YamlDotNet.Serialization.YamlMember(Order = 10)]            
        public bool servico_ts_ativo { get; set; }
        [YamlDotNet.Serialization.YamlMember(Order = 11)]
        public bool forcar_atualizacao_enterprise { get; set; }
        [YamlDotNet.Serialization.YamlMember(Order = 12)]
        public bool forcar_atualizacao_srvcusto { get; set; }
        [YamlDotNet.Serialization.YamlMember(Order = 13)]
        public string servidor_de_download { get; set; }
        [YamlDotNet.Serialization.YamlMember(Order = 14)]
        public int porta_servidor_de_download { get; set; }        
        [YamlDotNet.Serialization.YamlMember(Order = 15)]
        public string versao_srvcusto { get; set; }
        [YamlDotNet.Serialization.YamlMember(Order = 16)]
        public bool ultima_operacao_bem_sucedida { get; set; }
        [YamlDotNet.Serialization.YamlMember(Order = 17)]
        public DateTime data_ultima_operacao { get; set; }
    }
}
