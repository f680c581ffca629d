/*
 * Models one station as written to YAML (address, then status) plus an in-memory task list that
 * YAML and JSON both skip. Callers choose a root and subdirectory through RaizSelecionada and
 * SubdiretorioSelecionado, and the lookup methods read the matching entries in status.instalacoes.
 * Tarefa finds or creates the task for a package at the current station, root and subdirectory,
 * and reads the installed version from status. Most methods dereference status with !, so status
 * must be set before they run.
 */
using GerenciadorQUAVOTO.ZalroNo;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GerenciadorQUAVOTO.Modelos
{
    public class Estacao
    {
        [YamlDotNet.Serialization.YamlMember(Order = 1)]
        public string enderecoIP { get; set; }

        [YamlDotNet.Serialization.YamlMember(Order = 2)]
        public StatusDaEstacaoCompleto? status { get; set; }

        [YamlDotNet.Serialization.YamlIgnore]
        [JsonIgnore]
        public List<TarefaQUAVOTO>? tarefas;

        public bool PossuiTSAtivo()
        {
            // A null status reports false instead of throwing.
            return status?.servico_ts_ativo ?? false;
        }

        public string ObterNome()
        {
            // Throws NullReferenceException when status is null; Tarefa and AdicionaTarefa depend
            // on it.
            return status!.nome_da_estacao;
        }

        public string RaizSelecionada { get; set; }
        public string SubdiretorioSelecionado { get; set; }

        /// <summary>
        /// Returns true as soon as any task has an action other than NENHUMA, and false when no
        /// list exists yet.
        /// </summary>
        public bool HaTarefasPendentes()
        {
            if (tarefas != null)
                foreach (TarefaQUAVOTO tarefa in tarefas)
                    if (tarefa.Pendente)
                        return true;
            return false;
        }

        public List<string> ObterLocalizacoesRaiz()
        {
            List<string> locais = new();
            foreach (var item in status!.instalacoes!)
            {
                locais.Add(item.raiz.nome);
            }
            return locais;
        }

        public List<string> ObterLocalizacaoSubdiretorios()
        {
            // The list starts with an empty string, so the root itself is always offered; an
            // unknown RaizSelecionada returns only that entry.
            List<string> subdiretorios = new() { "" };
            var raizSelecionada = status!.instalacoes!.Find(x => x.raiz.nome == RaizSelecionada);
            if (raizSelecionada != null)
                foreach (var item in raizSelecionada!.subdiretorios)
                {
                    subdiretorios.Add(item.nome);
                }
            return subdiretorios;
        }

        public List<TarefaQUAVOTO> ObterListaDeTarefasPendentes()
        {
            List<TarefaQUAVOTO> tarefasPendentes = new();
            // INSTALAR and ALTERAR tasks count only once a non-empty NovaVersao is chosen.
            // DESINSTALAR and any other pending action counts as it is.
            if (tarefas != null)
                foreach (TarefaQUAVOTO tarefa in tarefas)
                    if (tarefa.Pendente)
                        if ((tarefa.Acao != AcaoQUAVOTO.INSTALAR && tarefa.Acao != AcaoQUAVOTO.ALTERAR) || (tarefa.NovaVersao != null && tarefa.NovaVersao!=""))
                            tarefasPendentes.Add(tarefa);
            return tarefasPendentes;
        }

        /// <summary>
        /// Walks root, then subdirectory, then package name, taking the first match at each level.
        /// It returns null at the first level with no match, which TarefaQUAVOTO shows as not
        /// installed.
        /// </summary>
        private string? ObterVersaoDoPacote(string pacote) 
        {
            var raizSelecionada = status!.instalacoes!.Find(x => x.raiz.nome == RaizSelecionada);
            if (raizSelecionada != null)
            {
                var subSelecionado = raizSelecionada.subdiretorios.Find(x => x.nome == SubdiretorioSelecionado);
                if (subSelecionado != null)
                {
                    var package = subSelecionado.sistemas.Find(x => x.sistema == pacote);
                    if (package != null)
                    {
                        return package.versao;
                    }
                }
            }
            return null;
        }

        private void InicializaTarefas()
        {
            if (tarefas == null)
                tarefas = new();
        }

        private TarefaQUAVOTO? AdicionaTarefa(string pacote)
        {
            // When RaizSelecionada is empty or pacote is null, nothing is added and null is
            // returned.
            if (RaizSelecionada != "" && pacote != null)
            {
                TarefaQUAVOTO tarefa = new(ObterNome(), RaizSelecionada, SubdiretorioSelecionado, pacote, ObterVersaoDoPacote(pacote));

                // Relies on InicializaTarefas having run first, which Tarefa does before calling
                // here.
                tarefas!.Add(tarefa);
                return tarefa;
            }
            return null;
        }

        /// <summary>
        /// A task is keyed by package, station name, root and subdirectory. Repeated calls with the
        /// same selection return the same object, so changes made to it persist.
        /// </summary>
        public TarefaQUAVOTO? Tarefa(string pacote)
        {
            InicializaTarefas();
            var encontrada = tarefas!.Find(x => x.Pacote == pacote && x.Estacao==ObterNome() && x.Localizacao == RaizSelecionada && x.Subdiretorio==SubdiretorioSelecionado);
            if (encontrada != null)
                return encontrada;
            else
                return AdicionaTarefa(pacote);
        }

    }
}
