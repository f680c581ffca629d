using GerenciadorQUAVOTO.Comum;
using GerenciadorQUAVOTO.Comum.Filtram;
using GerenciadorQUAVOTO.Modelos;
using System;
using System.Collections.Generic;

namespace GerenciadorQUAVOTO.CasosDeUso
{
    // Calls to the QUAVOTO service of one station (http://<ip>:9986/quavoto). An unreachable
    // station gives false to the commands, NAO_INICIADO to the execution status and null to the
    // station status.

    public class ObterStatusDaEstacao : ApiClienteBase
    {
        public ObterStatusDaEstacao(string enderecoIP) : base(enderecoIP) { }

        public StatusDaEstacaoCompleto? Obter() => Consultar<StatusDaEstacaoCompleto>("/status");

        /// <summary>
        /// True when the station service's port answers.
        /// </summary>
        public bool Disponivel() => TestarConectividade();
    }

    public class ObterStatusDeExecucao : ApiClienteBase
    {
        public ObterStatusDeExecucao(string enderecoIP) : base(enderecoIP) { }

        public StatusDeExecucao Obter() => Consultar<RespostaPadrao>("/execucao")?.status_de_execucao ?? StatusDeExecucao.NAO_INICIADO;
    }

    public class ObterLog : ApiClienteBase
    {
        public ObterLog(string enderecoIP) : base(enderecoIP) { }

        /// <summary>
        /// The lines the station wrote since the last call.
        /// </summary>
        public RespostaLog Obter() => Consultar<RespostaLog>("/log") ?? new RespostaLog();
    }

    public class AlterarLocalDeInstalacao : ApiClienteBase
    {
        public AlterarLocalDeInstalacao(string enderecoIP) : base(enderecoIP) { }

        public bool Alterar(string raiz) => Enviar("/localizacao", new { localizacao = raiz });
    }

    public class AlterarSubdiretorio : ApiClienteBase
    {
        public AlterarSubdiretorio(string enderecoIP) : base(enderecoIP) { }

        /// <summary>
        /// An empty subfolder selects the root itself.
        /// </summary>
        public bool Alterar(string subdiretorio) => Enviar("/subdiretorio", new { subdiretorio = subdiretorio ?? "" });
    }

    public class AlterarVersaoInstalada : ApiClienteBase
    {
        public AlterarVersaoInstalada(string enderecoIP) : base(enderecoIP) { }

        /// <summary>
        /// Installs the package at that version, or changes its version, in the chosen folder.
        /// </summary>
        public bool Alterar(string pacote, string versao) => Enviar("/versao", new { pacote, versao });
    }

    public class DesinstalarPacoteMU : ApiClienteBase
    {
        public DesinstalarPacoteMU(string enderecoIP) : base(enderecoIP) { }

        public bool Desinstalar(string pacote) => Enviar("/desinstalar", new { pacote });
    }

    public class CancelarTarefa : ApiClienteBase
    {
        public CancelarTarefa(string enderecoIP) : base(enderecoIP) { }

        public bool Cancelar() => Enviar("/cancelar");
    }

    public class MatarTarefa : ApiClienteBase
    {
        public MatarTarefa(string enderecoIP) : base(enderecoIP) { }

        public bool Matar() => Enviar("/matar");
    }

    public class AlterarForcarAtualizacaoSRVCusto : ApiClienteBase
    {
        public AlterarForcarAtualizacaoSRVCusto(string enderecoIP) : base(enderecoIP) { }

        /// <summary>
        /// Throws when the station does not confirm the change.
        /// </summary>
        public void Alterar(bool valor)
        {
            if (!Enviar("/forcar_atualizacao_srvcusto", new { valor }))
                throw new InvalidOperationException("A estação não confirmou a alteração de forçar atualização do SRVCusto.");
        }
    }

    public class AlterarForcarAtualizacaoEnterprise : ApiClienteBase
    {
        public AlterarForcarAtualizacaoEnterprise(string enderecoIP) : base(enderecoIP) { }

        /// <summary>
        /// Throws when the station does not confirm the change.
        /// </summary>
        public void Alterar(bool valor)
        {
            if (!Enviar("/forcar_atualizacao_enterprise", new { valor }))
                throw new InvalidOperationException("A estação não confirmou a alteração de forçar atualização do Enterprise.");
        }
    }

    public class AlterarFiltrosDeVersoes : ApiClienteBase
    {
        public AlterarFiltrosDeVersoes(string enderecoIP) : base(enderecoIP) { }

        /// <summary>
        /// Replaces the station's filters; an empty list leaves it with none.
        /// </summary>
        public bool Alterar(List<FiltroDeVersoes> filtros) => Enviar("/filtros", filtros);
    }
}
