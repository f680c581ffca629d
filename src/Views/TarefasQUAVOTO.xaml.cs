/*
 * Builds one tab for each station that has pending tasks, each holding an executor control that
 * lists those tasks, then starts, cancels and tracks all the executors together. ConfiguraTarefas
 * fills the executor list before Start is used. Start runs each executor once and counts it as
 * active, and each completion callback lowers that count. If the user tries to close while
 * executors are active, the window asks to cancel them and needs a second close request.
 */
using GerenciadorQUAVOTO.ZalroNo;
using GerenciadorQUAVOTO.Modelos;
using GerenciadorQUAVOTO.UserControls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GerenciadorQUAVOTO.Views
{
    public partial class TarefasQUAVOTO : Window
    {
        private List<ExecutorQUAVOTO> executores = new List<ExecutorQUAVOTO>();
        /// <summary>
        /// Guards against starting the executors twice; nothing here resets it, so a window runs
        /// its tasks only once.
        /// </summary>
        private bool executoresIniciados = false;
        /// <summary>
        /// Start raises it by one for each executor and executorFinalizado lowers it; zero means
        /// nothing is running.
        /// </summary>
        private int executoresAtivos = 0;
        /// <summary>
        /// Counts close requests the user has confirmed while tasks were active.
        /// </summary>
        private int contagemDeEncerramento = 0;
            
        public TarefasQUAVOTO()
        {
            InitializeComponent();
            btnCancelarTarefas.IsEnabled = false;
        }

        public void ConfiguraTarefas(List<Estacao> estacoes)
        {
            foreach(Estacao e in estacoes)
            {
                List<TarefaQUAVOTO> tarefasPendentes = e.ObterListaDeTarefasPendentes();
                // A station with no pending tasks gets no tab and no executor.
                if (tarefasPendentes.Count > 0)
                {
                    TabItem tabEstacao = new TabItem();
                    tabEstacao.Header = e.ObterNome();

                    Grid gridTarefas = new Grid();
                    ExecutorQUAVOTO executor = new ExecutorQUAVOTO();
                    executores.Add(executor);
                    executor.estacao = e;

                    foreach (TarefaQUAVOTO tarefa in tarefasPendentes)
                    {
                        executor.lbTarefas.Items.Add(tarefa);
                    }

                    gridTarefas.Children.Add(executor);

                    tabEstacao.Content = gridTarefas;
                    tcTarefas.Items.Add(tabEstacao);
                } 
            }

            // If no station has pending tasks, there is nothing to run and Start stays disabled.
            btnIniciarTarefas.IsEnabled = executores.Count > 0;
        }

        private void btnIniciarTarefas_Click(object sender, RoutedEventArgs e)
        {
            if (!this.executoresIniciados)
            {
                this.executoresIniciados = true;

                foreach (ExecutorQUAVOTO executor in executores)
                {
                    executor.ExecutaRoteiro(null, executorFinalizado);
                    this.executoresAtivos++;
                }

                btnIniciarTarefas.IsEnabled = false;
                btnCancelarTarefas.IsEnabled = true; 
            }
        }

        private void executorFinalizado()
        {
            executoresAtivos--;
            // Cancel stays enabled until the last running executor reports that it has finished.
            btnCancelarTarefas.IsEnabled = (executoresAtivos > 0);
        }

        private void btnCancelarTarefas_Click(object sender, RoutedEventArgs e)
        {
            foreach (ExecutorQUAVOTO executor in executores)
            {
                executor.Cancelar();
            }

            btnCancelarTarefas.IsEnabled = false;
        }

        private void btnFechar_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // When no executor is active, or none was ever started, the window closes without
            // asking.
            if (this.executoresIniciados && (this.executoresAtivos > 0))
            {
                if(MessageBoxWrapper.Show("Há tarefas em execução. Cancelar todas as tarefas e fechar?", "Tarefas QUAVOTO", MessageBoxButton.YesNo, MessageBoxImage.Question, this) == MessageBoxResult.Yes)
                {
                    // Passing null is harmless because the handler uses neither argument.
                    this.btnCancelarTarefas_Click(null, null);
                    // Example: with two executors active, the first Yes leaves the count at 1, so
                    // the close is cancelled. A later close with both finished skips the prompt.
                    // If either is still active, the window stays open.
                    this.contagemDeEncerramento++;

                    // Cancela o encerramento da janela se as tarefas ainda estão sendo sinalizadas como canceladas
                    // Ou sendo o primeiro pedido do encerramento de janela
                    e.Cancel = (this.executoresAtivos != 0) || (this.contagemDeEncerramento < 2);
                }
                else
                {
                    // Answering No keeps the window open and leaves the executors running.
                    e.Cancel = true;
                }
            }
        }
    }
}
