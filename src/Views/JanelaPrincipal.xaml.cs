/*
 * Main window that walks the user from a station to a root folder and then to a subfolder, filling
 * a task grid for that place. Each selection sets the next combo's source and selects its first
 * item. That fires the next handler in the chain, and the last handler fills the grid. The chosen
 * station is kept in `Registros.estacaoSelecionada`, which `Registros.Tarefa` later reads. Grid
 * rows hold the station's own task objects, so edits in the grid are seen by Execute when it
 * builds each station's task script.
 */
using GerenciadorQUAVOTO.CasosDeUso;
using GerenciadorQUAVOTO.CasosDeUso.Intranet;
using GerenciadorQUAVOTO.Modelos;
using GerenciadorQUAVOTO.ZalroNo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace GerenciadorQUAVOTO.Views
{
    public partial class JanelaPrincipal : Window
    {
        /// <summary>
        /// One row of the task grid: a catalogue package and its task on the chosen station, root
        /// and subfolder.
        /// </summary>
        public class LinhaDeTarefa
        {
            /// <summary>
            /// Friendly package name shown in the row.
            /// </summary>
            public string Nome { get; set; }
            /// <summary>
            /// The station's own task object for the package, not a copy made for the row.
            /// </summary>
            public TarefaQUAVOTO Tarefa { get; set; }
            /// <summary>
            /// At most `LIMITE_DE_VERSOES_DO_FTP` versions from the catalogue, in catalogue order.
            /// </summary>
            public List<string> Versoes { get; set; }
        }

        public JanelaPrincipal()
        {
            InitializeComponent();
            // The action column offers every value of `AcaoQUAVOTO`.
            colAcao.ItemsSource = Enum.GetValues(typeof(AcaoQUAVOTO));
            // `Obter` returns null when the download fails and there is no saved copy. An empty
            // catalogue is put in its place so later code can dereference `pacotesMU`.
            if (new ObterPacotesMU().Obter() == null)
            {
                Registros.pacotesMU = new PacotesMU { pacotes = new List<PacoteMU>() };
                MessageBox.Show("Não foi possível obter o catálogo de pacotes, nem há uma cópia salva.", "Catálogo de pacotes", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            cbEstacoes.ItemsSource = Registros.ObterEstacoes(true);
        }

        private void cbEstacoes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Registros.estacaoSelecionada = cbEstacoes.SelectedItem as Estacao;
            cbRaiz.ItemsSource = Registros.estacaoSelecionada?.ObterLocalizacoesRaiz();
            // Selecting the first root fires `cbRaiz_SelectionChanged`, which continues the chain.
            cbRaiz.SelectedIndex = 0;
        }

        private void cbRaiz_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Estacao? estacao = Registros.estacaoSelecionada;
            // With no station or no root, the subfolder combo is emptied and nothing further is
            // loaded.
            if (estacao == null || cbRaiz.SelectedItem == null)
            {
                cbSubdiretorio.ItemsSource = null;
                return;
            }
            // The root must be set before subfolders are asked for, because the subfolder list
            // depends on the selected root.
            estacao.RaizSelecionada = (string)cbRaiz.SelectedItem;
            cbSubdiretorio.ItemsSource = estacao.ObterLocalizacaoSubdiretorios();
            cbSubdiretorio.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills the grid with one task per catalogue package for the chosen folder.
        /// </summary>
        private void cbSubdiretorio_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cleared first, so the grid is empty whenever no subfolder is chosen.
            dgTarefas.ItemsSource = null;
            if (Registros.estacaoSelecionada == null || cbSubdiretorio.SelectedItem == null)
                return;
            // Set before `Registros.Tarefa` is called, since the tasks depend on the selected
            // station, root and subfolder.
            Registros.estacaoSelecionada.SubdiretorioSelecionado = (string)cbSubdiretorio.SelectedItem;
            dgTarefas.ItemsSource = Registros.pacotesMU!.pacotes.Select(pacote => new LinhaDeTarefa
            {
                Nome = Utils.NomeAmigavel(pacote.nome),
                Tarefa = Registros.Tarefa(pacote.nome)!,
                Versoes = (pacote.versoes_no_ftp ?? new List<string>()).Take(Registros.LIMITE_DE_VERSOES_DO_FTP).ToList()
            }).ToList();
        }

        /// <summary>
        /// Shows the release notes of the new version chosen in the selected row, or of the
        /// installed one.
        /// </summary>
        private void btnNotas_Click(object sender, RoutedEventArgs e)
        {
            TarefaQUAVOTO? tarefa = (dgTarefas.SelectedItem as LinhaDeTarefa)?.Tarefa;
            // Prefers the new version and falls back to the installed one. For example, installed
            // 5.2.1 with new 5.3.0 gives 5.3.0, and installed 5.2.1 with no new version gives
            // 5.2.1.
            string? versao = string.IsNullOrEmpty(tarefa?.NovaVersao) ? tarefa?.Versao : tarefa!.NovaVersao;
            if (tarefa == null || string.IsNullOrEmpty(versao))
            {
                MessageBox.Show("Selecione um pacote e uma versão.", "Notas da versão");
                return;
            }
            try
            {
                string notas = new ObterNotasDaVersao().Obter(tarefa.Pacote, versao!);
                var visualizador = new VisualizadorDeTexto { Owner = this, Title = $"{Utils.NomeAmigavel(tarefa.Pacote)} {versao}" };
                visualizador.rtNotas.Document = new FlowDocument(new Paragraph(new Run(notas)));
                visualizador.Show();
            }
            catch (Exception ex)
            {
                // `GetBaseException` shows the innermost error rather than a wrapper's message.
                MessageBox.Show("Não foi possível obter as notas da versão: " + ex.GetBaseException().Message, "Notas da versão", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Saves the script of each station with pending tasks and opens the task runner on them.
        /// </summary>
        private void btnExecutar_Click(object sender, RoutedEventArgs e)
        {
            // Only stations with entries in the pending list are kept. A task with an action but
            // no new version still counts as pending, yet it yields no entry, so it runs nothing
            // here.
            List<Estacao> estacoes = Registros.ObterEstacoes()!.Where(estacao => estacao.ObterListaDeTarefasPendentes().Count > 0).ToList();
            if (estacoes.Count == 0)
            {
                MessageBox.Show("Não há tarefas pendentes.", "Executar tarefas");
                return;
            }
            foreach (Estacao estacao in estacoes)
                Registros.SalvaRoteiroDeTarefas(estacao);
            var tarefas = new TarefasQUAVOTO { Owner = this };
            tarefas.ConfiguraTarefas(estacoes);
            tarefas.ShowDialog();
        }

        private void btnConfiguracoes_Click(object sender, RoutedEventArgs e)
        {
            new MenuConfiguracoes { Owner = this }.ShowDialog();
            // Stations are reloaded because the settings dialog may have changed them.
            cbEstacoes.ItemsSource = Registros.ObterEstacoes(true);
        }
    }
}
