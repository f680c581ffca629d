/*
 * A WPF user control that runs a list of tasks against one remote station, addressed by its IP,
 * and shows progress, the current task and the log lines that come back. The list is either passed
 * in or read from the station's YAML file. It then runs on a worker thread, which sends each
 * screen update through the dispatcher using the delegates built in the constructor. The button
 * handlers only set flags, and the worker checks them between its one-second polls. Log lines are
 * appended to a daily file whose path is set by CarregaRoteiro.
 */
using GerenciadorQUAVOTO.ZalroNo;
using GerenciadorQUAVOTO.Modelos;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace GerenciadorQUAVOTO.UserControls
{
    /// <summary>
    /// Interação lógica para ExecutorQUAVOTO.xam
    /// </summary>
    public partial class ExecutorQUAVOTO : UserControl
    {
        /// <summary>
        /// These flags are written on the UI thread and read by the worker loop, so a cancel takes
        /// effect at the worker's next check, up to about a second later.
        /// </summary>
        private bool flagCancelaTarefa = false;
        private bool flagCancelaRoteiro = false;
        private bool flagForcar = false;
        private string arquivo_log_sessao;
        private RoteiroDeTarefas roteiro;
        private Action<List<string>> RegistraLogs;
        private Action<string> RegistraLog;
        private Action<bool> AlternaEstadoCancelarTarefa, AlternaEstadoCancelarRoteiro;
        private Action<int> AtualizaBarraDeProgresso;
        private Action<TarefaQUAVOTO> AlternaDescritorDeTarefa;
        public Estacao estacao;
        /// <summary>
        /// Stays true from the start of ExecutaRoteiro until its continuation turns the button off.
        /// </summary>
        public bool processando => btnCancelaRoteiro.IsEnabled;

        public ExecutorQUAVOTO()
        {
            InitializeComponent();

            btnCancelaTarefa.IsEnabled = false;

            // These delegates take one argument each, so the worker can pass them with their value
            // to Dispatcher.BeginInvoke and the controls are only touched on the UI thread.
            RegistraLogs = delegate (List<string> logs)
            {
                foreach (string log in logs)
                    lbLog.Items.Add(log);

                Log(logs);
            };

            RegistraLog = delegate (string log)
            {
                lbLog.Items.Add(log);
                Log(new List<string>() { log });
            };

            AlternaEstadoCancelarTarefa = delegate (bool enabled)
            {
                btnCancelaTarefa.IsEnabled = enabled;
            };

            AlternaEstadoCancelarRoteiro = delegate (bool enabled)
            {
                btnCancelaRoteiro.IsEnabled = enabled;
            };

            AlternaDescritorDeTarefa = delegate (TarefaQUAVOTO tarefa)
            {
                lbTarefas.SelectedItem = tarefa;
                lbTarefas.ScrollIntoView(lbTarefas.SelectedItem);
            };

            AtualizaBarraDeProgresso = delegate (int posicao)
            {
                pbProgressoTarefas.Value = posicao;
            };
        }

        internal void CarregaRoteiro(Estacao estacao)
        {
            // This gives one log file per station per calendar day, named from the current date in
            // yyyy-MM-dd form, so runs on the same day append to the same file.
            arquivo_log_sessao = Registros.DirEstacao(estacao) + "\\log-" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";

            var arquivo = Registros.ArquivoRoteiro(estacao.ObterNome());
            var deserializer = new YamlDotNet.Serialization.DeserializerBuilder().Build();
            // File.ReadAllText throws if the file is missing, and because ExecutaRoteiro calls
            // this on the UI thread before the worker starts, the exception reaches its caller.
            var yaml = File.ReadAllText(arquivo);
            roteiro = deserializer.Deserialize<RoteiroDeTarefas>(yaml);
        }

        private TarefaQUAVOTO ObterTarefaDeLista(string pacote)
        {
            // This is a linear search that returns the first list item whose Pacote matches.
            foreach (TarefaQUAVOTO tarefa_local in lbTarefas.Items)
                if (tarefa_local.Pacote == pacote)
                    return tarefa_local;

            return null;
        }

        private void Log(List<string> log)
        {
            // The local function closes the writer itself, so the new-file branch needs no using
            // block.
            void WriteLogs(TextWriter saida)
            {
                foreach (string line in log)
                    saida.WriteLine(line);

                saida.Close();
            };

            // Selecting the last entry and scrolling to it keeps the newest line visible.
            if (lbLog.Items.Count > 0)
            {
                lbLog.SelectedIndex = lbLog.Items.Count - 1;
                lbLog.ScrollIntoView(lbLog.SelectedItem);
            }

            // new StreamWriter creates the file when it does not exist yet, and later calls reopen
            // it in append mode.
            if (!File.Exists(arquivo_log_sessao))
                WriteLogs(new StreamWriter(arquivo_log_sessao));
            else
            {
                using (StreamWriter saida = new StreamWriter(arquivo_log_sessao, append: true))
                    WriteLogs(saida);
            }
        }

        internal void ExecutaRoteiro(RoteiroDeTarefas Roteiro = null, Action Callback = null)
        {
            // Without a list argument, the list is reloaded from the station's file, which also
            // resets the log path.
            if (Roteiro == null)
                CarregaRoteiro(estacao);
            else
                roteiro = Roteiro;

            Action parent = delegate ()
            {
                // For a null or empty list nothing is logged, but the continuation still disables
                // the buttons and runs Callback.
                if (roteiro == null || roteiro.tarefas.Count == 0)
                    return;

                lbLog.Dispatcher.BeginInvoke(RegistraLog, $"QUAVOTO> Iniciando novo roteiro de tarefas {DateTime.Now.ToString("HH:mm:ss")}...");

                string localizacaoRaiz = null;
                string subdiretorio = null;
                int idx = 0;

                foreach (TarefaConfigurada tarefa in roteiro.tarefas)
                {
                    if (flagCancelaRoteiro)
                    {
                        lbLog.Dispatcher.BeginInvoke(RegistraLog, $"QUAVOTO> Roteiro de tarefas cancelado pelo usuário.");
                        break;
                    }

                    flagCancelaTarefa = false;

                    btnCancelaTarefa.Dispatcher.BeginInvoke(AlternaEstadoCancelarTarefa, true);

                    StatusDeExecucao status = new CasosDeUso.ObterStatusDeExecucao(estacao.enderecoIP).Obter();

                    // Se uma tarefa já estiver rodando...
                    int i = 0;
                    // This waits for a task left running on the station. With i starting at 0 and
                    // checked before each one-second wait, the kill happens on the 32nd pass,
                    // about 31 seconds in. A cancel flag leaves the loop early without killing the
                    // task.
                    while (status == StatusDeExecucao.CORRENDO || status == StatusDeExecucao.CANCELAMENTO_SOLICITADO)
                    {
                        if (i > 30)
                        {
                            new CasosDeUso.MatarTarefa(estacao.enderecoIP).Matar();
                            Thread.Sleep(1000);
                            break;
                        }

                        lbLog.Dispatcher.BeginInvoke(RegistraLog, $"QUAVOTO> Aguardando a finalização da tarefa em curso...");
                        Thread.Sleep(1000);

                        if (flagCancelaTarefa || flagCancelaRoteiro)
                            break;

                        ++i;
                        status = new CasosDeUso.ObterStatusDeExecucao(estacao.enderecoIP).Obter();
                    }

                    // When the package is not in the list, TarefaLocal is null and the log line
                    // shows only "QUAVOTO> ...". The list is read on the UI thread that owns it.
                    TarefaQUAVOTO TarefaLocal = lbTarefas.Dispatcher.Invoke(() => ObterTarefaDeLista(tarefa.pacote));
                    if (TarefaLocal != null)
                        lbTarefas.Dispatcher.BeginInvoke(AlternaDescritorDeTarefa, TarefaLocal);

                    lbLog.Dispatcher.BeginInvoke(RegistraLog, $"QUAVOTO> {TarefaLocal}...");
                    // The bar moves before each task starts: with 3 tasks and Maximum 3 it shows
                    // 1, 2, 3, so it is full while the last task is still running.
                    pbProgressoTarefas.Dispatcher.BeginInvoke(AtualizaBarraDeProgresso, ++idx);

                    // The location and subfolder are carried between tasks, so the station is only
                    // told to change them when a task's values differ from the last ones applied.
                    status = StartTarefa(tarefa, ref localizacaoRaiz, ref subdiretorio);

                    lbLog.Dispatcher.BeginInvoke(RegistraLog, $"QUAVOTO> {Utils.DescricaoEnum(status)}.");

                    btnCancelaTarefa.Dispatcher.BeginInvoke(AlternaEstadoCancelarTarefa, false);
                }

                lbLog.Dispatcher.BeginInvoke(RegistraLog, $"QUAVOTO> Roteiro finalizado {DateTime.Now.ToString("HH:mm:ss")}...");
            };

            // Maximum is set here on the UI thread before the worker starts, and is 0 when no list
            // is loaded.
            pbProgressoTarefas.Maximum = roteiro?.tarefas.Count ?? 0;

            // A new list starts uncancelled, with forcing as the checkbox shows.
            flagCancelaRoteiro = false;
            flagForcar = cbForcar.IsChecked == true;
            btnCancelaRoteiro.IsEnabled = true;
            // Runs on the UI thread once the script's task has ended.
            Task.Run(parent).ContinueWith(_ =>
            {
                // ContinueWith runs whether the worker finished normally or threw.
                btnCancelaTarefa.IsEnabled = false;
                btnCancelaRoteiro.IsEnabled = false;

                if (Callback != null)
                    Callback();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private StatusDeExecucao StartTarefa(TarefaConfigurada tarefa, ref string localizacaoRaiz, ref string subdiretorio)
        {
            // Both cached values start as null, so the first task normally sends its location. If
            // a change fails, the cache is left as it was and the next task tries again.
            if (tarefa.localizacao != localizacaoRaiz)
            {
                if (new CasosDeUso.AlterarLocalDeInstalacao(estacao.enderecoIP).Alterar(tarefa.localizacao))
                    localizacaoRaiz = tarefa.localizacao;
                else
                    return StatusDeExecucao.NAO_INICIADO;
            }

            if (tarefa.subdiretorio != subdiretorio)
            {
                if (new CasosDeUso.AlterarSubdiretorio(estacao.enderecoIP).Alterar(tarefa.subdiretorio))
                    subdiretorio = tarefa.subdiretorio;
                else
                    return StatusDeExecucao.NAO_INICIADO;
            }

            // ALTERAR and INSTALAR both set the package to nova_versao, and any other action
            // uninstalls the package.
            bool tarefaIniciada = tarefa.acao == AcaoQUAVOTO.ALTERAR || tarefa.acao == AcaoQUAVOTO.INSTALAR ?
                new CasosDeUso.AlterarVersaoInstalada(estacao.enderecoIP).Alterar(tarefa.pacote, tarefa.nova_versao) :
                new CasosDeUso.DesinstalarPacoteMU(estacao.enderecoIP).Desinstalar(tarefa.pacote);

            StatusDeExecucao status = new CasosDeUso.ObterStatusDeExecucao(estacao.enderecoIP).Obter();

            if (tarefaIniciada)
            {
                // Only CORRENDO keeps the loop going, so CANCELAMENTO_SOLICITADO or any final
                // status ends the polling.
                while (status == StatusDeExecucao.CORRENDO)
                {
                    // Obtém novos registros de log
                    GetLogsOnTarefa();

                    // Cancelando tarefa...
                    if (flagCancelaTarefa || flagCancelaRoteiro)
                    {
                        // With forcing on, the station's task is killed. Otherwise a cancel is
                        // requested. Either way the loop stops, and the status returned is the one
                        // polled before the request.
                        if (flagForcar)
                            new CasosDeUso.MatarTarefa(estacao.enderecoIP).Matar();
                        else
                            new CasosDeUso.CancelarTarefa(estacao.enderecoIP).Cancelar();

                        break;
                    }

                    Thread.Sleep(1000);
                    status = new CasosDeUso.ObterStatusDeExecucao(estacao.enderecoIP).Obter();
                }

                // Obtém logs finais
                GetLogsOnTarefa();

                return status;
            }

            // A start call that returned false is reported as not started, whatever the polled
            // status was.
            return StatusDeExecucao.NAO_INICIADO;
        }

        private void GetLogsOnTarefa()
        {
            RespostaLog log = new CasosDeUso.ObterLog(estacao.enderecoIP).Obter();
            // A null or empty log list adds nothing to the list box or the file.
            if (log.log != null && log.log.Count > 0)
                lbLog.Dispatcher.BeginInvoke(RegistraLogs, log.log);
        }

        private void btnCancelaTarefa_Click(object sender, RoutedEventArgs e)
        {
            flagCancelaTarefa = true;
        }

        private void btnCancelaRoteiro_Click(object sender, RoutedEventArgs e)
        {
            flagCancelaRoteiro = true;
        }

        private void cbForcar_Click(object sender, RoutedEventArgs e)
        {
            // Because the flag is read when a cancel is handled, toggling the box during a run
            // affects the next cancel.
            flagForcar = cbForcar.IsChecked == true;
        }

        /// <summary>
        /// Stops the rest of the list and kills the running task instead of asking it to cancel,
        /// without changing the checkbox.
        /// </summary>
        public void Cancelar()
        {
            flagForcar = true;
            flagCancelaRoteiro = true;
        }
    }
}
