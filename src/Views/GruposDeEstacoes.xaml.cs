/*
 * Edits the station groups held in a ConfiguracoesCliente that is loaded once when the window is
 * created. Selecting a group shows its stations. The buttons add or remove groups, and they move
 * catalogued station names into or out of the selected group, changing the loaded lists in place
 * and refreshing the affected list box. OK passes the whole configuration to
 * Registros.SalvaConfiguracoes and closes; Cancel closes without saving any edit.
 */
using GerenciadorQUAVOTO.Comum.Filtram;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GerenciadorQUAVOTO.Views
{
    public partial class GruposDeEstacoes : Window
    {
        /// <summary>
        /// Loaded by the field initializer before the constructor runs; every edit in this window
        /// goes to this one instance.
        /// </summary>
        private readonly ConfiguracoesCliente configuracoes = Registros.CarregaConfiguracoes();

        public GruposDeEstacoes()
        {
            InitializeComponent();
            lbGruposDeEstacoes.ItemsSource = configuracoes.grupos;
            // The catalogue shows only the names from ObterNome, so groups store station names as
            // strings and not Estacao objects.
            lbEstacoesCatalogadas.ItemsSource = Registros.ObterEstacoes(true)!.Select(estacao => estacao.ObterNome()).ToList();
        }

        private GrupoDeEstacoes? grupoSelecionado => lbGruposDeEstacoes.SelectedItem as GrupoDeEstacoes;

        private void lbGruposDeEstacoes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lbEstacoesNoGrupo.ItemsSource = grupoSelecionado?.estacoes;
        }

        private void btnAdicionar_Click(object sender, RoutedEventArgs e)
        {
            // A name already in the group is skipped, so each group holds a given name at most
            // once.
            if (grupoSelecionado != null && lbEstacoesCatalogadas.SelectedItem is string estacao && !grupoSelecionado.estacoes.Contains(estacao))
            {
                grupoSelecionado.estacoes.Add(estacao);
                // ItemsSource still points at the same list after the in-place change, so the view
                // is refreshed by hand.
                lbEstacoesNoGrupo.Items.Refresh();
            }
        }

        private void btnAdicionaGrupo_Click(object sender, RoutedEventArgs e)
        {
            // A cancelled prompt returns the empty default, which the check below then rejects.
            var novoGrupoEstacoes = InputBox.ObterValor("Novo Grupo de Estações","Nome").Trim();
            // Empty or repeated names are not added.
            if (novoGrupoEstacoes != "" && !configuracoes.grupos.Any(g => g.nome == novoGrupoEstacoes))
            {
                configuracoes.grupos.Add(new GrupoDeEstacoes { nome = novoGrupoEstacoes });
                lbGruposDeEstacoes.Items.Refresh();
            }
        }

        private void btnRemoveGrupo_Click(object sender, RoutedEventArgs e)
        {
            if (grupoSelecionado != null)
            {
                // Removes the group object itself, together with its station list.
                configuracoes.grupos.Remove(grupoSelecionado);
                lbGruposDeEstacoes.Items.Refresh();
            }
        }

        private void btnRemover_Click(object sender, RoutedEventArgs e)
        {
            if (grupoSelecionado != null && lbEstacoesNoGrupo.SelectedItem is string estacao)
            {
                grupoSelecionado.estacoes.Remove(estacao);
                lbEstacoesNoGrupo.Items.Refresh();
            }
        }

        private void btnCancela_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Registros.SalvaConfiguracoes(configuracoes);
            Close();
        }
    }
}
