/*
 * Assigns configured version filters to station groups and sends them to the stations. The
 * configuration is loaded from Registros into configuracoes, whose groups and filters feed two
 * list boxes, while the third shows the filter names of the selected group. Adding and removing
 * names change only that in-memory configuration until Aplicar or OK saves and propagates it.
 * Opening the group or filter editors reloads the configuration, which drops unapplied
 * assignments, so that path first asks for confirmation while changes may be pending.
 */
using GerenciadorQUAVOTO.Comum.Filtram;
using GerenciadorQUAVOTO.Views.Modelos;
using GerenciadorQUAVOTO.CasosDeUso;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GerenciadorQUAVOTO.ZalroNo;

namespace GerenciadorQUAVOTO.Views
{
    /// <summary>
    /// Interação lógica para ConfiguradorDeFiltros.xaml
    /// </summary>
    public partial class ConfiguradorDeFiltros : Window
    {
        /// <summary>
        /// Starts true, so the warning appears before opening an editor until a first Aplicar
        /// clears it.
        /// </summary>
        private bool houveModificacoes = true;
        private ConfiguracoesCliente configuracoes;

        public ConfiguradorDeFiltros()
        {
            InitializeComponent();
            CarregaConfiguracoes();
        }

        private void CarregaConfiguracoes()
        {
            configuracoes = Registros.CarregaConfiguracoes();
            lbGruposDeEstacoes.ItemsSource = configuracoes.grupos;
            lbFiltrosConfigurados.ItemsSource = configuracoes.filtros;
            // The assigned list stays empty until a group is selected again from the reloaded
            // list.
            lbFiltrosAtribuidos.ItemsSource = null;
        }

        /// <summary>
        /// Null when no group is selected; Adicionar and Remover then do nothing.
        /// </summary>
        private GrupoDeEstacoes? grupoSelecionado => lbGruposDeEstacoes.SelectedItem as GrupoDeEstacoes;

        /// <summary>
        /// The filters assigned to the selected group.
        /// </summary>
        private void lbGruposDeEstacoes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lbFiltrosAtribuidos.ItemsSource = grupoSelecionado?.filtros;
        }
        private bool AlertaAceito(string titulo = "")
        {
            // Returns true without asking when nothing is pending; otherwise only a Yes answer
            // continues.
            if ((!houveModificacoes ||
                        MessageBoxWrapper.Show(
                            "ATENÇÃO!!!\n\n" +
                            "Alterações em definições de Grupos de Estações ou Filtros de Versões, podem afetar as configurações " +
                            "definidas aqui, pois implicam na propagação para as estações. Há modificações pendendes de confirmação que poderão ser perdidas."+
                            "\n\nDeseja continuar mesmo assim?",
                            titulo,
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Warning,
                            this
                            ) == MessageBoxResult.Yes))
            { return true; }
            return false;
        }
        private void btnGruposDeEstacoes_Click(object sender, RoutedEventArgs e)
        {
            if(AlertaAceito("Acessar Grupos de Estações"))
            {
                new GruposDeEstacoes().ShowDialog();
                CarregaConfiguracoes();
            }
        }

        private void btnAdicionar_Click(object sender, RoutedEventArgs e)
        {
            if (grupoSelecionado == null) return;
            // Filters are assigned by name, and a name already in the group is skipped, so each
            // filter appears at most once per group.
            foreach (FiltroDeVersoes filtro in lbFiltrosConfigurados.SelectedItems)
                if (!grupoSelecionado.filtros.Contains(filtro.nome))
                    grupoSelecionado.filtros.Add(filtro.nome);
            houveModificacoes = true;
            // Refreshed explicitly so the list box shows the changed filtros list.
            lbFiltrosAtribuidos.Items.Refresh();
        }

        private void btnRemover_Click(object sender, RoutedEventArgs e)
        {
            if (grupoSelecionado == null) return;
            // The selection is copied first, since removing from the bound list changes the
            // selection being walked.
            foreach (string filtro in lbFiltrosAtribuidos.SelectedItems.Cast<string>().ToList())
                grupoSelecionado.filtros.Remove(filtro);
            houveModificacoes = true;
            lbFiltrosAtribuidos.Items.Refresh();
        }

        private void btnFiltros_Click(object sender, RoutedEventArgs e)
        {
            if (AlertaAceito("Acessar Filtros"))
            {
                new FiltrosDeVersoes().ShowDialog();
                CarregaConfiguracoes();
            }
        }

        /// <summary>
        /// Saves, then sends each catalogued station the filters of its groups.
        /// </summary>
        private void btnAplicar_Click(object sender, RoutedEventArgs e)
        {
            Registros.SalvaConfiguracoes(configuracoes);
            List<string> falhas = PropagarFiltrosDeVersoes.Propagar(configuracoes, Registros.ObterEstacoes(true)!);
            // Cleared even when some stations failed, since the configuration itself was saved;
            // the failed ones are only reported.
            houveModificacoes = false;
            if (falhas.Count > 0)
                MessageBoxWrapper.Show("Os filtros não chegaram às estações: " + string.Join(", ", falhas) + ".", Title, MessageBoxButton.OK, MessageBoxImage.Warning, this);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Closes after applying even when the warning about failed stations was shown.
            btnAplicar_Click(sender, e);
            Close();
        }

        private void btnCancela_Click(object sender, RoutedEventArgs e)
        {
            // Closes without saving; unapplied assignments are dropped, as a new window loads the
            // configuration from Registros again.
            Close();
        }
    }
}
